using System.Drawing;
using System.IO;

namespace fax.Properties
{
    /// <summary>
    /// The program's resources: the English strings file (en.xml, embedded) and blank placeholder images.
    /// </summary>
    internal static class Resources
    {
        //number of flags in the strip, one for each entry of Numbers.ListNumber
        private const int FlagCount = 257;

        internal static string en
        {
            get
            {
                using (StreamReader reader = new StreamReader(typeof(Resources).Assembly.GetManifestResourceStream("fax.Properties.en.xml")))
                    return reader.ReadToEnd();
            }
        }

        internal static Image ico_home
        {
            get { return new Bitmap(16, 16); }
        }

        internal static Image ico_folder
        {
            get { return new Bitmap(16, 16); }
        }

        internal static Image ico_document
        {
            get { return new Bitmap(16, 16); }
        }

        internal static Image flag_list
        {
            get { return new Bitmap(16 * FlagCount, 16); }
        }
    }
}
