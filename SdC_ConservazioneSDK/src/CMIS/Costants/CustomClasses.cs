using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using SdC_ConservazioneSDK.CMIS.Metadata;
using SdC_ConservazioneSDK.SdC;

namespace SdC_ConservazioneSDK.CMIS.Costants {
    /// <summary>
    /// These are static fields, not constants. Assigning to one changes the value for all code in
    /// the process.
    /// </summary>
    public static class CmisContentType {
        /// <summary>
        /// application/cmisacl+xml
        /// </summary>
        public static string Acl = "application/cmisacl+xml";

        /// <summary>
        /// application/cmis+xml;type=allowableActions
        /// </summary>
        public static string AllowableActions = "application/cmis+xml;type=allowableActions";

        /// <summary>
        /// application/atom+xml;type=entry
        /// </summary>
        public static string Entry = "application/atom+xml;type=entry";

        /// <summary>
        /// application/atom+xml;type=feed
        /// </summary>
        public static string Feed = "application/atom+xml;type=feed";

        /// <summary>
        /// application/atomsvc+xml
        /// </summary>
        public static string Service = "application/atomsvc+xml";

        /// <summary>
        /// application/cmisquery+xml 
        /// </summary>
        public static string Query = "application/cmisquery+xml";

        /// <summary>
        /// application/octet-stream
        /// </summary>
        public static string Stream = "application/octet-stream";

        /// <summary>
        /// text/plain
        /// </summary>
        public static string Text = "text/plain";

        /// <summary>
        /// application/cmistree+xml
        /// </summary>
        public static string Tree = "application/cmistree+xml";

        /// <summary>
        /// text/xml
        /// </summary>
        public static string Xml = "text/xml";
    }
}

namespace SdC_ConservazioneSDK.CMIS.Metadata
{
    /// <summary>
    /// The CMIS Spec 1.0 version doesn't support Id
    /// </summary>
    [DataContract(Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public class PermissionDefinition
    {
        /// <summary>
        /// The lower-case Name values are the wire names. Renaming the C# property is safe, but
        /// changing Name is not.
        /// </summary>
        [DataMember(Name = "permission")]
        public string Permission { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }
    }
}

namespace SdC_ConservazioneSDK.CMIS.Metadata
{
    [DataContract(Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public class PermissionMapping
    {
        [DataMember(Name = "key")]
        public AllowableActionsKey Key { get; set; }

        /// <summary>
        /// The property name is lower case and holds an array. The wire name "permission" is set by
        /// the attribute, not by the property name.
        /// </summary>
        [DataMember(Name = "permission")]
        public string[] permission { get; set; }
    }
}

namespace SdC_ConservazioneSDK.CMIS.Produce
{
    public class Ace
    {
        public Principal Principal { get; set; }

        /// <summary>
        /// Read-only and derived from Principal; nothing is stored separately.
        /// </summary>
        public string PrincipalId
        {
            get
            {
                // Null both when there is no Principal and when the Principal has a null Id. The
                // value is read on each access, so it follows later changes to Principal.
                return Principal != null ? Principal.Id : null;
            }
        }

        public IList<string> Permissions { get; set; }

        public bool IsDirect { get; set; }
    }
}

namespace SdC_ConservazioneSDK.CMIS.Produce
{
    [DataContract(Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public class AclCapability
    {
        [DataMember(Name = "propagation")]
        public AclPropagation Propagation { get; set; }

        [DataMember(Name = "permissions")]
        public PermissionDefinition[] Permissions { get; set; }

        [DataMember(Name = "mapping")]
        public PermissionMapping[] Mapping { get; set; }
    }
}

namespace SdC_ConservazioneSDK.CMIS.Produce
{
    /// <summary>
    /// 3.3.3 Content Stream Structure
    /// </summary>
    /// <remarks>A content stream is transported in the body of a HTTP package. Other information related to the content stream, such as its MIME type, length, and file name, is encoded in the HTTP header.</remarks>
    [DataContract(Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public class ContentStream
    {
        /// <summary>
        /// This value MAY be null if a content stream does not exist.
        /// This MUST be retrieved from the document object's contentStreamId property
        /// </summary>
        [IgnoreDataMember]
        public string Id { get; set; }

        /// <summary>
        /// Content stream
        /// </summary>
        [DataMember(Name = "stream")]
        public byte[] Stream { get; set; }

        /// <summary>
        /// Length of the Content Stream
        /// </summary>
        [DataMember(Name = "length")]
        [MessageHeaderAttribute(MustUnderstand = true)]
        public uint? Length { get; set; }

        /// <summary>
        /// Mime type of the Content Stream
        /// </summary>
        [DataMember(Name = "mimeType")]
        [MessageHeaderAttribute(MustUnderstand = true)]
        public string MimeType { get; set; }

        /// <summary>
        /// Name of the Content Stream
        /// </summary>
        [DataMember(Name = "filename")]
        [MessageHeaderAttribute(MustUnderstand = true)]
        public string Filename { get; set; }
    }
}

namespace SdC_ConservazioneSDK.CMIS.Produce
{
    public class Principal
    {
        public string Id { get; set; }
    }
}

namespace SdC_ConservazioneSDK.CMIS.Produce
{
    [DataContract(Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public class RepositoryCapabilities
    {
        /// <summary>
        /// No Order is given here, so DataContractSerializer emits these members sorted by their
        /// Name strings, not in declaration order. Changing a Name can therefore move the element
        /// as well as rename it.
        /// </summary>
        [DataMember(Name = "capabilityGetDescendants")]
        public bool GetDescendants { get; set; }

        [DataMember(Name = "capabilityGetFolderTree")]
        public bool GetFolderTree { get; set; }

        [DataMember(Name = "capabilityContentStreamUpdatability")]
        public CapabilityContentStreamUpdates ContentStreamUpdatability { get; set; }

        [DataMember(Name = "capabilityChanges")]
        public CapabilityChanges Changes { get; set; }

        [DataMember(Name = "capabilityRenditions")]
        public CapabilityRendition Renditions { get; set; }

        [DataMember(Name = "capabilityMultifiling")]
        public bool Multifiling { get; set; }

        [DataMember(Name = "capabilityUnfiling")]
        public bool Unfiling { get; set; }

        [DataMember(Name = "capabilityVersionSpecificFiling")]
        public bool VersionSpecificFiling { get; set; }

        [DataMember(Name = "capabilityPWCUpdatable")]
        public bool PwcUpdatable { get; set; }

        [DataMember(Name = "capabilityPWCSearchable")]
        public bool PwcSearchable { get; set; }

        [DataMember(Name = "capabilityAllVersionsSearchable")]
        public bool AllVersionsSearchable { get; set; }

        [DataMember(Name = "capabilityQuery")]
        public CapabilityQuery Query { get; set; }

        [DataMember(Name = "capabilityJoin")]
        public CapabilityJoin Join { get; set; }

        [DataMember(Name = "capabilityACL")]
        public CapabilityAcl Acl { get; set; }
    }
}

namespace SdC_ConservazioneSDK.CMIS.Produce
{
    /// <summary>
    /// This contract uses the CMIS messaging namespace, while the other CMIS types here use the
    /// core namespace. Moving it between them changes the qualified element names.
    /// </summary>
    [DataContract(Namespace = "http://docs.oasis-open.org/ns/cmis/messaging/200908/")]
    public class RepositoryEntry
    {
        [DataMember(Name = "repositoryId")]
        public string Id { get; set; }

        [DataMember(Name = "repositoryName")]
        public string Name { get; set; }
    }
}

namespace SdC_ConservazioneSDK.CMIS.Produce
{
    /// <summary>
    /// Name sets the XML element name to "repositoryInfo", independent of the CLR class name.
    /// </summary>
    [DataContract(Name = "repositoryInfo", Namespace = "http://docs.oasis-open.org/ns/cmis/core/200908/")]
    public class RepositoryInfo
    {
        /// <summary>
        /// Order fixes the element sequence on the wire. DataContractSerializer expects incoming
        /// elements in this sequence, so renumbering or changing a Name breaks reading existing
        /// payloads.
        /// </summary>
        [DataMember(Name = "repositoryId", Order = 1)]
        public string RepositoryId { get; set; }

        [DataMember(Name = "repositoryName", Order = 2)]
        public string RepositoryName { get; set; }

        [DataMember(Name = "repositoryDescription", Order = 3)]
        public string RepositoryDescription { get; set; }

        [DataMember(Name = "vendorName", Order = 4)]
        public string VendorName { get; set; }

        [DataMember(Name = "productName", Order = 5)]
        public string ProductName { get; set; }

        [DataMember(Name = "productVersion", Order = 6)]
        public string ProductVersion { get; set; }

        [DataMember(Name = "rootFolderId", Order = 7)]
        public string RootFolderId { get; set; }

        [DataMember(Name = "capabilities", Order = 8)]
        public RepositoryCapabilities Capabilities { get; set; }

        [DataMember(Name = "latestChangeLogToken", Order = 9)]
        public string LatestChangeLogToken { get; set; }

        /// <summary>
        /// Decimal keeps the version as an exact number such as 1.0, with no binary rounding.
        /// </summary>
        [DataMember(Name = "cmisVersionSupported", Order = 10)]
        public decimal CmisVersionSupported { get; set; }

        /// <summary>
        /// EmitDefaultValue = false drops the element entirely when the value is null, instead of
        /// writing an empty or nil element.
        /// </summary>
        [DataMember(Name = "thinClientURI", Order = 11, EmitDefaultValue = false)]
        public string ThinClientUri { get; set; }

        [DataMember(Name = "changesIncomplete", Order = 12)]
        public bool ChangesIncomplete { get; set; }

        [DataMember(Name = "changesOnType", Order = 13)]
        public BaseObjectTypeId[] ChangesOnType { get; set; }

        [DataMember(Name = "supportedPermissions", Order = 14)]
        public SupportedPermissions SupportedPermissions { get; set; }

        [DataMember(Name = "propagation", Order = 15)]
        public AclPropagation Propagation { get; set; }

        [DataMember(Name = "permissions", Order = 16)]
        public PermissionDefinition[] Permission { get; set; }

        [DataMember(Name = "mapping", Order = 17)]
        public PermissionMapping[] Mapping { get; set; }

        [DataMember(Name = "principalAnonymous", Order = 18, EmitDefaultValue = false)]
        public string PrincipalAnonymous { get; set; }

        [DataMember(Name = "principalAnyone", Order = 19, EmitDefaultValue = false)]
        public string PrincipalAnyone { get; set; }
    }
}

namespace SdC_ConservazioneSDK
{
    /// <summary>
    /// Eccezione gestita
    /// </summary>
    public class ConservazioneException : Exception
    {
        /// <summary>
        /// Carries extra information apart from Message. It stays null unless the two-argument
        /// constructor or the setter supplies it.
        /// </summary>
        public string Detail { get; set; }

        public ConservazioneException()
        {
        }

        public ConservazioneException(string message) : base(message)
        {
        }

        public ConservazioneException(string message, string detail) : base(message)
        {
            Detail = detail;
        }
    }
}

namespace SdC_ConservazioneSDK.SdCInput
{
    /// <summary>
    /// With no Namespace given, the data contract namespace is derived from the CLR namespace.
    /// Moving this class to another namespace changes the wire contract.
    /// </summary>
    [DataContract()]
    public class FilterPdDParam
    {
        [DataMember()]
        public DateTime? DataInizio { get; set; }

        [DataMember()]
        public DateTime? DataFine { get; set; }

        [DataMember()]
        public List<string> IdPdV { get; set; }

        /// <summary>
        /// Builds a readable summary of only the filters that are set. If none are set, it returns
        /// an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new System.Text.StringBuilder();

            if (DataInizio != null)
                s.AppendFormat(" Data inizio: {0}.", UtilClient.DateTimeToString(DataInizio.Value));
            if (DataFine != null)
                s.AppendFormat("Data fine: {0}.", UtilClient.DateTimeToString(DataFine.Value));
            if (IdPdV != null && IdPdV.Count > 0)
            {
                // Duplicates are removed and first occurrence order is kept. For example,
                // ["A","B","A"] prints as "A,B". A null or empty list omits the whole part.
                string listIdPdV = string.Join(",", IdPdV.Distinct().ToArray());
                s.AppendFormat(" Id pacchetti di Versamento: {0}.", listIdPdV);
            }

            return s.ToString();
        }
    }

    [DataContract()]
    public class FilterPdAParam
    {
        [DataMember()]
        public DateTime? DataInizio { get; set; }

        [DataMember()]
        public DateTime? DataFine { get; set; }

        [DataMember()]
        public List<long> IdTipologia { get; set; }

        public override string ToString()
        {
            StringBuilder s = new System.Text.StringBuilder();

            if (DataInizio != null)
                s.AppendFormat(" Data inizio: {0}.", UtilClient.DateTimeToString(DataInizio.Value));
            if (DataFine != null)
                s.AppendFormat("Data fine: {0}.", UtilClient.DateTimeToString(DataFine.Value));
            if (IdTipologia != null && IdTipologia.Count > 0)
            {
                // Each id is converted to string and collected into an array to match the
                // string.Join(string, string[]) overload. Duplicate ids print once, in the order
                // they first appear.
                string listIdTipologia = string.Join(",", IdTipologia.Distinct().Select(t => t.ToString()).ToArray());
                s.AppendFormat(" Id tipologie Cons. Sost.: {0}.", listIdTipologia);
            }

            return s.ToString();
        }
    }

    [DataContract()]
    public class ReportPdVRequestParam
    {
        [DataMember()]
        public int? Anno { get; set; }

        [DataMember()]
        public int? Mese { get; set; }

        [DataMember()]
        public DateTime? DataInizio { get; set; }

        [DataMember()]
        public DateTime? DataFine { get; set; }

        [DataMember()]
        public List<long> IdTipologia { get; set; }

        [DataMember()]
        public int? AnnoRiferimentoDoc { get; set; }

        public override string ToString()
        {
            StringBuilder s = new System.Text.StringBuilder();

            // Anno, Mese and the date range are each printed independently. This method does no
            // cross-checking between them.
            if (Anno != null)
                s.AppendFormat(" Anno: {0}.", Anno.Value);
            if (Mese != null)
                s.AppendFormat(" Mese: {0}.", Mese.Value);
            if (DataInizio != null)
                s.AppendFormat(" Data inizio: {0}.", UtilClient.DateTimeToString(DataInizio.Value));
            if (DataFine != null)
                s.AppendFormat(" Data fine: {0}.", UtilClient.DateTimeToString(DataFine.Value));
            if (IdTipologia != null && IdTipologia.Count > 0)
            {
                string listIdTipologia = string.Join(",", IdTipologia.Distinct().Select(t => t.ToString()).ToArray());
                s.AppendFormat(" Id tipologie: {0}.", listIdTipologia);
            }
            if (AnnoRiferimentoDoc != null)
                s.AppendFormat(" Anno documento: {0}.", AnnoRiferimentoDoc.Value.ToString());

            return s.ToString();
        }
    }

    /// <summary>
    /// Criteria of a document search to export, as the repository service exchanges them.
    /// </summary>
    [DataContract()]
    public class ExportSearchDocParam
    {
    }

    [DataContract()]
    public class ReportPdARequestParam
    {
        [DataMember()]
        public int? Anno { get; set; }

        [DataMember()]
        public int? Mese { get; set; }

        [DataMember()]
        public DateTime? DataInizio { get; set; }

        [DataMember()]
        public DateTime? DataFine { get; set; }

        [DataMember()]
        public List<long> IdTipologia { get; set; }

        /// <summary>
        /// Specifica l'anno per filtrare sulla tipologia Doc.
        /// </summary>
        [DataMember()]
        public int? AnnoRiferimentoDoc { get; set; }

        public override string ToString()
        {
            StringBuilder s = new System.Text.StringBuilder();

            if (Anno != null)
                s.AppendFormat(" Anno: {0}.", Anno.Value);
            if (Mese != null)
                s.AppendFormat(" Mese: {0}.", Mese.Value);
            if (DataInizio != null)
                s.AppendFormat(" Data inizio: {0}.", UtilClient.DateTimeToString(DataInizio.Value));
            if (DataFine != null)
                s.AppendFormat(" Data fine: {0}.", UtilClient.DateTimeToString(DataFine.Value));
            if (IdTipologia != null && IdTipologia.Count > 0)
            {
                string listIdTipologia = string.Join(",", IdTipologia.Distinct().Select(t => t.ToString()).ToArray());
                s.AppendFormat(" Id tipologie Cons. Sost.: {0}.", listIdTipologia);
            }
            if (AnnoRiferimentoDoc != null)
                s.AppendFormat(" Anno documento: {0}.", AnnoRiferimentoDoc.Value.ToString());

            return s.ToString();
        }
    }
}

namespace SdC_ConservazioneSDK
{
    /// <summary>
    /// Classe contenente costanti.
    /// </summary>
    public class CostantiSdC
    {
        /// <summary>
        /// Tipi di indice.
        /// </summary>
        public enum IndexTypes
        {
            /// <summary>
            /// Members take implicit values 0 to 7 in declaration order. Inserting or reordering
            /// members changes the number of every later member.
            /// </summary>
            Boolean,
            Double,
            Date,
            DateTimeUTC,
            String,
            Int32,
            Int64,
            Currency,
            // The names of the Quatevio metadata types, mapped onto the types above.
            BOOLEAN = Boolean,
            DATE = Date,
            NUMBER = Double,
            STRING = String,
            SINGLESELECT = String,
            MULTISELECT = String,
            SUBSTRING = String,
            EMBEDDED = String
        }

        public enum TipoFirmaFile
        {
            CAdES,
            PAdES,
            XAdES
        }

        /// <summary>
        /// Formato date.
        /// </summary>
        public const string DATE_FORMAT_INDEX = "dd/MM/yyyy";
        /// <summary>
        /// HH is the 24-hour clock, and the day comes before the month.
        /// </summary>
        public const string DATETIME_UTC_FORMAT_INDEX = "dd/MM/yyyy HH:mm:ss";
        /// <summary>
        /// K writes "Z" for a UTC DateTime, an offset such as "+01:00" for a local one, and nothing
        /// when the Kind is Unspecified. The T is not a format specifier, so it is copied
        /// literally.
        /// </summary>
        public const string DATETIME_FORMAT = "yyyy-MM-ddTHH:mm:ssK";
        /// <summary>
        /// No separators other than the underscore, so the result can be used inside a file name
        /// and still sorts chronologically as text.
        /// </summary>
        public const string DATETIME_FORMAT_EXPORT = "yyyyMMdd_HHmmss";
        /// <summary>
        /// Same as DATETIME_FORMAT_EXPORT, plus three millisecond digits, so names produced within
        /// the same second stay distinct.
        /// </summary>
        public const string DATETIME_FORMAT_EXPORT_MILLISECONDS = "yyyyMMdd_HHmmss_fff";

        /// <summary>
        /// Nome dell'applicazione
        /// </summary>
        public const string SdC_ApplicazioneNome = "Sistema di Conservazione SolutionDOC";

        /// <summary>
        /// Nome fisico del produttore (da inserire nel pacchetto di versamento)
        /// </summary>
        public const string SdC_ProduttoreNome = "Produttore Esempio S.p.A.";

        /// <summary>
        /// The leading dot is included, so append this directly to a file name without adding a
        /// separator.
        /// </summary>
        public const string EXT_FILE_ESITO_VERSAMENTO = ".esito";

        /// <summary>
        /// Type of log.
        /// </summary>
        public enum LogLevel
        {
            /// <summary>
            /// Values follow declaration order, so Debug (1) is numerically above Info (0). A
            /// comparison by magnitude does not order these by verbosity.
            /// </summary>
            Info,
            Debug,
            Warning,
            Error
        }

        /// <summary>
        /// Suffissi e/o espressioni nei campi indice.
        /// </summary>
        internal const string REGEX_INTERVAL = @"^(?<Days>\d*d)?\s*(?<Hours>\d*h)?\s*(?<Minutes>\d*m)?\s*(?<Seconds>\d*s)?\s*$";
        public const string INDEX_TEXT = "Text";
        public const string INDEX_CURRENCY_SIGN_PART = "Sign";
        public const string INDEX_CURRENCY_INT_PART = "Int";
        public const string INDEX_CURRENCY_DECIMAL_PART = "Dec";
        
        public const string ROLE_ALTRO_RUOLO = "Altro";

        public const string ROLE_RDC = "RdC";

        public const string ROLE_RESP_SDC = "RespSdC";

        public const string ROLE_OPERATORE = "Operatore";

        public const string ROLE_DELEGATO = "Delegato";

        public const string ROLE_PUBBLICO_UFFICIALE = "PU";

        /// <summary>
        /// Costanti di operazioni che si possono applicare alle date.
        /// </summary>
        public const string CONST_ADD_ANNO = "YEAR_ADD";
        public const string CONST_ADD_MESE = "MONTH_ADD";
        public const string CONST_ADD_SETTIMANA = "WEEK_ADD";
        public const string CONST_ADD_GIORNO = "DAY_ADD";
        public const string CONST_INIZIO_ANNO = "YEAR_START";
        public const string CONST_INIZIO_MESE = "MONTH_START";
        public const string CONST_INIZIO_SETTIMANA = "WEEK_START";

        /// <summary>
        /// These are markers, not literal text. The {0} forms are composite format strings:
        /// string.Format(DESCR_DOC_INDEX_VALUE, "X") gives "?X", and
        /// string.Format(DESCR_DOC_INDEX_NAME, "X") gives "?XD".
        /// </summary>
        public const string DESCR_DOC_TIPOLOGIA = "?T";
        public const string DESCR_DOC_ANNO_RIF = "?Y";
        public const string DESCR_DOC_INDEX_VALUE = "?{0}";
        public const string DESCR_DOC_INDEX_NAME = "?{0}D";

        public enum StatoOperazioni
        {
            Avviata,
            Completata,
            Errore
        }
    }
}

namespace SdC_ConservazioneSDK.Firma
{
    /// <summary>
    /// Class ResultFirma; rappresenta il risultato della validazione della firma del file. 
    /// Il campo PathFile contiene il percorso del file firmato validato; FirmaValida indica l'esito della validazione.
    /// </summary>
    public class ResultFirma
    {
        /// <summary>
        /// Inizializza un'istanza della classe ResultFirma. 
        /// </summary>
        /// <param name="pathFileInput">Percorso del file firmato in input da validare.</param>
        /// <param name="pathFileOutput">Percorso del file firmato in output da aggiornare con la validazione; se nullo, il file in input viene aggiornato.</param>
        /// <param name="firmaValida">Se true, indica che la validazione è stata effettuata correttamente; false altrimenti.</param>
        public ResultFirma(string pathFileInput, string pathFileOutput, bool firmaValida) : this(pathFileInput, pathFileOutput, firmaValida, string.Empty)
        {
        }

        /// <summary>
        /// Inizializza un'istanza della classe ResultFirma. 
        /// </summary>
        /// <param name="pathFileInput">Percorso del file firmato in input da validare.</param>
        /// <param name="pathFileOutput">Percorso del file firmato in output da aggiornare con la validazione; se nullo, il file in input viene aggiornato.</param>
        /// <param name="firmaValida">Se true, indica che la validazione è stata effettuata correttamente; false altrimenti.</param>
        /// <param name="messaggio">Messaggio restituito dal provider di firma durante le operazioni di validazione.</param>
        public ResultFirma(string pathFileInput, string pathFileOutput, bool firmaValida, string messaggio)
        {
            // The three-argument constructor passes string.Empty, so Messaggio is never null when
            // built through that overload.
            PathFileInput = pathFileInput;
            PathFileOutput = pathFileOutput;
            FirmaValida = firmaValida;
            Messaggio = messaggio;
        }

        /// <summary>
        /// Percorso del file firmato in input da validare.
        /// </summary>
        public string PathFileInput { get; set; }

        /// <summary>
        /// Percorso del file firmato in output da aggiornare con la validazione; se nullo, il file in input viene aggiornato.
        /// </summary>
        public string PathFileOutput { get; set; }

        /// <summary>
        /// Se true, indica che la validazione è stata effettuata correttamente; false altrimenti.
        /// </summary>
        public bool FirmaValida { get; set; }

        /// <summary>
        /// Messaggio di errore o informativo dell'operazione eseguita.
        /// </summary>
        public string Messaggio { get; set; }

        /// <summary>
        /// Neither constructor sets NumPagine, so it stays null unless assigned afterwards.
        /// </summary>
        public int? NumPagine { get; set; }
    }
}

namespace SdC_ConservazioneSDK
{
    /// <summary>
    /// Classe utilizzata dalla funzione "GetPdVDaFirmare" come parametro "IEnumerable<string> hashTypes".
    /// </summary>
    public class HashTypes
    {
        /// <summary>
        /// This is the hyphenated algorithm name, which differs from the SHA256 identifier.
        /// </summary>
        public const string SHA256 = "SHA-256";

        public static List<string> GetHashTypes()
        {
            // A new list is created on every call, so callers may modify it without affecting
            // other callers.
            return new List<string>() { SHA256 };
        }
    }
}

namespace SdC_ConservazioneSDK
{

    /// <summary>
    /// Restituisce la pagina richiesta della lista da restituire
    /// </summary>

    [DataContract()]
    public class PagingCriteria
    {

        /// <summary>
        /// Numero della pagina da restituire
        /// </summary>
        [DataMember()]
        public int PageCurrent { get; set; }

        /// <summary>
        /// Numero di righe per pagina
        /// </summary>
        [DataMember()]
        public int PageSize { get; set; }

        /// <summary>
        /// Id dell'ultimo oggetto restiuito
        /// </summary>
        [DataMember()]
        public string PreviousObjectId { get; set; }
    }
}

namespace SdC_ConservazioneSDK.SdC
{
    [DataContract()]
    public class AziendaSdC
    {
        /// <summary>
        /// Id univoco dell'azienda (IdSetup "-" Id)
        /// </summary>

        [DataMember()]
        public string Id { get; set; }

        /// <summary>
        /// Id univoco dell'azienda all'interno del setup del sistema di conservazione
        /// </summary>
        [DataMember()]
        public string IdSetup { get; set; }

        /// <summary>
        /// Id univoco dell'azienda all'interno del setup del sistema di conservazione
        /// </summary>
        [DataMember()]
        public int IdAzienda { get; set; }

        /// <summary>
        /// Specifica l'Id del soggetto firmatario dei PdV
        /// </summary>
        [DataMember()]
        public string IdSoggettoFirmaDoc { get; set; }

        /// <summary>
        /// Specifica l'Id del Responsabile della Conservazione che fa riferimento all'azienda
        /// </summary>
        [DataMember()]
        public string IdSoggettoRdC { get; set; }

        /// <summary>
        /// Specifica l'Id dell'operatore che fa riferimento all'azienda
        /// </summary>
        [DataMember()]
        public string IdSoggettoOperatore { get; set; }

        /// <summary>
        /// Specifica l'Id del responsabile del SdC che fa riferimento all'azienda
        /// </summary>
        [DataMember()]
        public string IdSoggettoRespSdC { get; set; }

        /// <summary>
        /// Specifica l'Id del soggetto firmatario PdA per l'azienda
        /// </summary>
        [DataMember()]
        public string IdSoggettoFirma { get; set; }

        /// <summary>
        /// Specifica il codice fiscale dell'azienda
        /// </summary>
        [DataMember()]
        public string CodiceFiscale { get; set; }

        /// <summary>
        /// Specifica la partita IVA
        /// </summary>
        [DataMember()]
        public string PartitaIVA { get; set; }

        /// <summary>
        /// Specifica il codice del paese della partita IVA
        /// </summary>
        [DataMember()]
        public string PartitaIVA_CodPaese { get; set; }

        /// <summary>
        /// Specifica la ragione sociale dell'azienda
        /// </summary>
        [DataMember()]
        public string RagioneSociale { get; set; }

        /// <summary>
        /// Unlike most members of this class, IdStorage has no description of its own.
        /// </summary>
        [DataMember()]
        public string IdStorage { get; set; }

        /// <summary>
        /// Specifica le condizioni per cui deve essere creato un PdV
        /// </summary>
        [DataMember()]
        public string RdVIntervalloGeneraz { get; set; }

        /// <summary>
        /// Specifica lo stato della generazione PdV
        /// </summary>
        [DataMember()]
        public string RdVStatoOperazione { get; set; }

        /// <summary>
        /// Specifica la data di inizio della generazione PdV
        /// </summary>
        [DataMember()]
        public DateTime? RdVDataInizioGeneraz { get; set; }

        /// <summary>
        /// Specifica la data di fine della generazione PdV
        /// </summary>
        [DataMember()]
        public DateTime? RdVDataFineGeneraz { get; set; }

        /// <summary>
        /// Specifica il limite massimo di pacchetti che possono essere trattati nella procedura di generazione dei PdV
        /// </summary>
        [DataMember()]
        public int RdVNumMaxPacchetti { get; set; }

        /// <summary>
        /// Specifica l'ultimo errore segnalato durante il processo di generazione dei PdV
        /// </summary>
        [DataMember()]
        public string RdVErroreGeneraz { get; set; }

        /// <summary>
        /// Specifica se deve essere inviata una mail ad ogni generazione PdV
        /// </summary>
        [DataMember()]
        public bool RdVInviaMail { get; set; }

        /// <summary>
        /// Lista di indirizzi e-mail a cui inviare le notifiche di creazione del PdV
        /// </summary>
        [DataMember()]
        public string RdVIndirizzoMail { get; set; }

        /// <summary>
        /// Id dell'utente creatore dell'azienda
        /// </summary>
        [DataMember()]
        public string IdUtenteCreazione { get; set; }

        /// <summary>
        /// Login dell'utente che ha creato l'azienda
        /// </summary>
        [DataMember()]
        public string UtenteCreazione { get; set; }

        /// <summary>
        /// Data di creazione dell'azienda
        /// </summary>
        [DataMember()]
        public DateTime DataCreazione { get; set; }

        /// <summary>
        /// Id dell'utente che ha effettuato la modifica
        /// </summary>
        [DataMember()]
        public string IdUtenteModifica { get; set; }

        /// <summary>
        /// Login dell'utente che ha modificato l'azienda
        /// </summary>
        [DataMember()]
        public string UtenteModifica { get; set; }

        /// <summary>
        /// Data dell'ultima modifica effettuata sull'azienda
        /// </summary>
        [DataMember()]
        public DateTime DataModifica { get; set; }
    }

    /// <summary>
    /// This class does not override Equals or GetHashCode, so two instances with the same IdSetup
    /// and IdAzienda are different keys in a dictionary or Distinct. Pass IdAziendaSdCComparer when
    /// value equality is needed.
    /// </summary>
    [DataContract()]
    public class IdAziendaSdC
    {
        /// <summary>
        /// Id del SdC
        /// </summary>

        [DataMember()]
        public string IdSetup { get; set; }

        /// <summary>
        /// Id univoco dell'azienda
        /// </summary>
        [DataMember()]
        public int IdAzienda { get; set; }

        /// <summary>
        /// DataContractSerializer does not run constructors on deserialization, so this constructor
        /// exists only for callers that build an instance and set the properties afterwards.
        /// </summary>
        public IdAziendaSdC()
        {

        }

        public IdAziendaSdC(string idSetup, int idAzienda)
        {
            IdSetup = idSetup;
            IdAzienda = idAzienda;
        }
    }

    /// <summary>
    /// Use this comparer wherever IdAziendaSdC instances act as keys. Two instances are equal when
    /// both IdSetup and IdAzienda match.
    /// </summary>
    public class IdAziendaSdCComparer : IEqualityComparer<IdAziendaSdC>
    {
        public bool Equals(IdAziendaSdC x, IdAziendaSdC y)
        {
            // Two null references count as equal. One null and one non-null never do.
            if (x == null && y == null)
                return true;
            else if (x == null || y == null)
                return false;
            // String == is an ordinal, case-sensitive comparison, so "abc" and "ABC" are different
            // companies. Keep GetHashCode using exactly the same two fields, or equal keys will
            // land in different buckets.
            return x.IdSetup == y.IdSetup && x.IdAzienda == y.IdAzienda;
        }

        public int GetHashCode(IdAziendaSdC obj)
        {
            // The multiplication can overflow int. Unchecked makes it wrap silently even if the
            // project is compiled with checked arithmetic, so hashing never throws
            // OverflowException.
            unchecked
            {
                int result = (obj.IdSetup != null ? obj.IdSetup.GetHashCode() : 0);
                // Multiplying by the odd prime 397 before the XOR keeps swapped values from
                // colliding. For example, IdSetup "A" with IdAzienda 1 and IdSetup "B" with
                // IdAzienda 1 still hash apart because only the IdSetup half is scaled. A null
                // IdSetup contributes 0, matching Equals, which treats two null IdSetup values as
                // equal.
                result = (result * 397) ^ obj.IdAzienda.GetHashCode();
                return result;
            }
        }
    }

    [DataContract()]
    public class ReportDocSdC
    {
        [DataMember()]
        public string IdSetup { get; set; }

        [DataMember()]
        public int IdAzienda { get; set; }

        [DataMember()]
        public long IdTipologia { get; set; }

        [DataMember()]
        public string Tipologia { get; set; }

        /// <summary>
        /// Counts are long, so large archives do not overflow int.
        /// </summary>
        [DataMember()]
        public long NumPdV { get; set; }

        [DataMember()]
        public long NumDoc { get; set; }

        [DataMember()]
        public long NumPagine { get; set; }

        /// <summary>
        /// Decimal keeps fractional kilobytes exact when totals are summed.
        /// </summary>
        [DataMember()]
        public decimal DimensioneKB { get; set; }
    }        
}
