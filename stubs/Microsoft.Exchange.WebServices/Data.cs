// Stand-in for the EWS managed API (Microsoft.Exchange.WebServices.Data), with only the members MSExchange and the
// Ews* routes call. Exchange is a host program and is not rebuilt: the mailbox is a local store, the file
// mailbox.xml in a folder named after the service's Url (the Url's own folder for a file: Url, otherwise
// <temp>/ews/<host>_<port><path>), so that what one call saves the next call finds. The store holds folders,
// appointments and user configurations:
//   <mailbox><folder id name parent/><appointment id folder .../><userConfiguration name folder>xml</userConfiguration></mailbox>
// The well-known Calendar folder always exists; other folders and configurations are seeded in the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2007_SP1, Exchange2010, Exchange2010_SP1, Exchange2010_SP2, Exchange2013, Exchange2013_SP1 }

    public enum Importance { Low, Normal, High }

    public enum SendInvitationsMode { SendToNone }

    public enum ConflictResolutionMode { AlwaysOverwrite }

    public enum WellKnownFolderName { Calendar }

    public enum UserConfigurationProperties { All }

    public class ExchangeCredentials
    {
        public NetworkCredential Credential { get; private set; }

        public static implicit operator ExchangeCredentials(NetworkCredential credential)
        {
            return new ExchangeCredentials { Credential = credential };
        }
    }

    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion version)
        {
            RequestedServerVersion = version;
        }

        public ExchangeVersion RequestedServerVersion { get; }

        public Uri Url { get; set; }

        public bool UseDefaultCredentials { get; set; }

        public ExchangeCredentials Credentials { get; set; }

        public IWebProxy WebProxy { get; set; }

        internal Mailbox Mailbox => new Mailbox(Url);
    }

    /// <summary>The local store standing for the mailbox behind a service's Url.</summary>
    internal class Mailbox
    {
        internal const string CalendarId = "calendar";
        private static readonly object fileLock = new object();
        private readonly string path;

        internal Mailbox(Uri url)
        {
            if (url == null)
            {
                // The stub throws InvalidOperationException, whereas the EWS managed API throws
                // ServiceLocalException for a missing Url.
                throw new InvalidOperationException("The Url property on the ExchangeService object must be set.");
            }
            string dir = url.IsFile ? url.LocalPath
                : Path.Combine(Path.GetTempPath(), "ews", url.Host + "_" + url.Port + url.AbsolutePath.Replace('/', '_'));
            Directory.CreateDirectory(dir);
            path = Path.Combine(dir, "mailbox.xml");
        }

        /// <summary>Reads the store, lets the action change it, and writes it back.</summary>
        internal T Use<T>(Func<XElement, T> action)
        {
            lock (fileLock)
            {
                XElement mailbox = File.Exists(path) ? XElement.Load(path) : new XElement("mailbox");
                if (!mailbox.Elements("folder").Any(f => (string)f.Attribute("id") == CalendarId))
                {
                    mailbox.AddFirst(new XElement("folder", new XAttribute("id", CalendarId), new XAttribute("name", "Calendar"), new XAttribute("parent", "")));
                }
                T result = action(mailbox);
                mailbox.Save(path);
                return result;
            }
        }

        internal static XElement Find(XElement mailbox, string element, string id)
        {
            XElement found = mailbox.Elements(element).FirstOrDefault(e => (string)e.Attribute("id") == id);
            if (found == null)
            {
                throw new ServiceResponseException("The specified object was not found in the store.");
            }
            return found;
        }
    }

    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(string message) : base(message)
        {
        }
    }

    public class ItemId
    {
        public ItemId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public string UniqueId { get; }

        public override string ToString() => UniqueId;
    }

    public class FolderId
    {
        public FolderId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public string UniqueId { get; }

        public override string ToString() => UniqueId;
    }

    public class PropertyDefinitionBase
    {
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinitionBase Subject = new PropertyDefinitionBase();
    }

    public class PropertySet
    {
        /// <summary>
        /// The listed properties are ignored in this stub: Bind always loads every stored property,
        /// unlike EWS, where the property set limits what is loaded.
        /// </summary>
        public PropertySet(params PropertyDefinitionBase[] properties)
        {
        }
    }

    public class MessageBody
    {
        public MessageBody(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public class StringList : List<string>
    {
    }

    public class Item
    {
        protected readonly ExchangeService service;

        protected Item(ExchangeService service)
        {
            this.service = service;
        }

        public ItemId Id { get; protected set; }

        public string Subject { get; set; }

        public static Item Bind(ExchangeService service, ItemId id, PropertySet propertySet)
        {
            // Every binding goes through Appointment.Bind, so any id that is not a stored
            // appointment throws. In EWS, Item.Bind returns an item of whatever kind the id names.
            return Appointment.Bind(service, id);
        }
    }

    public class Appointment : Item
    {
        private string folderId = Mailbox.CalendarId;

        public Appointment(ExchangeService service) : base(service)
        {
        }

        public bool IsAllDayEvent { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public MessageBody Body { get; set; }

        public StringList Categories { get; } = new StringList();

        public Importance Importance { get; set; }

        public string Location { get; set; }

        public static Appointment Bind(ExchangeService service, ItemId id)
        {
            return service.Mailbox.Use(mailbox =>
            {
                XElement e = Mailbox.Find(mailbox, "appointment", id.UniqueId);
                Appointment appointment = new Appointment(service)
                {
                    Id = id,
                    folderId = (string)e.Attribute("folder"),
                    Subject = (string)e.Attribute("subject"),
                    IsAllDayEvent = (bool)e.Attribute("allDay"),
                    Start = (DateTime)e.Attribute("start"),
                    End = (DateTime)e.Attribute("end"),
                    Body = new MessageBody((string)e.Element("body")),
                    Importance = (Importance)Enum.Parse(typeof(Importance), (string)e.Attribute("importance")),
                    Location = (string)e.Attribute("location"),
                };
                appointment.Categories.AddRange(e.Elements("category").Select(c => c.Value));
                return appointment;
            });
        }

        public void Save(SendInvitationsMode mode)
        {
            Save(new FolderId(Mailbox.CalendarId), mode);
        }

        public void Save(FolderId parentFolderId, SendInvitationsMode mode)
        {
            if (Id != null)
            {
                // Saving an item that already has an id throws InvalidOperationException here,
                // while the EWS managed API throws ServiceLocalException.
                throw new InvalidOperationException("This operation can't be performed because this service object already has an ID.");
            }
            folderId = parentFolderId.UniqueId;
            Id = new ItemId(Guid.NewGuid().ToString("N"));
            Write(false);
        }

        public void Update(ConflictResolutionMode mode)
        {
            Write(true);
        }

        private void Write(bool existing)
        {
            service.Mailbox.Use(mailbox =>
            {
                Mailbox.Find(mailbox, "folder", folderId);
                if (existing)
                {
                    Mailbox.Find(mailbox, "appointment", Id.UniqueId).Remove();
                }
                mailbox.Add(new XElement("appointment",
                    new XAttribute("id", Id.UniqueId), new XAttribute("folder", folderId), new XAttribute("subject", Subject ?? ""),
                    new XAttribute("allDay", IsAllDayEvent), new XAttribute("start", Start), new XAttribute("end", End),
                    new XAttribute("importance", Importance), new XAttribute("location", Location ?? ""),
                    new XElement("body", Body == null ? "" : Body.Text),
                    Categories.Select(c => new XElement("category", c))));
                return true;
            });
        }
    }

    public class FolderView
    {
        public FolderView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; }
    }

    public class Folder
    {
        private readonly ExchangeService service;

        private Folder(ExchangeService service, XElement e)
        {
            this.service = service;
            Id = new FolderId((string)e.Attribute("id"));
            DisplayName = (string)e.Attribute("name");
        }

        public FolderId Id { get; }

        public string DisplayName { get; private set; }

        public static Folder Bind(ExchangeService service, WellKnownFolderName name)
        {
            return service.Mailbox.Use(mailbox => new Folder(service, Mailbox.Find(mailbox, "folder", Mailbox.CalendarId)));
        }

        public void Load()
        {
            DisplayName = service.Mailbox.Use(mailbox => (string)Mailbox.Find(mailbox, "folder", Id.UniqueId).Attribute("name"));
        }

        /// <summary>The folder's direct subfolders.</summary>
        public IEnumerable<Folder> FindFolders(FolderView view)
        {
            return service.Mailbox.Use(mailbox => mailbox.Elements("folder")
                .Where(f => (string)f.Attribute("parent") == Id.UniqueId)
                .Take(view.PageSize)
                .Select(f => new Folder(service, f)).ToList());
        }
    }

    public class UserConfiguration
    {
        private UserConfiguration(byte[] xmlData)
        {
            XmlData = xmlData;
        }

        public byte[] XmlData { get; }

        public static UserConfiguration Bind(ExchangeService service, string name, WellKnownFolderName folder, UserConfigurationProperties properties)
        {
            return service.Mailbox.Use(mailbox =>
            {
                XElement e = mailbox.Elements("userConfiguration")
                    .FirstOrDefault(c => (string)c.Attribute("name") == name && (string)c.Attribute("folder") == folder.ToString());
                if (e == null)
                {
                    throw new ServiceResponseException("The specified object was not found in the store.");
                }
                return new UserConfiguration(Encoding.UTF8.GetBytes(e.Value));
            });
        }
    }
}
