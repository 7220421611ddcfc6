/*
 * Maps one File element of a deposit package index to and from an object. The parameterised
 * constructor calls Load, which fills the document's identity, path, hash, optional previous hash,
 * numbered metadata indexes, an optional reference year and message records. It builds the
 * IndexFilePdV and RdCMessagePdV children with the same version. Save rebuilds the File element in
 * the same child order and writes the indexes sorted by their number. GetIndexByName and
 * GetIndexByNumber search the IndexList that Load builds, and both treat more than one match as an
 * error. GetExtension derives the file type from PathFile, looking past a trailing .p7m.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SdC_ConservazioneSDK.Xml.Versamento
{
    public class FilePdV : PdV_Element
    {
        // Campi del versamento
        public String IdDoc { get; set; }
        /// <summary>
        /// Parsed with Convert.ToInt64 on load, so text that is not a number makes Load throw.
        /// </summary>
        public long IdDocType { get; set; }
        public String HashType { get; set; }
        public String HashValue { get; set; }
        public String PreviousHashType { get; set; }
        public String PreviousHashValue { get; set; }
        public String MimeType { get; set; }
        public String PathFile { get; set; }
        /// <summary>
        /// Load fills this with IndexNumber values starting at 1, in document order; Save replaces
        /// it with a copy sorted by that number.
        /// </summary>
        public List<IndexFilePdV> IndexList { get; set; }
        /// <summary>
        /// Null when MetaData has no ReferenceDocYear element, and only then does Save leave that
        /// element out.
        /// </summary>
        public int? ReferenceDocYear { get; set; }
        public List<RdCMessagePdV> RdcMessageGroup { get; set; }

        public FilePdV()
        {
        }

        public FilePdV(XElement node, Version version)
        {
            Load(node, version);
        }

        public override void Load(XElement node, Version version)
        {
            // Both lists are recreated first, so loading into an existing instance replaces the
            // earlier indexes and messages instead of appending to them.
            IndexList = new List<IndexFilePdV>();
            RdcMessageGroup = new List<RdCMessagePdV>();

            // IdDoc, IdDocType, PathFile, MimeType, Hash and MoreInfo with its MetaData are read
            // without null checks, so Load stops with an exception if any of them is missing.
            this.IdDoc = node.Element("IdDoc").Value;
            this.IdDocType = Convert.ToInt64(node.Element("IdDocType").Value);
            this.PathFile = node.Element("PathFile").Value;
            this.MimeType = node.Element("MimeType").Value;

            //Hash
            XElement hashNode = node.Element("Hash");
            this.HashType = hashNode.Element("Type").Value;
            this.HashValue = hashNode.Element("Value").Value;

            //PreviousHash
            XElement previousHashNode = node.Element("PreviousHash");
            // PreviousHash is optional; when it is absent, both previous-hash properties keep
            // whatever values they already had.
            if (previousHashNode != null)
            {
                this.PreviousHashType = previousHashNode.Element("Type").Value;
                this.PreviousHashValue = previousHashNode.Element("Value").Value;
            }

            //MoreInfo
            XElement moreInfoNode = node.Element("MoreInfo");
            // MoreInfo - MetaData
            XElement metaDataNode = moreInfoNode.Element("MetaData");
            IEnumerable<XElement> iNodes = metaDataNode.Elements("Index");
            // IndexNumber is not stored in the XML; it is the element's position among the Index
            // elements, so three indexes get 1, 2 and 3.
            Int32 indexNumber = 1;
            foreach (XElement index in iNodes)
            {
                IndexFilePdV indexItem = new IndexFilePdV(index, version);
                indexItem.IndexNumber = indexNumber++;
                IndexList.Add(indexItem);
            }

            ReferenceDocYear = null;
            if (metaDataNode.Element("ReferenceDocYear") != null)
            {
                ReferenceDocYear = Convert.ToInt32(metaDataNode.Element("ReferenceDocYear").Value);
            }

            // The message group under MoreInfo is optional on load, though Save always writes it,
            // empty when there are no messages.
            XElement rdcMessageGroupNode = moreInfoNode.Element("RdCMessageGroup");
            if (rdcMessageGroupNode != null)
            {
                IEnumerable<XElement> rdcNodes = rdcMessageGroupNode.Elements("RdCMessage");
                foreach (XElement rdc in rdcNodes)
                {
                    RdcMessageGroup.Add(new RdCMessagePdV(rdc, version));
                }
            }
        }

        public override XElement Save(Version version)
        {
            XElement fileNode = new XElement("File");

            fileNode.Add(new XElement("IdDoc", IdDoc));
            fileNode.Add(new XElement("IdDocType", IdDocType.ToString()));
            // PathFile and the hash value are written as CDATA sections, so any markup characters
            // in them stay plain text.
            fileNode.Add(new XElement("PathFile", new XCData(PathFile)));
            fileNode.Add(new XElement("MimeType", MimeType));

            //Hash
            XElement hashNode = new XElement("Hash");
            fileNode.Add(hashNode);
            hashNode.Add(new XElement("Type", this.HashType));
            hashNode.Add(new XElement("Value", new XCData(this.HashValue)));

            //PreviousHash
            if (!String.IsNullOrEmpty(PreviousHashType) || !String.IsNullOrEmpty(PreviousHashValue))
            {
                // The block is written when either previous-hash field has text; a null value
                // becomes an empty CDATA section and a null type becomes an empty Type element.
                XElement previousHashNode = new XElement("PreviousHash");
                fileNode.Add(previousHashNode);
                previousHashNode.Add(new XElement("Type", this.PreviousHashType));
                previousHashNode.Add(new XElement("Value", new XCData(this.PreviousHashValue ?? "")));
            }

            // MoreInfo
            XElement moreInfoNode = new XElement("MoreInfo");
            fileNode.Add(moreInfoNode);

            // MoreInfo - MetaData
            XElement metaDataNode = new XElement("MetaData");
            moreInfoNode.Add(metaDataNode);
            if (IndexList != null)
            {
                // OrderBy is stable, so entries that share a number keep their list order; the
                // property itself is replaced by the sorted copy.
                IndexList = IndexList.OrderBy(f => f.IndexNumber).ToList();
                foreach (IndexFilePdV index in IndexList)
                {
                    metaDataNode.Add(index.Save(version));
                }
            }


            if (ReferenceDocYear != null)
            {
                metaDataNode.Add(new XElement("ReferenceDocYear", ReferenceDocYear.Value.ToString()));
            }

            // MoreInfo - RdCMessageGroup
            XElement rdCMessageGroupNode = new XElement("RdCMessageGroup");
            moreInfoNode.Add(rdCMessageGroupNode);
            if (RdcMessageGroup != null)
            {
                foreach (RdCMessagePdV rdc in RdcMessageGroup)
                {
                    rdCMessageGroupNode.Add(rdc.Save(version));
                }
            }

            return fileNode;
        }

        public IndexFilePdV GetIndexByName(String indexName)
        {
            if (IndexList == null)
                return null;

            // The name comparison is exact and case-sensitive. No match returns null and one match
            // returns that entry; more than one throws a ConservazioneException with the count,
            // the document path and the id.
            List<IndexFilePdV> indexes = IndexList.Where(i => i.IndexName == indexName).ToList();
            if (indexes.Count == 0)
                return null;
            else if (indexes.Count == 1)
                return indexes.First();
            else
                throw new ConservazioneException(String.Format("Sono presenti {0} indici [{1}] per il documento: {2}. Id documento: {3}",
                    indexes.Count, indexName, this.PathFile, this.IdDoc));
        }

        public IndexFilePdV GetIndexByNumber(Int32 indexNumber)
        {
            if (IndexList == null)
                return null;

            // Same rule as GetIndexByName. Load numbers the entries in sequence, so duplicates can
            // come only from entries added or renumbered afterwards.
            List<IndexFilePdV> indexes = IndexList.Where(i => i.IndexNumber == indexNumber).ToList();
            if (indexes.Count == 0)
                return null;
            else if (indexes.Count == 1)
                return indexes.First();
            else
                throw new ConservazioneException(String.Format("Sono presenti {0} indici con IndexNumber: {1}, per il documento: {2}. Id documento: {3}",
                    indexes.Count, indexNumber, this.PathFile, this.IdDoc));
        }

        /// <summary>
        /// Funzione che restituisce l'estensione del filename contenuto nel campo PathFile,
        /// ignorando l'eventuale estensione finale ".p7m".
        /// L'estensione è restituita con il puntino iniziale, come da Path.GetExtension.
        /// Es. "doc.pdf.p7m" --> ".pdf"
        ///     "documento.txt" --> ".txt"
        /// </summary>
        /// <returns></returns>
        public String GetExtension()
        {
            String fileName = this.PathFile;
            // The path is lowercased only for the test, so report.pdf.P7M is cut to report.pdf and
            // yields .pdf; a name with no other extension yields an empty string.
            if (fileName.ToLower().EndsWith(".p7m"))
            {
                fileName = fileName.Substring(0, fileName.Length - 4);
            }
            return Path.GetExtension(fileName);
        }
    }
}
