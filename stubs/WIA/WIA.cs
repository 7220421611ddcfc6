// Stand-in for the WIA automation library (wiaaut.dll, a COM library driving a scanner, a device): only the
// types and members ScannerForm calls. Its one scanner has an automatic feeder loaded with the page images of
// the folder named by the environment variable WIA_SCANNER_PAGES (taken in name order; each transfer moves the
// page into its "scanned" subfolder); with no such folder there is no device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WIA
{
    public enum WiaDeviceType { ScannerDeviceType }

    public class Property
    {
        private object value;

        internal Property(int id, string name, object value)
        {
            PropertyID = id;
            Name = name;
            this.value = value;
        }

        public int PropertyID { get; }

        public string Name { get; }

        public object Value => value;

        /// <summary>
        /// Any property takes any value here; WIA throws on writes to read-only properties or on
        /// values outside the allowed range.
        /// </summary>
        public void set_Value(ref object newValue)
        {
            value = newValue;
        }
    }

    public class Properties : IEnumerable
    {
        private readonly List<Property> properties;

        internal Properties(params Property[] properties)
        {
            this.properties = properties.ToList();
        }

        /// <summary>A property by its id (as a number or its text) or by its name.</summary>
        public Property get_Item(ref object index)
        {
            // A key that is not found is added with a null value, and int.Parse throws on a
            // non-numeric one; WIA's Properties throws for a property it does not have.
            string key = Convert.ToString(index);
            Property found = properties.FirstOrDefault(p => p.PropertyID.ToString() == key || p.Name == key);
            if (found == null)
            {
                properties.Add(found = new Property(int.Parse(key), key, null));
            }
            return found;
        }

        public IEnumerator GetEnumerator() => properties.GetEnumerator();
    }

    public interface IItem
    {
        Properties Properties { get; }
    }

    public class Item : IItem
    {
        public Properties Properties { get; } = new Properties();
    }

    public class Items
    {
        private readonly Item item = new Item();

        /// <summary>1-based, as WIA collections are.</summary>
        public Item this[int index] => index == 1 ? item : throw new ArgumentOutOfRangeException(nameof(index));
    }

    public class Device
    {
        internal const int DOCUMENT_HANDLING_STATUS = 3087;
        internal const int DOCUMENT_HANDLING_SELECT = 3088;
        internal const int FEEDER = 1;
        internal const int FEED_READY = 1;

        internal Device()
        {
            Properties = new Properties(
                new Property(DOCUMENT_HANDLING_STATUS, "Document Handling Status", Scanner.Pages().Any() ? FEED_READY : 0),
                new Property(DOCUMENT_HANDLING_SELECT, "Document Handling Select", FEEDER));
        }

        public string DeviceID => Scanner.Id;

        public Items Items { get; } = new Items();

        public Properties Properties { get; }
    }

    public class DeviceInfo
    {
        public string DeviceID => Scanner.Id;

        public WiaDeviceType Type => WiaDeviceType.ScannerDeviceType;

        public Properties Properties { get; } = new Properties(
            new Property(2, "Unique Device ID", Scanner.Id),
            new Property(3, "Manufacturer", "WIA"),
            new Property(4, "Description", "Scanner con alimentatore automatico"));

        public Device Connect() => new Device();
    }

    public class DeviceManagerClass
    {
        public IEnumerable DeviceInfos => Scanner.Folder == null ? new DeviceInfo[0] : new[] { new DeviceInfo() };
    }

    public class Vector
    {
        private readonly byte[] data;

        internal Vector(byte[] data)
        {
            this.data = data;
        }

        public object get_BinaryData() => data;
    }

    public class ImageFile
    {
        internal ImageFile(byte[] data)
        {
            FileData = new Vector(data);
        }

        public Vector FileData { get; }
    }

    public class CommonDialogClass
    {
        /// <summary>Feeds the next page; the format asked for is the page file's own.</summary>
        public object ShowTransfer(IItem item, string formatID, bool cancelError)
        {
            string page = Scanner.Pages().FirstOrDefault();
            if (page == null)
            {
                throw new InvalidOperationException("Exception from HRESULT: 0x80210003 (alimentatore vuoto)");
            }
            byte[] data = File.ReadAllBytes(page);
            string scanned = Path.Combine(Scanner.Folder, "scanned");
            Directory.CreateDirectory(scanned);
            File.Move(page, Path.Combine(scanned, Guid.NewGuid().ToString("N") + "-" + Path.GetFileName(page)));
            return new ImageFile(data);
        }

        public Device ShowSelectDevice(WiaDeviceType deviceType, bool alwaysSelectDevice, bool cancelError)
        {
            // No dialog is shown and alwaysSelectDevice is ignored; WIA shows a selection dialog
            // when that argument is true.
            return Scanner.Folder == null ? null : new Device();
        }
    }

    internal static class Scanner
    {
        internal const string Id = "{6BDD1FC6-810F-11D0-BEC7-08002BE2092F}\\0000";

        internal static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("WIA_SCANNER_PAGES");
                return string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? null : folder;
            }
        }

        internal static IEnumerable<string> Pages()
        {
            return Folder == null ? new string[0] : Directory.GetFiles(Folder).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }
    }
}
