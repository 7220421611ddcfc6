namespace SmartAgentCommon
{
    /// <summary>
    /// Account and device of the remote signing service (saved in Sostitutiva's data.xml).
    /// </summary>
    public class ArubaSignerInput
    {
        public string Url { get; set; }

        public string CertID { get; set; }

        public string TypeHSM { get; set; }

        public string TypeOtpAuth { get; set; }

        public string User { get; set; }

        public string UserPwd { get; set; }

        public string Transport { get; set; }
    }
}
