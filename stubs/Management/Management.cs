// Stand-in for WMI (System.Management), a Windows service that Mono does not implement.
// It answers only what the program asks: "Select * From Win32_Process Where ProcessID = N"
// and GetOwner, from the owner of that process on this machine (/proc/N/status and /etc/passwd).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            int pid = int.Parse(Regex.Match(query, @"ProcessID\s*=\s*(\d+)", RegexOptions.IgnoreCase).Groups[1].Value);
            List<ManagementObject> found = new List<ManagementObject>();
            if (File.Exists("/proc/" + pid + "/status"))
                found.Add(new ManagementObject(pid));
            return new ManagementObjectCollection(found);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private int pid;

        internal ManagementObject(int pid)
        {
            this.pid = pid;
        }

        /// <summary>GetOwner: args[0] = user, args[1] = domain (this machine); returns 0 on success.</summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            if (methodName != "GetOwner")
                throw new NotSupportedException(methodName);
            string uid = File.ReadAllLines("/proc/" + pid + "/status").First(l => l.StartsWith("Uid:")).Split('\t')[1];
            string user = File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).Where(f => f.Length > 2 && f[2] == uid).Select(f => f[0]).FirstOrDefault();
            if (user == null)
                return 2;
            args[0] = user;
            args[1] = Environment.MachineName;
            return 0;
        }
    }
}
