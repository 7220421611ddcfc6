using System;
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe che rappresenta un soggetto
    /// </summary>
    [DataContract]
    public class SoggettoSdC
    {

        /// <summary>
        /// Identifier of the subject.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Nome (per persona fisica)
        /// </summary>
        [DataMember]
        public string Nome { get; set; }

        /// <summary>
        /// Cognome (per persona fisica)
        /// </summary>
        [DataMember]
        public string Cognome { get; set; }

        /// <summary>
        /// Ragione sociale (per persona giuridica)
        /// </summary>
        [DataMember]
        public string RagioneSociale { get; set; }

        /// <summary>
        /// Contact numbers, kept as free text.
        /// </summary>
        [DataMember]
        public string Telefono { get; set; }

        [DataMember]
        public string Cellulare { get; set; }

        /// <summary>
        /// Tax code. GetCodFiscale returns it unchanged.
        /// </summary>
        [DataMember]
        public string CodiceFiscale { get; set; }

        /// <summary>
        /// Partita IVA comprensiva di codice paese in testa
        /// </summary>
        [DataMember]
        public string PartitaIVA { get; set; }

        /// <summary>
        /// Codice paese della partita IVA
        /// </summary>
        [DataMember]
        public string PartitaIVA_CodPaese { get; set; }

        /// <summary>
        /// Indirizzo e-mail
        /// </summary>
        [DataMember]
        public string EMail { get; set; }

        /// <summary>
        /// Indirizzo e-mail pec
        /// </summary>
        [DataMember]
        public string EMailPEC { get; set; }

        /// <summary>
        /// Campo opzionale di testo per come il soggetto viene definito dalla norma
        /// </summary>
        [DataMember]
        public string Ruolo { get; set; }

        /// <summary>
        /// True for a legal person, where RagioneSociale applies instead of Nome/Cognome.
        /// </summary>
        [DataMember]
        public bool SoggettoGiuridico { get; set; }

        /// <summary>
        /// Reference to the certificate of the subject.
        /// </summary>
        [DataMember]
        public string SoggettoCertificatoId { get; set; }

        /// <summary>
        /// Url del webservice di firma automatica
        /// </summary>
        [DataMember]
        public string UrlServiceFirmaAutomatica { get; set; }

        /// <summary>
        /// Nome utente per il web service di firma automatica
        /// </summary>
        [DataMember]
        public string UserNameFirmaAutomatica { get; set; }

        /// <summary>
        /// Password per il web service di firma automatica
        /// </summary>
        [DataMember]
        public string PasswordFirmaAutomatica { get; set; }

        /// <summary>
        /// Url del webservice del servizio di marcatura
        /// </summary>
        [DataMember]
        public string UrlServiceMarca { get; set; }

        /// <summary>
        /// Nome utente per il web service di marcatura
        /// </summary>
        [DataMember]
        public string UserNameMarca { get; set; }

        /// <summary>
        /// Password per il web service di marcatura
        /// </summary>
        [DataMember]
        public string PasswordMarca { get; set; }

        /// <summary>
        /// Whether automatic signing through the configured service is delegated for this subject.
        /// </summary>
        [DataMember]
        public bool DelegaFirmaAutomatica { get; set; }


        #region Nuove Proprietà
        /// <summary>
        /// Creation and modification audit fields, each pairing a user id with a display name.
        /// </summary>
        [DataMember]
        public string UtenteCreazione { get; set; }

        [DataMember]
        public string IdUtenteCreazione { get; set; }

        [DataMember]
        public DateTime DataCreazione { get; set; }

        [DataMember]
        public string UtenteModifica { get; set; }

        [DataMember]
        public string IdUtenteModifica { get; set; }

        [DataMember]
        public DateTime DataModifica { get; set; }
        #endregion

        /// <summary>
        /// Accessor kept symmetric with GetPartitaIVA.
        /// </summary>
        public string GetCodFiscale()
        {
            return CodiceFiscale;
        }

        /// <summary>
        /// Combines the country code with the VAT number through UtilClient, since the two are
        /// stored separately.
        /// </summary>
        public string GetPartitaIVA()
        {
            return UtilClient.GetPartitaIVA(PartitaIVA_CodPaese, PartitaIVA);
        }
    }
}
