// Stand-in for Windows' WMI (System.Management), which does not run off Windows. It reads the
// instances of the class named after FROM from <Class>.txt in the folder WMI_DIR names (else the
// working directory), in the layout of `wmic path <Class> get ... /format:list`: Property=Value
// lines ending in \r\r\n, a blank line between instances, an empty value read as null.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject
    {
        internal Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName] {
            get { return properties[propertyName]; }
        }
    }

    public class ManagementObjectSearcher
    {
        string query;

        public ManagementObjectSearcher(string queryString) {
            query = queryString;
        }

        public IEnumerable<ManagementObject> Get() {
            string cls = Regex.Match(query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
            string path = Path.Combine(Environment.GetEnvironmentVariable("WMI_DIR") ?? "", cls + ".txt");
            List<ManagementObject> found = new List<ManagementObject>();
            ManagementObject current = null;
            foreach (string line in File.ReadAllText(path).Split('\n')) {
                int eq = line.IndexOf('=');
                if (eq < 0) {
                    current = null;
                    continue;
                }
                if (current == null) {
                    current = new ManagementObject();
                    found.Add(current);
                }
                string value = line.Substring(eq + 1).TrimEnd('\r');
                current.properties[line.Substring(0, eq)] = value.Length == 0 ? null : value;
            }
            return found;
        }
    }
}
