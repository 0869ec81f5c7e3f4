/*
 * Captures the running operating system for sending: Create reads Environment.OSVersion once and
 * copies its version string, platform, version parts and service pack, plus the word size, into
 * properties that only Create can set.
 */
using System;

namespace fax.Classes.Misc
{
    /// <summary>
    /// The operating system of this machine, as sent to the server.
    /// </summary>
    public class VersionOS
    {
        public string OSName { get; private set; }
        public string OSPlatform { get; private set; }
        public int VersionMajor { get; private set; }
        public int VersionMinor { get; private set; }
        public int Build { get; private set; }
        public string ServicePack { get; private set; }
        /// <summary>
        /// This is 64 or 32 depending on whether the operating system is 64-bit, not the process,
        /// so a 32-bit process on a 64-bit system reports 64.
        /// </summary>
        public int Bits { get; private set; }

        public static VersionOS Create()
        {
            OperatingSystem os = Environment.OSVersion;
            return new VersionOS
            {
                OSName = os.VersionString,
                OSPlatform = os.Platform.ToString(),
                VersionMajor = os.Version.Major,
                VersionMinor = os.Version.Minor,
                Build = os.Version.Build,
                ServicePack = os.ServicePack,
                Bits = Environment.Is64BitOperatingSystem ? 64 : 32
            };
        }
    }
}
