// Stand-in for AODL, with only the members the ExportOds route calls: an .ods spreadsheet loaded from its zip, its
// tables, rows and cells edited in content.xml, and saved as a new .ods with the template's other parts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using AODL.Document.Content;
using AODL.Document.Content.Tables;
using AODL.Document.Content.Text;
using AODL.Document.SpreadsheetDocuments.Tables;
using Ionic.Zip;

namespace AODL
{
    internal static class Ns
    {
        internal const string Office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
        internal const string Table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
        internal const string Text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
        /// <summary>Repeated rows and cells are written out one by one up to this many.</summary>
        internal const int MaxRepeated = 256;
    }
}

namespace AODL.Document
{
    public interface IDocument
    {
        XmlDocument XmlDoc { get; }
    }
}

namespace AODL.Document.Styles
{
    /// <summary>A style of a document's content (the route imports the namespace; no style is set).</summary>
    public interface IStyle
    {
    }
}

namespace AODL.Document.SpreadsheetDocuments
{
    public class SpreadsheetDocument : IDocument
    {
        private string template;

        public XmlDocument XmlDoc { get; } = new XmlDocument();

        public List<Table> TableCollection { get; } = new List<Table>();

        public void Load(string file)
        {
            template = file;
            using (ZipFile zip = ZipFile.Read(file))
            using (MemoryStream content = new MemoryStream())
            {
                zip["content.xml"].Extract(content);
                content.Position = 0;
                XmlDoc.Load(content);
            }
            XmlNamespaceManager ns = new XmlNamespaceManager(XmlDoc.NameTable);
            ns.AddNamespace("table", AODL.Ns.Table);
            foreach (XmlElement table in XmlDoc.SelectNodes("//table:table", ns))
            {
                TableCollection.Add(new Table(this, table));
            }
        }

        public void SaveTo(string file)
        {
            using (ZipFile zip = ZipFile.Read(template))
            using (MemoryStream content = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(content, new XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false) }))
                {
                    XmlDoc.Save(writer);
                }
                zip.UpdateEntry("content.xml", content.ToArray());
                zip.Save(file);
            }
        }
    }
}

namespace AODL.Document.Content
{
    public interface IContent
    {
        XmlNode Node { get; }
    }
}

namespace AODL.Document.Content.Tables
{
    public enum OfficeValueTypes
    {
        Float, Percentage, Currency, Date, Time, Boolean, String
    }

    public class Table
    {
        internal Table(IDocument document, XmlElement node)
        {
            TableName = node.GetAttribute("name", AODL.Ns.Table);
            foreach (XmlElement row in Expand(node, "table-row", "number-rows-repeated"))
            {
                RowCollection.Add(new Row(document, row));
            }
        }

        public string TableName { get; }

        public List<Row> RowCollection { get; } = new List<Row>();

        /// <summary>The child elements of that name, each repetition written out as an element of its own.</summary>
        internal static IEnumerable<XmlElement> Expand(XmlElement parent, string name, string repeatedAttribute)
        {
            foreach (XmlElement child in parent.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == name && e.NamespaceURI == AODL.Ns.Table).ToList())
            {
                int repeated;
                int.TryParse(child.GetAttribute(repeatedAttribute, AODL.Ns.Table), out repeated);
                child.RemoveAttribute(repeatedAttribute, AODL.Ns.Table);
                XmlElement last = child;
                // A repeat count above 256 is cut to 256 rows or cells in this stub, and the rest
                // of the repeated run is dropped.
                for (int i = 1; i < Math.Min(repeated, AODL.Ns.MaxRepeated); i++)
                {
                    last = (XmlElement)parent.InsertAfter(child.CloneNode(true), last);
                }
            }
            return parent.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == name && e.NamespaceURI == AODL.Ns.Table).ToList();
        }
    }

    public class Cell
    {
        private readonly XmlElement node;

        internal Cell(IDocument document, XmlElement node)
        {
            this.node = node;
            Content = new ContentCollection(node);
        }

        public ContentCollection Content { get; }

        public OfficeValueTypes OfficeValueType
        {
            get { return (OfficeValueTypes)Enum.Parse(typeof(OfficeValueTypes), node.GetAttribute("value-type", AODL.Ns.Office), true); }
            set { node.SetAttribute("value-type", AODL.Ns.Office, value.ToString().ToLowerInvariant()); }
        }

        public string OfficeValue
        {
            get { return node.GetAttribute("value", AODL.Ns.Office); }
            set { node.SetAttribute("value", AODL.Ns.Office, value); }
        }
    }

    /// <summary>The content (paragraphs) of a cell.</summary>
    public class ContentCollection
    {
        private readonly XmlElement cell;

        internal ContentCollection(XmlElement cell)
        {
            this.cell = cell;
        }

        public int Count => cell.ChildNodes.OfType<XmlElement>().Count();

        public void RemoveAt(int index)
        {
            XmlElement child = cell.ChildNodes.OfType<XmlElement>().ElementAtOrDefault(index);
            if (child == null)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            cell.RemoveChild(child);
        }

        public void Add(IContent content)
        {
            cell.AppendChild(content.Node);
        }
    }
}

namespace AODL.Document.SpreadsheetDocuments.Tables
{
    public class Row
    {
        internal Row(IDocument document, XmlElement node)
        {
            foreach (XmlElement cell in Table.Expand(node, "table-cell", "number-columns-repeated"))
            {
                CellCollection.Add(new Cell(document, cell));
            }
        }

        public List<Cell> CellCollection { get; } = new List<Cell>();
    }
}

namespace AODL.Document.SpreadsheetDocuments.Tables.Style
{
    /// <summary>The style of a cell (the route imports the namespace; no style is set).</summary>
    public interface ICellStyle : AODL.Document.Styles.IStyle
    {
    }
}

namespace AODL.Document.Content.Text
{
    public class Paragraph : IContent
    {
        internal Paragraph(IDocument document)
        {
            Node = document.XmlDoc.CreateElement("text", "p", AODL.Ns.Text);
            TextContent = new TextCollection((XmlElement)Node);
        }

        public XmlNode Node { get; }

        public TextCollection TextContent { get; }
    }

    public class TextCollection
    {
        private readonly XmlElement paragraph;

        internal TextCollection(XmlElement paragraph)
        {
            this.paragraph = paragraph;
        }

        public void Add(SimpleText text)
        {
            paragraph.AppendChild(text.Node);
        }
    }

    public class SimpleText
    {
        public SimpleText(IDocument document, string text)
        {
            Node = document.XmlDoc.CreateTextNode(text);
        }

        internal XmlNode Node { get; }
    }

    public static class ParagraphBuilder
    {
        public static Paragraph CreateStandardTextParagraph(IDocument document)
        {
            return new Paragraph(document);
        }
    }
}
