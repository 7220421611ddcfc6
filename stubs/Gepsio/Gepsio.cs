// Stand-in for JeffFerguson.Gepsio, with only the members the XBRLTaxonomyExplorer route calls: an XBRL instance
// document, its fragments (the xbrl roots) and the taxonomy schemas each names with link:schemaRef (read from the
// instance's folder; their imports are not followed), with the elements each schema declares.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace JeffFerguson.Gepsio
{
    public class XbrlDocument
    {
        private static readonly XNamespace Xbrli = "http://www.xbrl.org/2003/instance";

        public List<XbrlFragment> XbrlFragments { get; } = new List<XbrlFragment>();

        public void Load(string path)
        {
            XDocument instance = XDocument.Load(path);
            IEnumerable<XElement> roots = instance.Root.Name == Xbrli + "xbrl" ? new[] { instance.Root } : instance.Root.Descendants(Xbrli + "xbrl");
            // This stub reads only the schema references: no facts, contexts or units are loaded
            // and nothing is validated. Gepsio's Load also reads those parts of the instance and
            // records validation errors.
            foreach (XElement root in roots)
            {
                XbrlFragments.Add(new XbrlFragment(root, Path.GetDirectoryName(Path.GetFullPath(path))));
            }
        }
    }

    public class XbrlFragment
    {
        private static readonly XNamespace Link = "http://www.xbrl.org/2003/linkbase";
        private static readonly XNamespace Xlink = "http://www.w3.org/1999/xlink";

        internal XbrlFragment(XElement root, string folder)
        {
            foreach (XElement schemaRef in root.Elements(Link + "schemaRef"))
            {
                // The href is joined to the instance folder as a local file path. Gepsio also
                // fetches schemas that are named by URL.
                Schemas.Add(new XbrlSchema(Path.Combine(folder, (string)schemaRef.Attribute(Xlink + "href"))));
            }
        }

        public List<XbrlSchema> Schemas { get; } = new List<XbrlSchema>();
    }

    public class XbrlSchema
    {
        private static readonly XNamespace Xs = "http://www.w3.org/2001/XMLSchema";

        internal XbrlSchema(string path)
        {
            XElement schema = XDocument.Load(path).Root;
            TargetNamespace = (string)schema.Attribute("targetNamespace");
            Elements = schema.Elements(Xs + "element").Select(e => new Element(this, e)).ToList();
        }

        public string TargetNamespace { get; }

        public List<Element> Elements { get; }
    }

    public enum SubstitutionGroup
    {
        Unknown, Item, Tuple
    }

    public class Element
    {
        internal Element(XbrlSchema schema, XElement declaration)
        {
            Schema = schema;
            Name = (string)declaration.Attribute("name");
            Id = (string)declaration.Attribute("id");
            IsAbstract = (bool?)declaration.Attribute("abstract") ?? false;
            string group = ((string)declaration.Attribute("substitutionGroup") ?? "").Split(':').Last();
            SubstitutionGroup = group == "item" ? SubstitutionGroup.Item : group == "tuple" ? SubstitutionGroup.Tuple : SubstitutionGroup.Unknown;
        }

        public XbrlSchema Schema { get; }

        public string Name { get; }

        public string Id { get; }

        public bool IsAbstract { get; }

        public SubstitutionGroup SubstitutionGroup { get; }
    }
}
