namespace SmartAgentCommon.QuatevioServiceReference {
    using SdC_ConservazioneSDK;
    using SdC_ConservazioneSDK.CMIS;
    using SdC_ConservazioneSDK.CMIS.Produce;
    using SdC_ConservazioneSDK.SdC;
    using SdC_ConservazioneSDK.SdCInput;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="QuatevioServiceReference.IRepositoryService")]
    public interface IRepositoryService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getRepositories", ReplyAction="http://tempuri.org/IRepositoryService/getRepositoriesResponse")]
        RepositoryEntry[] getRepositories();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getRepositoryInfo", ReplyAction="http://tempuri.org/IRepositoryService/getRepositoryInfoResponse")]
        RepositoryInfo getRepositoryInfo(string repositoryId);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/checkRemoteSign", ReplyAction="http://tempuri.org/IRepositoryService/checkRemoteSignResponse")]
        string checkRemoteSign(string urlService, string userNameFirma, string passwordFirma);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/checkIndicePdV", ReplyAction="http://tempuri.org/IRepositoryService/checkIndicePdVResponse")]
        string[] checkIndicePdV(System.Collections.Generic.Dictionary<string, object> properties, ContentStream contentStream);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/createDocument", ReplyAction="http://tempuri.org/IRepositoryService/createDocumentResponse")]
        string createDocument(string repositoryId, System.Collections.Generic.Dictionary<string, object> properties, ContentStream contentStream, VersioningState versioningState, string[] policies);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/createDocumentLocal", ReplyAction="http://tempuri.org/IRepositoryService/createDocumentLocalResponse")]
        string createDocumentLocal(System.Collections.Generic.Dictionary<string, object> properties, string pathFileZip, string pathFolderDistinta);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllPdV", ReplyAction="http://tempuri.org/IRepositoryService/getAllPdVResponse")]
        PdVSdC[] getAllPdV(string idSetup, int idAzienda, System.Nullable<long> idTipologia, System.Nullable<System.DateTime> dataInizio, System.Nullable<System.DateTime> dataFine, System.Nullable<bool> annullato, System.Nullable<bool> rdvGenerato, System.Nullable<bool> conservato, PagingCriteria criteria);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllPdVCount", ReplyAction="http://tempuri.org/IRepositoryService/getAllPdVCountResponse")]
        long getAllPdVCount(string idSetup, int idAzienda, System.Nullable<long> idTipologia, System.Nullable<System.DateTime> dataInizio, System.Nullable<System.DateTime> dataFine, System.Nullable<bool> annullato, System.Nullable<bool> rdvGenerato, System.Nullable<bool> conservato);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getPdV", ReplyAction="http://tempuri.org/IRepositoryService/getPdVResponse")]
        PdVSdC getPdV(string idPdV);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/cancelPdV", ReplyAction="http://tempuri.org/IRepositoryService/cancelPdVResponse")]
        void cancelPdV(string idPdV, string motivoAnnullamento);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getReportPdV", ReplyAction="http://tempuri.org/IRepositoryService/getReportPdVResponse")]
        ReportPdVSdC[] getReportPdV(string idSetup, int idAzienda, ReportPdVRequestParam reportParam);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/createRdV", ReplyAction="http://tempuri.org/IRepositoryService/createRdVResponse")]
        string[] createRdV(string idSetup, int idAzienda);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllRdV", ReplyAction="http://tempuri.org/IRepositoryService/getAllRdVResponse")]
        RdVSdC[] getAllRdV(string idSetup, System.Nullable<int> idAzienda, string[] elencoIdPdV, System.Nullable<System.DateTime> dataInizio, System.Nullable<System.DateTime> dataFine, string idSoggettoRdC, PagingCriteria criteria);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllRdVCount", ReplyAction="http://tempuri.org/IRepositoryService/getAllRdVCountResponse")]
        long getAllRdVCount(string idSetup, System.Nullable<int> idAzienda, string[] elencoIdPdV, System.Nullable<System.DateTime> dataInizio, System.Nullable<System.DateTime> dataFine, string idSoggettoRdC);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/exportRdV", ReplyAction="http://tempuri.org/IRepositoryService/exportRdVResponse")]
        byte[] exportRdV(string idRdV);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/unlockRdVSchedule", ReplyAction="http://tempuri.org/IRepositoryService/unlockRdVScheduleResponse")]
        void unlockRdVSchedule(string idSetup, int idAzienda);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/createPdA", ReplyAction="http://tempuri.org/IRepositoryService/createPdAResponse")]
        string[] createPdA(string idLavoro, OpzioniSdC options);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllPdA", ReplyAction="http://tempuri.org/IRepositoryService/getAllPdAResponse")]
        PdASdC[] getAllPdA(string idSetup, System.Nullable<int> idAzienda, FilterPdAParam filter, PagingCriteria criteria);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllPdACount", ReplyAction="http://tempuri.org/IRepositoryService/getAllPdACountResponse")]
        long getAllPdACount(string idSetup, System.Nullable<int> idAzienda, FilterPdAParam filter);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/checkArchiviazionePdV", ReplyAction="http://tempuri.org/IRepositoryService/checkArchiviazionePdVResponse")]
        System.Nullable<System.DateTime> checkArchiviazionePdV(string idPdV);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/unlockPdASchedule", ReplyAction="http://tempuri.org/IRepositoryService/unlockPdAScheduleResponse")]
        void unlockPdASchedule(string idLavoro);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getReportPdA", ReplyAction="http://tempuri.org/IRepositoryService/getReportPdAResponse")]
        ReportPdASdC[] getReportPdA(string idSetup, int idAzienda, ReportPdARequestParam reportParam);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/createPdD", ReplyAction="http://tempuri.org/IRepositoryService/createPdDResponse")]
        byte[] createPdD(string idSetup, int idAzienda, UtenteSdC userRichiedente, string[] elencoIdPdV, DocTipologiaSdC[] elencoIdDoc);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllPdD", ReplyAction="http://tempuri.org/IRepositoryService/getAllPdDResponse")]
        PdDSdC[] getAllPdD(string idSetup, System.Nullable<int> idAzienda, FilterPdDParam filter, PagingCriteria criteria);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllPdDCount", ReplyAction="http://tempuri.org/IRepositoryService/getAllPdDCountResponse")]
        long getAllPdDCount(string idSetup, System.Nullable<int> idAzienda, FilterPdDParam filter);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/exportDoc", ReplyAction="http://tempuri.org/IRepositoryService/exportDocResponse")]
        ContentStream exportDoc(string idSetup, int idAzienda, DocTipologiaSdC idDoc);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/exportSearchDoc", ReplyAction="http://tempuri.org/IRepositoryService/exportSearchDocResponse")]
        void exportSearchDoc(string idSetup, int idAzienda, string jsonQuery, ExportSearchDocParam exportParam, PagingCriteria criteria);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllDocument", ReplyAction="http://tempuri.org/IRepositoryService/getAllDocumentResponse")]
        DocSdC[] getAllDocument(string idSetup, System.Nullable<int> idAzienda, string jsonQuery, PagingCriteria criteria);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllDocumentCount", ReplyAction="http://tempuri.org/IRepositoryService/getAllDocumentCountResponse")]
        long getAllDocumentCount(string idSetup, System.Nullable<int> idAzienda, string jsonQuery);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllLog", ReplyAction="http://tempuri.org/IRepositoryService/getAllLogResponse")]
        LogSdC[] getAllLog(string idSetup, System.Nullable<int> idAzienda, System.DateTime dataInizio, System.DateTime dataFine, string levelLog, PagingCriteria criteria);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllLogCount", ReplyAction="http://tempuri.org/IRepositoryService/getAllLogCountResponse")]
        long getAllLogCount(string idSetup, System.Nullable<int> idAzienda, System.DateTime dataInizio, System.DateTime dataFine, string levelLog);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/createUser", ReplyAction="http://tempuri.org/IRepositoryService/createUserResponse")]
        string createUser(UtenteSdC user);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/updateUser", ReplyAction="http://tempuri.org/IRepositoryService/updateUserResponse")]
        string updateUser(UtenteSdC user);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllUser", ReplyAction="http://tempuri.org/IRepositoryService/getAllUserResponse")]
        UtenteSdC[] getAllUser(string idSetup, System.Nullable<int> idAzienda, PagingCriteria criteria);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllUserCount", ReplyAction="http://tempuri.org/IRepositoryService/getAllUserCountResponse")]
        long getAllUserCount(string idSetup, System.Nullable<int> idAzienda);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getUser", ReplyAction="http://tempuri.org/IRepositoryService/getUserResponse")]
        UtenteSdC getUser(string idUser);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/deleteUser", ReplyAction="http://tempuri.org/IRepositoryService/deleteUserResponse")]
        string deleteUser(string idUser);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/createSoggetto", ReplyAction="http://tempuri.org/IRepositoryService/createSoggettoResponse")]
        string createSoggetto(SoggettoSdC s);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/updateSoggetto", ReplyAction="http://tempuri.org/IRepositoryService/updateSoggettoResponse")]
        string updateSoggetto(SoggettoSdC s);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getSoggetto", ReplyAction="http://tempuri.org/IRepositoryService/getSoggettoResponse")]
        SoggettoSdC getSoggetto(string idSoggetto);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllSoggetti", ReplyAction="http://tempuri.org/IRepositoryService/getAllSoggettiResponse")]
        SoggettoSdC[] getAllSoggetti(string ruolo, string ragSociale, string nomeCognome, PagingCriteria criteria);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllSoggettiCount", ReplyAction="http://tempuri.org/IRepositoryService/getAllSoggettiCountResponse")]
        long getAllSoggettiCount(string ruolo, string ragSociale, string nomeCognome);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/createAzienda", ReplyAction="http://tempuri.org/IRepositoryService/createAziendaResponse")]
        string createAzienda(AziendaSdC az);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/updateAzienda", ReplyAction="http://tempuri.org/IRepositoryService/updateAziendaResponse")]
        string updateAzienda(AziendaSdC az);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAzienda", ReplyAction="http://tempuri.org/IRepositoryService/getAziendaResponse")]
        AziendaSdC getAzienda(string idAzienda);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllAziende", ReplyAction="http://tempuri.org/IRepositoryService/getAllAziendeResponse")]
        AziendaSdC[] getAllAziende(string idSetup, PagingCriteria criteria);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllAziendeCount", ReplyAction="http://tempuri.org/IRepositoryService/getAllAziendeCountResponse")]
        long getAllAziendeCount(string idSetup);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getSoggettiAzienda", ReplyAction="http://tempuri.org/IRepositoryService/getSoggettiAziendaResponse")]
        SoggettoSdC[] getSoggettiAzienda(string idSetup, int idAzienda);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/setSoggettiAzienda", ReplyAction="http://tempuri.org/IRepositoryService/setSoggettiAziendaResponse")]
        string setSoggettiAzienda(string idAzienda, string[] elencoIdSoggetti, string idSoggettoFirma);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/createLavoro", ReplyAction="http://tempuri.org/IRepositoryService/createLavoroResponse")]
        string createLavoro(LavoroSdC l);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/updateLavoro", ReplyAction="http://tempuri.org/IRepositoryService/updateLavoroResponse")]
        string updateLavoro(LavoroSdC l);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getLavoro", ReplyAction="http://tempuri.org/IRepositoryService/getLavoroResponse")]
        LavoroSdC getLavoro(string idLavoro);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllLavori", ReplyAction="http://tempuri.org/IRepositoryService/getAllLavoriResponse")]
        LavoroSdC[] getAllLavori(string idSetup, System.Nullable<int> idAzienda, string descrizione, PagingCriteria criteria);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRepositoryService/getAllLavoriCount", ReplyAction="http://tempuri.org/IRepositoryService/getAllLavoriCountResponse")]
        long getAllLavoriCount(string idSetup, System.Nullable<int> idAzienda, string descrizione);
    }
}
