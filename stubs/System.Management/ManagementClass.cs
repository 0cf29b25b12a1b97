// Stand-in for System.Management's ManagementClass, ManagementObjectCollection and
// ManagementBaseObject (Windows' WMI service, a host that this machine lacks). It answers the
// instances of a class from this machine's own identity: Win32_ComputerSystemProduct's UUID
// from the DMI product UUID, Win32_OperatingSystem's SerialNumber from the system's machine id.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementClass : IDisposable
    {
        private readonly string _className;

        public ManagementClass(string path)
        {
            _className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            var items = new List<ManagementBaseObject>();
            if (_className == "Win32_ComputerSystemProduct")
            {
                items.Add(new ManagementBaseObject("UUID", ReadFirst("/sys/class/dmi/id/product_uuid")));
            }
            else if (_className == "Win32_OperatingSystem")
            {
                items.Add(new ManagementBaseObject("SerialNumber", ReadFirst("/etc/machine-id", "/var/lib/dbus/machine-id")));
            }
            return new ManagementObjectCollection(items);
        }

        public void Dispose()
        {
        }

        private static string ReadFirst(params string[] files)
        {
            foreach (var file in files)
            {
                try
                {
                    var text = File.ReadAllText(file).Trim();
                    if (text != "")
                    {
                        return text;
                    }
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
            return "";
        }
    }

    public class ManagementObjectCollection : IDisposable
    {
        private readonly List<ManagementBaseObject> _items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items)
        {
            _items = items;
        }

        public IEnumerator<ManagementBaseObject> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        internal ManagementBaseObject(string propertyName, object value)
        {
            _properties[propertyName] = value;
        }

        /// <summary>The named property's value, or null where the instance has no such property.</summary>
        public object this[string propertyName]
        {
            get { return _properties.TryGetValue(propertyName, out var value) ? value : null; }
        }

        public void Dispose()
        {
        }
    }
}
