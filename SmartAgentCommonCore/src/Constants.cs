/*
 * String constants shared across the agent: web-service path suffixes, configuration key names,
 * monitored-application page paths, process names, and fixed message and status texts. Each member
 * is a public const, so the compiler copies its value into every assembly that references it. If a
 * value changes, those assemblies must be rebuilt or they keep the old text. Changing a key's text
 * also means any stored configuration or stored data that uses the old text will no longer match.
 */
namespace SmartAgentCommonCore
{
    public class Constants
    {
        // WS CWDOC
        public const string WS_CW2_ETICHETTA_PROTOCOLLO = "etichettaProtocollo/";
        public const string WS_CW2_SALVA_ALLEGATO_PROTOCOLLO = "salvaAllegatoProtocollo/";

        //WS CWDOC CONSTANTS
        public const string CONFIG_KEY_REMOTE_HOST = "RemoteHost";
        public const string CONFIG_KEY_SCAN_FOLDER = "ScanFolder";
        public const string CONFIG_KEY_PATH_LIBREOFFICE = "PathLibreOffice";
        public const string CONFIG_KEY_WS_CW2 = "WS_CW2";
        public const string CONFIG_KEY_CODENTE = "CODENTE";
        public const string CONFIG_KEY_CODAOO = "CODAOO";
        /// <summary>
        /// Holds only the key name; the retry count itself comes from configuration and must be
        /// parsed as a number by whoever reads it.
        /// </summary>
        public const string CONFIG_KEY_ROTATION_RETRIES = "ROTATION_RETRIES";
        public const string BARCODE_ONLY_FIRST_PAGE = "BARCODE_ONLY_FIRST_PAGE";

        //MAIL CONSTANTS
        public const string CONFIG_KEY_SmtpClientHost = "SmtpClientHost";
        public const string CONFIG_KEY_SmtpClientPort = "SmtpClientPort";
        public const string CONFIG_KEY_SmtpClientEnableSsl = "SmtpClientEnableSsl";
        public const string CONFIG_KEY_SmtpClientTimeout = "SmtpClientTimeout";
        public const string CONFIG_KEY_MailMessageFrom = "MailMessageFrom";
        public const string CONFIG_KEY_MailMessageTo = "MailMessageTo";
        public const string CONFIG_KEY_UPDATE_PATH = "PathUpdate";
        public const string CONFIG_KEY_UPDATE_ASSEMBLIES = "UpdateAssemblies";
        public const string CONFIG_KEY_HOT_UPDATE_ASSEMBLIES = "HotUpdateAssemblies";
        

        // Configurazione
        public const string CONFIG_KEY_MON_APP_Autofix = "MON_APP_Autofix";
        public const string CONFIG_KEY_MON_APP_OWSSERVICENAME = "MON_APP_OWSSERVICENAME";
        public const string CONFIG_KEY_MON_APP_OWSPort = "MON_APP_OWSPort";
        public const string CONFIG_KEY_MON_APP_WebSite = "MON_APP_WebSite";
        public const string CONFIG_KEY_MON_APP_DesEnte = "MON_APP_DesEnte";
        public const string CONFIG_KEY_MON_APP_IntervalInMilliseconds = "MON_APP_IntervalInMilliseconds";
        public const string CONFIG_KEY_MON_APP_TrailsNumber = "MON_APP_TrailsNumber";
        public const string CONFIG_KEY_MON_APP_MailMessageTo = "MON_APP_MailMessageTo";
        /// <summary>
        /// The page paths begin with a slash, so they are appended directly to a site root.
        /// </summary>
        public const string appConfigMON_APP_HomePage = "/Home.jsf";
        public const string appConfigMON_APP_LoginPage = "/Login.jsf";
        public const string appConfigMON_APP_ChangeLog = "/ChangeLog.jsf";
        /// <summary>
        /// This is the text "true", not a boolean, so code using it must compare strings or parse
        /// it.
        /// </summary>
        public const string appConfigMON_APP_Verbose = "true";

        /// <summary>
        /// These lowercase parameter names differ from OWSServiceName and OWSPort below, so the two
        /// pairs are not interchangeable.
        /// </summary>
        public const string PARAMETER_OWS_PORT = "ows_port";
        public const string PARAMETER_OWS_SERVICE = "ows_service";

        public const string OWSServiceName = "OWSServiceName";
        public const string OWSPort = "OWSPort";
        /// <summary>
        /// Process names are given without a file extension.
        /// </summary>
        public const string OWSProcessName = "omnis";
        public const string NTSERVProcessName = "ntserv";


        public const string WEB_SERVICE_NOT_SET = "Web service non presente. War da aggiornare!";
        public const string WEB_SERVICE_NOT_SET2 = "HttpRequestServlet. Prametri non corretti";
        /// <summary>
        /// This is text in year-month-day hour:minute:second.millisecond form, not a DateTime, so
        /// it must be parsed before date arithmetic.
        /// </summary>
        public const string FIRST_DATE = "1900-01-01 00:00:00.000";
        public const string NEGATIVO = "NEGATIVO";
        public const string POSITIVO = "POSITIVO";

        public const string NO_SCHED_ACTIVE = "nessuna schedulazione attiva";
        public const string SCHED_NOT_EXECUTION = "NON_ESEGUITA";
        public const string KETTLE_NOT_EXECUTED = "bpokettle empty";
    }
}
