/*
 * Offers ini-style read and write calls that are served by a StarGateConfig object. Each call
 * builds a fresh instance and uses only the key, ignoring the section argument and the Path
 * property.
 */
using System.Text;
using System.Runtime.InteropServices;
using System.Configuration;              //for the configuration file object 
using System.IO;
using System.Reflection;                 //for Assembly object

namespace Seltenix.StarGate.StarGatePrivate
{
    public class IniFile
    {
        private string _path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        public IniFile()
        {
        }

        /// <summary>
        /// Saves after every single write, so each value is stored by its own call.
        /// </summary>
        public void WriteValue(string section, string key, string value)
        {
            StarGateConfig appConfig = new StarGateConfig();
            appConfig[key] = value;
            appConfig.Save();
        }

        /// <summary>
        /// Reads through a new StarGateConfig instance, so it sees values saved by WriteValue, and
        /// converts the stored value with ToString.
        /// </summary>
        public string ReadValue(string section, string key)
        {
            StarGateConfig appConfig = new StarGateConfig();
            return appConfig[key].ToString();
        }
    }
}
