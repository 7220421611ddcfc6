/*
 * One document for a package: source file path, id, MIME type, optional reference year and index
 * values.
 */
using System.Collections.Generic;

namespace SmartAgentCommon
{
    public class DocumentoSdC
    {
        public string PathFile { get; set; }
        public string IdDoc { get; set; }
        public string MimeType { get; set; }
        public int? ReferenceDocYear { get; set; }
        public List<IndiceSdC> IndexList { get; set; }
    }
}
