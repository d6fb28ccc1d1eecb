// Stand-in for System.Management (WMI) for running EcoTool on Linux/Mono: only what
// DeviceInventoryManager uses (ManagementClass(string), GetInstances(), the collection,
// its enumerator, the string indexer), with the real types' shapes so that EcoTool.exe,
// compiled against the real reference assembly, binds to it. Answers from this machine:
//   Win32_Processor       one instance, Name from /proc/cpuinfo
//   Win32_BaseBoard       one instance, Product from /sys/class/dmi/id/board_name (none if missing)
//   Win32_DesktopMonitor  one instance per screen of the X display, Name only
//   any other class       no instances
// A property an instance lacks reads as null.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace System.Management
{
    public class ManagementBaseObject : Component
    {
        internal readonly Dictionary<string, object> Values =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get { object v; return Values.TryGetValue(propertyName, out v) ? v : null; }
            set { Values[propertyName] = value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementObject() { }
    }

    public class ManagementClass : ManagementObject
    {
        readonly string className;

        public ManagementClass(string path) { className = path; }

        public ManagementObjectCollection GetInstances()
        {
            var list = new List<ManagementBaseObject>();
            if (Is("Win32_Processor"))
                list.Add(Instance("Name", CpuName()));
            else if (Is("Win32_BaseBoard") && File.Exists("/sys/class/dmi/id/board_name"))
                list.Add(Instance("Product", File.ReadAllText("/sys/class/dmi/id/board_name").Trim()));
            else if (Is("Win32_DesktopMonitor"))
            {
                Screen[] screens = Screen.AllScreens;
                for (int i = 0; i < screens.Length; i++)
                    list.Add(Instance("Name", string.IsNullOrEmpty(screens[i].DeviceName)
                        ? "Monitor " + (i + 1) : screens[i].DeviceName));
            }
            return new ManagementObjectCollection(list);
        }

        bool Is(string name) { return string.Equals(className, name, StringComparison.OrdinalIgnoreCase); }

        static ManagementObject Instance(string property, object value)
        {
            var o = new ManagementObject();
            o[property] = value;
            return o;
        }

        // "model name" (x86); on Arm, which has none, the first CPU's implementer and part.
        static string CpuName()
        {
            string[] lines = File.ReadAllLines("/proc/cpuinfo");
            Func<string, string> field = key => lines
                .Where(l => l.StartsWith(key) && l.Contains(":"))
                .Select(l => l.Substring(l.IndexOf(':') + 1).Trim()).FirstOrDefault();
            string model = field("model name");
            if (!string.IsNullOrEmpty(model)) return model;
            string impl = field("CPU implementer"), part = field("CPU part");
            if (impl == null) return null;
            var vendors = new Dictionary<string, string> {
                { "0x41", "ARM" }, { "0x42", "Broadcom" }, { "0x43", "Cavium" }, { "0x46", "Fujitsu" },
                { "0x48", "HiSilicon" }, { "0x4e", "NVIDIA" }, { "0x51", "Qualcomm" }, { "0x61", "Apple" },
                { "0xc0", "Ampere" } };
            string vendor;
            if (!vendors.TryGetValue(impl, out vendor)) vendor = "CPU implementer " + impl;
            return vendor + " CPU part " + part;
        }
    }

    public class ManagementObjectCollection : ICollection, IEnumerable, IDisposable
    {
        readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items) { this.items = items; }

        public int Count { get { return items.Count; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }
        public void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public void Dispose() { }

        public ManagementObjectEnumerator GetEnumerator() { return new ManagementObjectEnumerator(items); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            readonly List<ManagementBaseObject> items;
            int index = -1;

            internal ManagementObjectEnumerator(List<ManagementBaseObject> items) { this.items = items; }

            public ManagementBaseObject Current { get { return items[index]; } }
            object IEnumerator.Current { get { return Current; } }
            public bool MoveNext() { return ++index < items.Count; }
            public void Reset() { index = -1; }
            public void Dispose() { }
        }
    }
}
