/*
 * Reads and writes the SelfDescription element of the submission index: Load fills the properties
 * from a node, and Save builds a fresh node from them. The creating application is optional as a
 * whole, but once it is present Save writes all six of its children.
 */
using System;
using System.Xml.Linq;

namespace SdC_ConservazioneSDK.Xml.Versamento
{
    /// <summary>
    /// Description of the submission package: its id, the setup and company it goes to, and the application that
    /// made it.
    /// </summary>
    public class SelfDescriptionPdV : PdV_Element
    {
        public String Id { get; set; }
        public String IdSetup { get; set; }
        public int IdCompany { get; set; }
        public CreatingApplicationPdV CreatingApplication { get; set; }

        public SelfDescriptionPdV()
        {
        }

        public SelfDescriptionPdV(XElement node, Version version)
        {
            Load(node, version);
        }

        public override void Load(XElement node, Version version)
        {
            // ID, IdSetup and IdCompany are required: a missing child gives a null element and the
            // Value read throws; IdCompany must also parse as an int.
            Id = node.Element("ID").Value;
            IdSetup = node.Element("IdSetup").Value;
            IdCompany = Convert.ToInt32(node.Element("IdCompany").Value);
            XElement application = node.Element("CreatingApplication");
            // The string casts give null for a missing child instead of throwing, so a partial
            // CreatingApplication loads with nulls in the gaps.
            CreatingApplication = application == null ? null : new CreatingApplicationPdV
            {
                Name = (string)application.Element("Name"),
                Producer = (string)application.Element("Producer"),
                CodFiscale = (string)application.Element("CodFiscale"),
                PartitaIVA = (string)application.Element("PartitaIVA"),
                Version = (string)application.Element("Version"),
                IpProducer = (string)application.Element("IpProducer"),
            };
        }

        public override XElement Save(Version version)
        {
            XElement node = new XElement("SelfDescription");
            node.Add(new XElement("ID", Id));
            node.Add(new XElement("IdSetup", IdSetup));
            node.Add(new XElement("IdCompany", IdCompany.ToString()));
            if (CreatingApplication != null)
            {
                // Null properties are written as empty elements, so a value missing on Load comes
                // back as an empty string, not null, after a Save and a second Load.
                node.Add(new XElement("CreatingApplication",
                    new XElement("Name", new XCData(CreatingApplication.Name ?? "")),
                    new XElement("Producer", new XCData(CreatingApplication.Producer ?? "")),
                    new XElement("CodFiscale", CreatingApplication.CodFiscale ?? ""),
                    new XElement("PartitaIVA", CreatingApplication.PartitaIVA ?? ""),
                    new XElement("Version", CreatingApplication.Version ?? ""),
                    new XElement("IpProducer", CreatingApplication.IpProducer ?? "")));
            }
            return node;
        }
    }

    /// <summary>
    /// The application that made a submission package, and its producer.
    /// </summary>
    public class CreatingApplicationPdV
    {
        /// <summary>
        /// Plain holder with no checks of its own; any of its strings may be null, and
        /// SelfDescriptionPdV.Save writes null as an empty element.
        /// </summary>
        public String Name { get; set; }
        public String Producer { get; set; }
        public String CodFiscale { get; set; }
        public String PartitaIVA { get; set; }
        public String Version { get; set; }
        public String IpProducer { get; set; }
    }
}
