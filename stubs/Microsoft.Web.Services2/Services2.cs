// Stand-in for Web Services Enhancements 2.0 (Microsoft.Web.Services2), with only the members the Zaldeno proxy
// and routes call: a SOAP client whose request, when it has attachments, is sent as a DIME message (application/dime):
// the SOAP envelope in the first record, then one record per attachment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;
using Microsoft.Web.Services2.Attachments;
using Microsoft.Web.Services2.Dime;

namespace Microsoft.Web.Services2
{
    /// <summary>
    /// The stub's context carries only attachments. In WSE 2.0 the request context also holds
    /// security and addressing settings, which its output filters write into the envelope.
    /// </summary>
    public class SoapContext
    {
        public AttachmentCollection Attachments { get; } = new AttachmentCollection();
    }

    public class WebServicesClientProtocol : SoapHttpClientProtocol
    {
        public SoapContext RequestSoapContext { get; } = new SoapContext();

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest request = base.GetWebRequest(uri);
            return RequestSoapContext.Attachments.Count == 0 ? request : new DimeWebRequest(request, RequestSoapContext.Attachments);
        }

        /// <summary>
        /// Takes the SOAP envelope the protocol writes, and sends it, then the attachments, as the records of a DIME message.
        /// </summary>
        private class DimeWebRequest : WebRequest
        {
            private readonly WebRequest inner;
            private readonly IList<DimeAttachment> attachments;
            private readonly MemoryStream envelope = new MemoryStream();

            public DimeWebRequest(WebRequest inner, IList<DimeAttachment> attachments)
            {
                this.inner = inner;
                this.attachments = attachments;
            }

            public override string Method { get { return inner.Method; } set { inner.Method = value; } }
            public override Uri RequestUri => inner.RequestUri;
            public override WebHeaderCollection Headers { get { return inner.Headers; } set { inner.Headers = value; } }
            public override string ContentType { get; set; }
            public override long ContentLength { get; set; }
            public override ICredentials Credentials { get { return inner.Credentials; } set { inner.Credentials = value; } }
            public override bool PreAuthenticate { get { return inner.PreAuthenticate; } set { inner.PreAuthenticate = value; } }
            public override int Timeout { get { return inner.Timeout; } set { inner.Timeout = value; } }
            public override IWebProxy Proxy { get { return inner.Proxy; } set { inner.Proxy = value; } }

            public override Stream GetRequestStream()
            {
                return new NonClosingStream(envelope);
            }

            public override WebResponse GetResponse()
            {
                inner.ContentType = "application/dime";
                using (Stream target = inner.GetRequestStream())
                {
                    WriteRecord(target, true, attachments.Count == 0, 0x20, "http://schemas.xmlsoap.org/soap/envelope/", "uuid:" + Guid.NewGuid(), envelope.ToArray());
                    for (int i = 0; i < attachments.Count; i++)
                    {
                        WriteRecord(target, false, i == attachments.Count - 1, 0x10, attachments[i].Type, attachments[i].Id, File.ReadAllBytes(attachments[i].Path));
                    }
                }
                return inner.GetResponse();
            }

            public override void Abort()
            {
                inner.Abort();
            }

            /// <summary>One DIME record: version 1, begin/end flags, type format, then id, type and data padded to 4 bytes.</summary>
            private static void WriteRecord(Stream target, bool begin, bool end, byte typeFormat, string type, string id, byte[] data)
            {
                byte[] idBytes = Encoding.ASCII.GetBytes(id);
                byte[] typeBytes = Encoding.ASCII.GetBytes(type);
                byte[] header =
                {
                    (byte)(0x08 | (begin ? 0x04 : 0) | (end ? 0x02 : 0)), typeFormat, 0, 0,
                    (byte)(idBytes.Length >> 8), (byte)idBytes.Length, (byte)(typeBytes.Length >> 8), (byte)typeBytes.Length,
                    (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length
                };
                target.Write(header, 0, header.Length);
                foreach (byte[] part in new[] { idBytes, typeBytes, data })
                {
                    target.Write(part, 0, part.Length);
                    target.Write(new byte[3], 0, (4 - part.Length % 4) % 4);
                }
            }
        }

        /// <summary>Keeps the envelope's buffer readable after the protocol closes the stream it wrote to.</summary>
        private class NonClosingStream : MemoryStream
        {
            private readonly MemoryStream buffer;

            public NonClosingStream(MemoryStream buffer)
            {
                this.buffer = buffer;
            }

            public override void Write(byte[] data, int offset, int count)
            {
                buffer.Write(data, offset, count);
            }
        }
    }
}

namespace Microsoft.Web.Services2.Dime
{
    public enum TypeFormat
    {
        MediaType
    }

    public class DimeAttachment
    {
        public DimeAttachment(string type, TypeFormat typeFormat, string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File non trovato", path);
            }
            Type = type;
            Path = path;
            Id = "uuid:" + Guid.NewGuid();
        }

        public string Id { get; }

        public string Type { get; }

        public string Path { get; }
    }
}

namespace Microsoft.Web.Services2.Attachments
{
    public class AttachmentCollection : System.Collections.Generic.List<Microsoft.Web.Services2.Dime.DimeAttachment>
    {
    }
}
