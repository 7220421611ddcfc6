namespace SmartAgentCommon.QuatevioServiceReference {
    using SdC_ConservazioneSDK;
    using SdC_ConservazioneSDK.CMIS;
    using SdC_ConservazioneSDK.CMIS.Produce;
    using SdC_ConservazioneSDK.SdC;
    using SdC_ConservazioneSDK.SdCInput;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RepositoryServiceClient : System.ServiceModel.ClientBase<IRepositoryService>, IRepositoryService {
        
        public RepositoryServiceClient() {
        }
        
        public RepositoryServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public RepositoryServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RepositoryServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RepositoryServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public RepositoryEntry[] getRepositories() {
            return base.Channel.getRepositories();
        }
        
        public RepositoryInfo getRepositoryInfo(string repositoryId) {
            return base.Channel.getRepositoryInfo(repositoryId);
        }
        
        public string checkRemoteSign(string urlService, string userNameFirma, string passwordFirma) {
            return base.Channel.checkRemoteSign(urlService, userNameFirma, passwordFirma);
        }
        
        public string[] checkIndicePdV(System.Collections.Generic.Dictionary<string, object> properties, ContentStream contentStream) {
            return base.Channel.checkIndicePdV(properties, contentStream);
        }
        
        public string createDocument(string repositoryId, System.Collections.Generic.Dictionary<string, object> properties, ContentStream contentStream, VersioningState versioningState, string[] policies) {
            return base.Channel.createDocument(repositoryId, properties, contentStream, versioningState, policies);
        }
        
        public string createDocumentLocal(System.Collections.Generic.Dictionary<string, object> properties, string pathFileZip, string pathFolderDistinta) {
            return base.Channel.createDocumentLocal(properties, pathFileZip, pathFolderDistinta);
        }
        
        public PdVSdC[] getAllPdV(string idSetup, int idAzienda, System.Nullable<long> idTipologia, System.Nullable<System.DateTime> dataInizio, System.Nullable<System.DateTime> dataFine, System.Nullable<bool> annullato, System.Nullable<bool> rdvGenerato, System.Nullable<bool> conservato, PagingCriteria criteria) {
            return base.Channel.getAllPdV(idSetup, idAzienda, idTipologia, dataInizio, dataFine, annullato, rdvGenerato, conservato, criteria);
        }
        
        public long getAllPdVCount(string idSetup, int idAzienda, System.Nullable<long> idTipologia, System.Nullable<System.DateTime> dataInizio, System.Nullable<System.DateTime> dataFine, System.Nullable<bool> annullato, System.Nullable<bool> rdvGenerato, System.Nullable<bool> conservato) {
            return base.Channel.getAllPdVCount(idSetup, idAzienda, idTipologia, dataInizio, dataFine, annullato, rdvGenerato, conservato);
        }
        
        public PdVSdC getPdV(string idPdV) {
            return base.Channel.getPdV(idPdV);
        }
        
        public void cancelPdV(string idPdV, string motivoAnnullamento) {
            base.Channel.cancelPdV(idPdV, motivoAnnullamento);
        }
        
        public ReportPdVSdC[] getReportPdV(string idSetup, int idAzienda, ReportPdVRequestParam reportParam) {
            return base.Channel.getReportPdV(idSetup, idAzienda, reportParam);
        }
        
        public string[] createRdV(string idSetup, int idAzienda) {
            return base.Channel.createRdV(idSetup, idAzienda);
        }
        
        public RdVSdC[] getAllRdV(string idSetup, System.Nullable<int> idAzienda, string[] elencoIdPdV, System.Nullable<System.DateTime> dataInizio, System.Nullable<System.DateTime> dataFine, string idSoggettoRdC, PagingCriteria criteria) {
            return base.Channel.getAllRdV(idSetup, idAzienda, elencoIdPdV, dataInizio, dataFine, idSoggettoRdC, criteria);
        }
        
        public long getAllRdVCount(string idSetup, System.Nullable<int> idAzienda, string[] elencoIdPdV, System.Nullable<System.DateTime> dataInizio, System.Nullable<System.DateTime> dataFine, string idSoggettoRdC) {
            return base.Channel.getAllRdVCount(idSetup, idAzienda, elencoIdPdV, dataInizio, dataFine, idSoggettoRdC);
        }
        
        public byte[] exportRdV(string idRdV) {
            return base.Channel.exportRdV(idRdV);
        }
        
        public void unlockRdVSchedule(string idSetup, int idAzienda) {
            base.Channel.unlockRdVSchedule(idSetup, idAzienda);
        }
        
        public string[] createPdA(string idLavoro, OpzioniSdC options) {
            return base.Channel.createPdA(idLavoro, options);
        }
        
        public PdASdC[] getAllPdA(string idSetup, System.Nullable<int> idAzienda, FilterPdAParam filter, PagingCriteria criteria) {
            return base.Channel.getAllPdA(idSetup, idAzienda, filter, criteria);
        }
        
        public long getAllPdACount(string idSetup, System.Nullable<int> idAzienda, FilterPdAParam filter) {
            return base.Channel.getAllPdACount(idSetup, idAzienda, filter);
        }
        
        public System.Nullable<System.DateTime> checkArchiviazionePdV(string idPdV) {
            return base.Channel.checkArchiviazionePdV(idPdV);
        }
        
        public void unlockPdASchedule(string idLavoro) {
            base.Channel.unlockPdASchedule(idLavoro);
        }
        
        public ReportPdASdC[] getReportPdA(string idSetup, int idAzienda, ReportPdARequestParam reportParam) {
            return base.Channel.getReportPdA(idSetup, idAzienda, reportParam);
        }
        
        public byte[] createPdD(string idSetup, int idAzienda, UtenteSdC userRichiedente, string[] elencoIdPdV, DocTipologiaSdC[] elencoIdDoc) {
            return base.Channel.createPdD(idSetup, idAzienda, userRichiedente, elencoIdPdV, elencoIdDoc);
        }
        
        public PdDSdC[] getAllPdD(string idSetup, System.Nullable<int> idAzienda, FilterPdDParam filter, PagingCriteria criteria) {
            return base.Channel.getAllPdD(idSetup, idAzienda, filter, criteria);
        }
        
        public long getAllPdDCount(string idSetup, System.Nullable<int> idAzienda, FilterPdDParam filter) {
            return base.Channel.getAllPdDCount(idSetup, idAzienda, filter);
        }
        
        public ContentStream exportDoc(string idSetup, int idAzienda, DocTipologiaSdC idDoc) {
            return base.Channel.exportDoc(idSetup, idAzienda, idDoc);
        }
        
        public void exportSearchDoc(string idSetup, int idAzienda, string jsonQuery, ExportSearchDocParam exportParam, PagingCriteria criteria) {
            base.Channel.exportSearchDoc(idSetup, idAzienda, jsonQuery, exportParam, criteria);
        }
        
        public DocSdC[] getAllDocument(string idSetup, System.Nullable<int> idAzienda, string jsonQuery, PagingCriteria criteria) {
            return base.Channel.getAllDocument(idSetup, idAzienda, jsonQuery, criteria);
        }
        
        public long getAllDocumentCount(string idSetup, System.Nullable<int> idAzienda, string jsonQuery) {
            return base.Channel.getAllDocumentCount(idSetup, idAzienda, jsonQuery);
        }
        
        public LogSdC[] getAllLog(string idSetup, System.Nullable<int> idAzienda, System.DateTime dataInizio, System.DateTime dataFine, string levelLog, PagingCriteria criteria) {
            return base.Channel.getAllLog(idSetup, idAzienda, dataInizio, dataFine, levelLog, criteria);
        }
        
        public long getAllLogCount(string idSetup, System.Nullable<int> idAzienda, System.DateTime dataInizio, System.DateTime dataFine, string levelLog) {
            return base.Channel.getAllLogCount(idSetup, idAzienda, dataInizio, dataFine, levelLog);
        }
        
        public string createUser(UtenteSdC user) {
            return base.Channel.createUser(user);
        }
        
        public string updateUser(UtenteSdC user) {
            return base.Channel.updateUser(user);
        }
        
        public UtenteSdC[] getAllUser(string idSetup, System.Nullable<int> idAzienda, PagingCriteria criteria) {
            return base.Channel.getAllUser(idSetup, idAzienda, criteria);
        }
        
        public long getAllUserCount(string idSetup, System.Nullable<int> idAzienda) {
            return base.Channel.getAllUserCount(idSetup, idAzienda);
        }
        
        public UtenteSdC getUser(string idUser) {
            return base.Channel.getUser(idUser);
        }
        
        public string deleteUser(string idUser) {
            return base.Channel.deleteUser(idUser);
        }
        
        public string createSoggetto(SoggettoSdC s) {
            return base.Channel.createSoggetto(s);
        }
        
        public string updateSoggetto(SoggettoSdC s) {
            return base.Channel.updateSoggetto(s);
        }
        
        public SoggettoSdC getSoggetto(string idSoggetto) {
            return base.Channel.getSoggetto(idSoggetto);
        }
        
        public SoggettoSdC[] getAllSoggetti(string ruolo, string ragSociale, string nomeCognome, PagingCriteria criteria) {
            return base.Channel.getAllSoggetti(ruolo, ragSociale, nomeCognome, criteria);
        }
        
        public long getAllSoggettiCount(string ruolo, string ragSociale, string nomeCognome) {
            return base.Channel.getAllSoggettiCount(ruolo, ragSociale, nomeCognome);
        }
        
        public string createAzienda(AziendaSdC az) {
            return base.Channel.createAzienda(az);
        }
        
        public string updateAzienda(AziendaSdC az) {
            return base.Channel.updateAzienda(az);
        }
        
        public AziendaSdC getAzienda(string idAzienda) {
            return base.Channel.getAzienda(idAzienda);
        }
        
        public AziendaSdC[] getAllAziende(string idSetup, PagingCriteria criteria) {
            return base.Channel.getAllAziende(idSetup, criteria);
        }
        
        public long getAllAziendeCount(string idSetup) {
            return base.Channel.getAllAziendeCount(idSetup);
        }
        
        public SoggettoSdC[] getSoggettiAzienda(string idSetup, int idAzienda) {
            return base.Channel.getSoggettiAzienda(idSetup, idAzienda);
        }
        
        public string setSoggettiAzienda(string idAzienda, string[] elencoIdSoggetti, string idSoggettoFirma) {
            return base.Channel.setSoggettiAzienda(idAzienda, elencoIdSoggetti, idSoggettoFirma);
        }
        
        public string createLavoro(LavoroSdC l) {
            return base.Channel.createLavoro(l);
        }
        
        public string updateLavoro(LavoroSdC l) {
            return base.Channel.updateLavoro(l);
        }
        
        public LavoroSdC getLavoro(string idLavoro) {
            return base.Channel.getLavoro(idLavoro);
        }
        
        public LavoroSdC[] getAllLavori(string idSetup, System.Nullable<int> idAzienda, string descrizione, PagingCriteria criteria) {
            return base.Channel.getAllLavori(idSetup, idAzienda, descrizione, criteria);
        }
        
        public long getAllLavoriCount(string idSetup, System.Nullable<int> idAzienda, string descrizione) {
            return base.Channel.getAllLavoriCount(idSetup, idAzienda, descrizione);
        }
    }
}
