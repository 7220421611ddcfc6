namespace SmartAgentCommon
{
    /// <summary>
    /// One index value for a document, copied field by field into the package index.
    /// </summary>
    public class IndiceSdC
    {
        public int IndexNumber { get; set; }
        public string IndexName { get; set; }
        public string IndexValue { get; set; }
    }
}
