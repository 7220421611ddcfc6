/*
 * Reads and writes one Index element of the submission index: Load fills the properties from a
 * node, and Save builds a new Index node from them. Save writes Type and FormatString only when
 * they are set, so an empty Type or FormatString read by Load is dropped on the next Save.
 */
using System;
using System.Xml.Linq;

namespace SdC_ConservazioneSDK.Xml.Versamento
{
    /// <summary>
    /// Definition of an index the documents of the source archive carry: number, name, whether it is required,
    /// its type (none: any value) and the format of its dates.
    /// </summary>
    public class IndexDefPdV : PdV_Element
    {
        public int IndexNumber { get; set; }
        public String IndexName { get; set; }
        public Boolean Required { get; set; }
        public CostantiSdC.IndexTypes? IndexType { get; set; }
        public String IndexFormatString { get; set; }

        public IndexDefPdV()
        {
        }

        public IndexDefPdV(XElement node, Version version)
        {
            Load(node, version);
        }

        public override void Load(XElement node, Version version)
        {
            // Number, Name and Required must be present: a missing child makes Element return
            // null, and reading its Value throws, which ends the load.
            IndexNumber = Convert.ToInt32(node.Element("Number").Value);
            IndexName = node.Element("Name").Value;
            Required = Convert.ToBoolean(node.Element("Required").Value);
            // Reset first so that Load on a reused instance does not keep a type from an earlier
            // node.
            IndexType = null;
            if (node.Element("Type") != null && !String.IsNullOrEmpty(node.Element("Type").Value))
            {
                // Parsed case-sensitively. Save writes the type's first name, so an alias read
                // here is written back under the first name that value has.
                IndexType = (CostantiSdC.IndexTypes)Enum.Parse(typeof(CostantiSdC.IndexTypes), node.Element("Type").Value);
            }
            IndexFormatString = node.Element("FormatString") == null ? null : node.Element("FormatString").Value;
        }

        public override XElement Save(Version version)
        {
            XElement node = new XElement("Index");
            node.Add(new XElement("Number", IndexNumber.ToString()));
            node.Add(new XElement("Name", new XCData(IndexName)));
            node.Add(new XElement("Required", UtilClient.BoolToString(Required)));
            if (IndexType.HasValue)
            {
                node.Add(new XElement("Type", UtilClient.IndexTypeToString(IndexType.Value)));
            }
            if (!String.IsNullOrEmpty(IndexFormatString))
            {
                node.Add(new XElement("FormatString", new XCData(IndexFormatString)));
            }
            return node;
        }
    }
}
