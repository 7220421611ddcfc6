// Stand-in for iTextSharp 5 (iTextSharp.text, .text.pdf, .text.pdf.parser, .xmp), with only the members the IText route
// and QuatevioFEAHelper call. The PDF work is handed on to PDFsharp (reading, copying pages, objects, encryption, PDF/A,
// images) and to PdfPig (text of a page).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;
using Sharp = PdfSharp.Pdf;

namespace iTextSharp.text
{
    public class Rectangle
    {
        public Rectangle(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }

        public float Height { get; }
    }

    /// <summary>An A4 document with 36-point margins, made of one image a page.</summary>
    public class Document
    {
        internal readonly Sharp.PdfDocument Pdf = new Sharp.PdfDocument();
        internal Stream Output;

        public Rectangle PageSize { get; } = new Rectangle(595, 842);

        public float LeftMargin => 36;

        public float RightMargin => 36;

        public float TopMargin => 36;

        public float BottomMargin => 36;

        /// <summary>
        /// Open does nothing here and Add works without it, while iText's Document throws if
        /// content is added before Open.
        /// </summary>
        public void Open()
        {
        }

        /// <summary>
        /// Each image starts a new page here, while iText puts images in the flow and breaks the
        /// page only when one does not fit.
        /// </summary>
        public bool Add(Image image)
        {
            Sharp.PdfPage page = Pdf.AddPage();
            page.Width = XUnit.FromPoint(PageSize.Width);
            page.Height = XUnit.FromPoint(PageSize.Height);
            using (XGraphics graphics = XGraphics.FromPdfPage(page))
            using (XImage picture = XImage.FromFile(image.Path))
            {
                graphics.DrawImage(picture, LeftMargin, TopMargin, image.Width * image.Scale, image.Height * image.Scale);
            }
            return true;
        }

        public void Close()
        {
            Pdf.Save(Output, true);
        }
    }

    public class Image
    {
        private Image(string path)
        {
            Path = path;
            using (XImage picture = XImage.FromFile(path))
            {
                Width = picture.PixelWidth;
                Height = picture.PixelHeight;
            }
        }

        internal string Path { get; }

        internal float Scale { get; private set; } = 1;

        public float Width { get; }

        public float Height { get; }

        public static Image GetInstance(string filename)
        {
            return new Image(filename);
        }

        public void ScalePercent(float percent)
        {
            Scale = percent / 100;
        }
    }
}

namespace iTextSharp.text.pdf
{
    public class PdfReader : IDisposable
    {
        internal readonly Sharp.PdfDocument Pdf;
        private readonly List<Sharp.PdfObject> objects;

        public PdfReader(string filename) : this(filename, null)
        {
        }

        /// <summary>Opens the file, encrypted with that owner password when there is one.</summary>
        public PdfReader(string filename, byte[] ownerPassword)
        {
            Pdf = ownerPassword == null
                ? PdfSharp.Pdf.IO.PdfReader.Open(filename, PdfDocumentOpenMode.Modify)
                : PdfSharp.Pdf.IO.PdfReader.Open(filename, System.Text.Encoding.UTF8.GetString(ownerPassword), PdfDocumentOpenMode.Modify);
            objects = Pdf.Internals.GetAllObjects().ToList();
            Filename = filename;
        }

        internal string Filename { get; }

        public int NumberOfPages => Pdf.PageCount;

        /// <summary>One more than the number of indirect objects, as object numbers start at 1.</summary>
        public int XrefSize => objects.Count + 1;

        /// <summary>
        /// The index is a position in PDFsharp's object list, not the object number iText reads by,
        /// so the two agree only when objects are numbered 1 to n without gaps.
        /// </summary>
        public PdfObject GetPdfObject(int index)
        {
            return PdfObject.Wrap(index - 1 < objects.Count ? objects[index - 1] : null);
        }

        public PdfDictionary GetPageN(int page)
        {
            return new PdfDictionary(Pdf.Pages[page - 1]);
        }

        /// <summary>PDFsharp writes only the objects that are still referenced.</summary>
        public void RemoveUnusedObjects()
        {
        }

        /// <summary>
        /// Nothing is released here, unlike iText's Close, and the PDFsharp document stays open
        /// until Dispose.
        /// </summary>
        public void Close()
        {
        }

        public void Dispose()
        {
            Pdf.Dispose();
        }
    }

    public class PdfObject
    {
        internal readonly Sharp.PdfItem Item;

        internal PdfObject(Sharp.PdfItem item)
        {
            Item = item;
        }

        internal static PdfObject Wrap(Sharp.PdfItem item)
        {
            if (item is Sharp.Advanced.PdfReference)
            {
                item = ((Sharp.Advanced.PdfReference)item).Value;
            }
            if (item == null)
            {
                return null;
            }
            if (item is Sharp.PdfDictionary)
            {
                return new PdfDictionary((Sharp.PdfDictionary)item);
            }
            if (item is Sharp.PdfName)
            {
                return new PdfName(((Sharp.PdfName)item).Value.Substring(1));
            }
            return new PdfObject(item);
        }

        public bool IsDictionary() => Item is Sharp.PdfDictionary;

        public override string ToString() => Item.ToString();
    }

    public class PdfName : PdfObject
    {
        public static readonly PdfName BASEFONT = new PdfName("BaseFont");
        public static readonly PdfName FONT = new PdfName("Font");
        public static readonly PdfName FONTDESCRIPTOR = new PdfName("FontDescriptor");
        public static readonly PdfName FONTFILE = new PdfName("FontFile");
        public static readonly PdfName FONTFILE2 = new PdfName("FontFile2");
        public static readonly PdfName FONTFILE3 = new PdfName("FontFile3");
        public static readonly PdfName FONTNAME = new PdfName("FontName");
        public static readonly PdfName RESOURCES = new PdfName("Resources");
        public static readonly PdfName SUBTYPE = new PdfName("Subtype");
        public static readonly PdfName XOBJECT = new PdfName("XObject");

        /// <summary>A name from its text without the leading slash.</summary>
        public PdfName(string name) : base(new Sharp.PdfName("/" + name))
        {
        }

        internal string Key => ((Sharp.PdfName)Item).Value;

        /// <summary>The name as PDF writes it, with the leading slash.</summary>
        public override string ToString() => Key;

        public byte[] GetBytes() => System.Text.Encoding.ASCII.GetBytes(Key);

        public override bool Equals(object other) => other is PdfName && ((PdfName)other).Key == Key;

        public override int GetHashCode() => Key.GetHashCode();
    }

    public class PdfDictionary : PdfObject
    {
        internal PdfDictionary(Sharp.PdfDictionary dictionary) : base(dictionary)
        {
        }

        private Sharp.PdfDictionary.DictionaryElements Elements => ((Sharp.PdfDictionary)Item).Elements;

        public IEnumerable<PdfName> Keys => Elements.Keys.Select(k => new PdfName(k.Substring(1))).ToList();

        public bool IsFont() => Elements.GetName("/Type") == "/Font";

        /// <summary>
        /// References are resolved here, while iText's Get returns the PdfIndirectReference itself
        /// and leaves resolving to GetAsDict, GetAsName or GetDirectObject.
        /// </summary>
        public PdfObject Get(PdfName key) => Wrap(Elements[key.Key]);

        public PdfDictionary GetAsDict(PdfName key) => Get(key) as PdfDictionary;

        public PdfName GetAsName(PdfName key) => Get(key) as PdfName;

        public void Put(PdfName key, PdfObject value)
        {
            Elements[key.Key] = value.Item;
        }

        public void Remove(PdfName key)
        {
            Elements.Remove(key.Key);
        }
    }

    public static class PdfWriter
    {
        public const int ALLOW_PRINTING = 4 + 2048;
        public const int ALLOW_COPY = 16;
        public const int ALLOW_SCREENREADERS = 512;
        public const int ENCRYPTION_AES_128 = 2;
        public const int DO_NOT_ENCRYPT_METADATA = 8;
    }

    /// <summary>Applies iText's password, permission and encryption settings to a PDFsharp document.</summary>
    internal static class Security
    {
        internal static void Apply(Sharp.PdfDocument pdf, string userPassword, string ownerPassword, int permissions, bool aes)
        {
            if (aes)
            {
                pdf.SecurityHandler.SetEncryption(PdfDefaultEncryption.V4UsingAES);
            }
            else
            {
                pdf.SecurityHandler.SetEncryption(PdfDefaultEncryption.V2With128Bits);
            }
            pdf.SecuritySettings.UserPassword = userPassword ?? "";
            pdf.SecuritySettings.OwnerPassword = ownerPassword;
            pdf.SecuritySettings.PermitPrint = (permissions & 4) != 0;
            pdf.SecuritySettings.PermitFullQualityPrint = (permissions & 2048) != 0;
            pdf.SecuritySettings.PermitExtractContent = (permissions & 16) != 0;
            pdf.SecuritySettings.PermitModifyDocument = (permissions & 8) != 0;
            pdf.SecuritySettings.PermitAnnotations = (permissions & 32) != 0;
            pdf.SecuritySettings.PermitFormsFill = (permissions & 256) != 0;
            pdf.SecuritySettings.PermitAssembleDocument = (permissions & 1024) != 0;
        }
    }

    /// <summary>Copies all the pages of the documents added into one written to the stream on Close.</summary>
    public class PdfCopyFields
    {
        private readonly Stream output;
        private readonly Sharp.PdfDocument pdf = new Sharp.PdfDocument();

        public PdfCopyFields(Stream output)
        {
            this.output = output;
        }

        public void SetFullCompression()
        {
            pdf.Options.CompressContentStreams = true;
        }

        /// <summary>
        /// Only the AES bit of encryptionType is read, so DO_NOT_ENCRYPT_METADATA has no effect
        /// here, unlike in iText, and permission 512 is not passed on either.
        /// </summary>
        public void SetEncryption(byte[] userPassword, byte[] ownerPassword, int permissions, int encryptionType)
        {
            Security.Apply(pdf, System.Text.Encoding.UTF8.GetString(userPassword), System.Text.Encoding.UTF8.GetString(ownerPassword),
                           permissions, (encryptionType & PdfWriter.ENCRYPTION_AES_128) != 0);
        }

        /// <summary>
        /// Only pages are copied, from the file reopened at the reader's path, while iText's
        /// PdfCopyFields also merges form fields and copies the reader's in-memory objects.
        /// </summary>
        public void AddDocument(PdfReader reader)
        {
            using (Sharp.PdfDocument source = PdfSharp.Pdf.IO.PdfReader.Open(reader.Filename, PdfDocumentOpenMode.Import))
            {
                foreach (Sharp.PdfPage page in source.Pages)
                {
                    pdf.AddPage(page);
                }
            }
        }

        public void Close()
        {
            pdf.Save(output, true);
        }
    }

    public class PdfConcatenate
    {
        private readonly PdfCopyFields copy;

        public PdfConcatenate(Stream output, bool smart)
        {
            copy = new PdfCopyFields(output);
        }

        public int AddPages(PdfReader reader)
        {
            copy.AddDocument(reader);
            return reader.NumberOfPages;
        }

        public void Close()
        {
            copy.Close();
        }
    }

    public static class PdfEncryptor
    {
        /// <summary>Writes the reader's document encrypted (128-bit when strength is true) with the passwords and permissions.</summary>
        public static void Encrypt(PdfReader reader, Stream output, bool strength, string userPassword, string ownerPassword, int permissions)
        {
            Security.Apply(reader.Pdf, userPassword, ownerPassword, permissions, false);
            reader.Pdf.Save(output, false);
        }
    }

    /// <summary>Writes the reader's document, with the changes made to its objects, to the stream on Close.</summary>
    public class PdfStamper
    {
        private readonly PdfReader reader;
        private readonly Stream output;

        public PdfStamper(PdfReader reader, Stream output)
        {
            this.reader = reader;
            this.output = output;
        }

        public void Close()
        {
            reader.Pdf.Save(output, true);
        }
    }

    public enum PdfAConformanceLevel
    {
        PDF_A_3B
    }

    /// <summary>Writes a Document identified as PDF/A of the conformance level in its XMP metadata.</summary>
    public class PdfAWriter
    {
        private readonly Document document;
        private readonly PdfAConformanceLevel conformanceLevel;

        private PdfAWriter(Document document, PdfAConformanceLevel conformanceLevel)
        {
            this.document = document;
            this.conformanceLevel = conformanceLevel;
        }

        public static PdfAWriter GetInstance(Document document, Stream output, PdfAConformanceLevel conformanceLevel)
        {
            document.Output = output;
            return new PdfAWriter(document, conformanceLevel);
        }

        /// <summary>Adds the XMP metadata stream naming the PDF/A part and conformance.</summary>
        public void CreateXmpMetadata()
        {
            string level = conformanceLevel.ToString();
            string xmp = "<?xpacket begin=\"\ufeff\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?><x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">" +
                         "<rdf:Description rdf:about=\"\" xmlns:pdfaid=\"http://www.aiim.org/pdfa/ns/id/\"><pdfaid:part>" + level[6] + "</pdfaid:part>" +
                         "<pdfaid:conformance>" + level[7] + "</pdfaid:conformance></rdf:Description></rdf:RDF></x:xmpmeta><?xpacket end=\"w\"?>";
            Sharp.PdfDictionary metadata = new Sharp.PdfDictionary(document.Pdf);
            metadata.Elements["/Type"] = new Sharp.PdfName("/Metadata");
            metadata.Elements["/Subtype"] = new Sharp.PdfName("/XML");
            metadata.CreateStream(System.Text.Encoding.UTF8.GetBytes(xmp));
            document.Pdf.Internals.AddObject(metadata);
            document.Pdf.Internals.Catalog.Elements["/Metadata"] = metadata.Reference;
        }

        public void SetFullCompression()
        {
            document.Pdf.Options.CompressContentStreams = true;
        }
    }
}

namespace iTextSharp.text.pdf.parser
{
    public interface ITextExtractionStrategy
    {
    }

    /// <summary>The page's text in reading order, a line a row.</summary>
    public class SimpleTextExtractionStrategy : ITextExtractionStrategy
    {
    }

    public static class PdfTextExtractor
    {
        /// <summary>
        /// The strategy is ignored; PdfPig reads the page text in content order from the file at
        /// the reader's path.
        /// </summary>
        public static string GetTextFromPage(PdfReader reader, int page, ITextExtractionStrategy strategy)
        {
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(reader.Filename))
            {
                return UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor.ContentOrderTextExtractor.GetText(document.GetPage(page));
            }
        }
    }
}

namespace iTextSharp.xmp
{
    /// <summary>The XMP metadata of a PDF/A document (written by PdfAWriter).</summary>
    public interface IXmpMeta
    {
    }
}
