using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using UglyToad.PdfPig.Content;

namespace SmartAgentCommon
{
    /// <summary>
    /// PDF work for scanned documents: page count, a page as an image, a range of pages as a new PDF, and a PDF made
    /// of page images. Pages are numbered from 1.
    /// </summary>
    public static class PdfManager
    {
        /// <summary>One page per image, each page the size of its image.</summary>
        public static byte[] createPdfFromImages(List<byte[]> images)
        {
            using (PdfDocument document = new PdfDocument())
            {
                foreach (byte[] image in images)
                {
                    using (XImage xImage = XImage.FromStream(new MemoryStream(image)))
                    {
                        PdfPage page = document.AddPage();
                        page.Width = XUnit.FromPoint(xImage.PointWidth);
                        page.Height = XUnit.FromPoint(xImage.PointHeight);
                        using (XGraphics graphics = XGraphics.FromPdfPage(page))
                        {
                            graphics.DrawImage(xImage, 0, 0, xImage.PointWidth, xImage.PointHeight);
                        }
                    }
                }
                MemoryStream output = new MemoryStream();
                document.Save(output);
                return output.ToArray();
            }
        }

        public static int GetNumberOfPages(string path)
        {
            using (PdfDocument document = PdfReader.Open(path, PdfDocumentOpenMode.Import))
            {
                return document.PageCount;
            }
        }

        /// <summary>
        /// The page's image, as a scanner puts one image on each page; null when the page holds no image that can be read.
        /// </summary>
        public static Bitmap Pdf2Image(string path, int page)
        {
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(path))
            {
                IPdfImage image = document.GetPage(page).GetImages().OrderByDescending(i => i.WidthInSamples * i.HeightInSamples).FirstOrDefault();
                if (image == null)
                {
                    return null;
                }
                // A JPEG page keeps its own bytes; other encodings are turned into PNG.
                byte[] bytes;
                if (!image.TryGetPng(out bytes))
                {
                    bytes = image.RawBytes.ToArray();
                }
                try
                {
                    return new Bitmap(new MemoryStream(bytes));
                }
                catch (System.ArgumentException)
                {
                    return null;
                }
            }
        }

        /// <summary>Pages from to to, both included, as a new PDF.</summary>
        public static byte[] SplitPdf(string path, int from, int to)
        {
            using (PdfDocument source = PdfReader.Open(path, PdfDocumentOpenMode.Import))
            using (PdfDocument part = new PdfDocument())
            {
                for (int page = from; page <= to; page++)
                {
                    part.AddPage(source.Pages[page - 1]);
                }
                MemoryStream output = new MemoryStream();
                part.Save(output);
                return output.ToArray();
            }
        }
    }
}
