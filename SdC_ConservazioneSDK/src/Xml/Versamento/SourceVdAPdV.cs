/*
 * Maps the SourceVdA element to and from an object holding an id, a label, a description, two
 * optional settings and a list of index definitions, each built as IndexDefPdV with the caller's
 * version. The message list is neither read nor written here; IndicePacchettoVersamento fills it
 * from the MoreInfo element next to this one and writes it back there.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace SdC_ConservazioneSDK.Xml.Versamento
{
    public class SourceVdAPdV : PdV_Element
    {
        // Campi del versamento
        public String Label { get; set; }
        public Int64 Id { get; set; }
        public String Description { get; set; }
        /// <summary>
        /// False when the element is absent; Save always writes it through UtilClient.BoolToString.
        /// </summary>
        public Boolean DistintaMeccanografica { get; set; }
        public String FileDescriptionRule { get; set; }
        public List<IndexDefPdV> MetaData { get; set; }


        /// <summary>
        /// Filled and saved by IndicePacchettoVersamento, not by this class's Load or Save.
        /// </summary>
        public List<RdCMessagePdV> RdcMessageGroup { get; set; }

        public SourceVdAPdV()
        {
        }

        public SourceVdAPdV(XElement node, Version version)
        {
            Load(node, version);
        }

        public override void Load(XElement node, Version version)
        {
            // ID, Label and Description are required, and ID must be numeric text for
            // Convert.ToInt64.
            Id = Convert.ToInt64(node.Element("ID").Value);
            Label = node.Element("Label").Value;
            Description = node.Element("Description").Value;

            //Distinta Meccanografica
            DistintaMeccanografica = false;
            if (node.Element("DistintaMeccanografica") != null)
            {
                DistintaMeccanografica = Convert.ToBoolean(node.Element("DistintaMeccanografica").Value);
            }
            //FileDescriptionRule
            FileDescriptionRule = String.Empty;
            if (node.Element("FileDescriptionRule") != null)
            {
                FileDescriptionRule = node.Element("FileDescriptionRule").Value;
            }

            MetaData = new List<SdC_ConservazioneSDK.Xml.Versamento.IndexDefPdV>();
            XElement metaDataNode = node.Element("MetaData");

            // The MetaData element itself must be present, though it may contain no Index
            // elements.
            IEnumerable<XElement> indexNodes = metaDataNode.Elements("Index");
            foreach (XElement item in indexNodes)
            {
                MetaData.Add(new SdC_ConservazioneSDK.Xml.Versamento.IndexDefPdV(item, version));
            }
        }

        public override XElement Save(Version version)
        {
            XElement node = new XElement("SourceVdA");

            node.Add((new XElement("ID", this.Id.ToString())));
            node.Add((new XElement("Label", new XCData(this.Label))));
            node.Add((new XElement("Description", new XCData(this.Description))));
            node.Add((new XElement("DistintaMeccanografica", UtilClient.BoolToString(this.DistintaMeccanografica))));
            // An empty rule is left out, and Load turns an absent element back into an empty
            // string, so the round trip keeps the value.
            if (!String.IsNullOrEmpty(this.FileDescriptionRule))
            {
                node.Add((new XElement("FileDescriptionRule", new XCData(this.FileDescriptionRule))));
            }

            XElement metaDataNode = new XElement("MetaData");
            node.Add(metaDataNode);
            // Expects MetaData to be set, as Load leaves it.
            foreach (IndexDefPdV item in MetaData)
            {
                metaDataNode.Add(item.Save(version));
            }

            return node;
        }
    }
}
