/*
 * Shows a session's records in a grid with one column per field of the session's family, and
 * either prepares a new signed session or views an existing one, depending on the viewer and
 * editable flags. The constructor stores the session data, then init finds the family by id and
 * builds the columns and rows. Submitting runs descrizioneCheck, gridDataCheck(true) and
 * sostitutiva in that order. sostitutiva rebuilds the records from the grid when needed, saves
 * notSigned.xml, signs it to signed.p7m, and copies the families and viewer binaries into the
 * output folder. If FTP credentials are set, uploadToFtp then zips and sends that folder. In
 * viewer mode the p7m and MD5 buttons and a per-row open button work on an already produced
 * session instead.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Sostitutiva.Model;
using Sostitutiva.Forms.Control;
using SmartAgentCommon;
using System.Reflection;
using System.Diagnostics;
using System.Linq;
using Ionic.Zip;
using System.Net;
using Microsoft.VisualBasic;

namespace Sostitutiva.Forms
{
    public partial class SostitutivaMain : Form
    {
        /// <summary>
        /// Session data and configuration; the grid is built from its records, and sostitutiva
        /// writes settings, description and records back into it.
        /// </summary>
        private SostitutivaDataAndConfiguration sdc { get; set; }
        private Families families { get; set; }
        private Boolean viewer { get; set; }
        private Boolean editable { get; set; }
        /// <summary>
        /// Set by gridDataCheck when any non-button cell is empty; it makes sostitutiva rebuild the
        /// records from the grid even when the form is not editable.
        /// </summary>
        private Boolean recordModified { get; set; }
    
        public SostitutivaMain(SostitutivaDataAndConfiguration sdc, Boolean viewer, Boolean editable)
        {
            this.sdc = sdc;
            this.viewer = viewer;
            this.editable = editable;
            this.recordModified = false;
            // InitializeComponent must run before init, because init configures the controls it
            // creates.
            InitializeComponent();
            init();
        }

        private void init()
        {
            // Layout and grid drawing stay suspended while columns and rows are added, and are
            // resumed at the end of init.
            this.SuspendLayout();
            ControlHelper.SuspendDrawing(this.dataGridView);

            int familyId = sdc.Data.Family.Id;
            // The family is matched by id among the restored families; an unknown id throws from
            // the constructor, so the form is never shown.
            this.families = Families.Restore();
            Family family = this.families.FirstOrDefault(f => f.Id.Equals(familyId));

            if(family == null) {
                throw new InvalidDataException(String.Format("Famiglia con id {0} non esistente.", familyId));
            }

            this.Text = this.Text + " " + family.Name;

            // Pulsante sostitutiva
            this.btnSostitutiva.Visible = !viewer;
            // Pulsante p7m
            this.btnP7m.Visible = viewer;
            // The p7m and MD5 buttons appear only in viewer mode, the submit button only outside
            // it.
            this.btnMd5.Visible = viewer;
            
            // Descrizione
            this.txtDescrizione.ReadOnly = viewer || ((!string.IsNullOrEmpty(sdc.Data.Description)) && !editable);
            this.txtDescrizione.Enabled = !viewer && (editable || string.IsNullOrEmpty(sdc.Data.Description));
            this.txtDescrizione.Text = sdc.Data.Description;

            initDatagrid(family);

            this.ResumeLayout();
            ControlHelper.ResumeDrawing(this.dataGridView);
        }

        private void initDatagrid(Family family)
        {
            // Adding and deleting rows is allowed only in editable mode.
            this.dataGridView.AllowUserToAddRows = editable;
            this.dataGridView.AllowUserToDeleteRows = editable;
            
            // Aggiungo le colonne
            // Filename
            DataGridViewColumn filenameColumn = new DataGridViewTextBoxColumn();
            // Column 0 holds the file path; columns 1..n follow family.Fields in order, and
            // popolateSdcFromGrid relies on that index mapping.
            filenameColumn.HeaderText = "Filename";
            filenameColumn.ReadOnly = true;
            this.dataGridView.Columns.Add(filenameColumn);

            foreach(Field familyField in family.Fields)
            {
                DataGridViewColumn col = null;
                switch(familyField.Type)
                {
                    case Field.FieldType.String:
                        col = new DataGridViewTextBoxColumn();
                        break;
                    case Field.FieldType.Date:
                        // Only Date fields get a calendar column; every other type, including
                        // unknown ones, gets a text column.
                        col = new CalendarColumn();
                        break;
                    case Field.FieldType.Double:
                        col = new DataGridViewTextBoxColumn();
                        break;
                    case Field.FieldType.Integer:
                        col = new DataGridViewTextBoxColumn();
                        break;
                    default:
                        col = new DataGridViewTextBoxColumn();
                        break;
                }
                col.HeaderText = familyField.Name;
                // The family Field kept in the Tag is the template that popolateSdcFromGrid clones
                // for each cell value.
                col.Tag = familyField;
                col.ReadOnly = !this.editable;
                this.dataGridView.Columns.Add(col);
            }

            if(this.viewer) {
                // A button column is appended after the field columns; the click handlers react
                // only to a row's last cell.
                dataGridView.Columns.Add(new DataGridViewButtonColumn() {
                    Text = "Visualizza",
                    UseColumnTextForButtonValue = true
                });
            }

            if(this.editable) {
                dataGridView.Columns.Add(new DataGridViewButtonColumn() {
                    Text = "Seleziona",
                    UseColumnTextForButtonValue = true
                });
            }

            // Aggiungo le linee
            foreach(Record record in sdc.Data.Records)
            {
                // Creo la riga
                DataGridViewRow row = new DataGridViewRow() {
                    Tag = record
                };
                // Cell 0 takes the record's file path, matching the Filename column.
                row.Cells.Add(new DataGridViewTextBoxCell());
                row.Cells[0].Value = record.File;

                int i = 1;
                // Mi assicuro ci sia lo stesso ordine di field
                sortRecordFieldsUsingFamily(record, family);
                foreach(Field recordField in record.Fields)
                {
                    switch(recordField.Type)
                    {
                        case Field.FieldType.String:
                            row.Cells.Add(new DataGridViewTextBoxCell());
                            break;
                        case Field.FieldType.Date:
                            row.Cells.Add(new CalendarCell());
                            break;
                        case Field.FieldType.Double:
                            row.Cells.Add(new DataGridViewTextBoxCell());
                            break;
                        case Field.FieldType.Integer:
                            row.Cells.Add(new DataGridViewTextBoxCell());
                            break;
                        default:
                            row.Cells.Add(new DataGridViewTextBoxCell());
                            break;
                    }
                    // The value is placed in the cell as stored, without conversion to the column
                    // type.
                    row.Cells[i].Value = recordField.Value;
                    i++;
                }

                this.dataGridView.Rows.Add(row);
            }

            if(this.viewer) {
                // Each mode attaches its own click handler, so the grid's last cell opens a file
                // in viewer mode and picks one in editable mode.
                this.dataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_View_CellClick);
            }

            if(this.editable) {
                this.dataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_Edit_CellClick);
            }

            // Run at load without throwing: empty cells are only unlocked for input and
            // recordModified is set.
            gridDataCheck(false);

            // Auto-sizing is set after the rows exist, so widths fit the loaded values.
            this.dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
        }

        /// <summary>
        /// Rebuilds the record's field list in the family's order, matched by Id. For family ids
        /// [3, 1] and record ids [1, 3, 7] the result is [3, 1]; field 7 is dropped. A family field
        /// missing from the record makes First throw.
        /// </summary>
        private void sortRecordFieldsUsingFamily(Record record, Family family)
        {
            List<Field> fields = new List<Field>();
            foreach(Field familyField in family.Fields)
            {
                Field recordField = record.Fields.First(f => f.Id.Equals(familyField.Id));
                fields.Add(recordField);
            }
            record.Fields = fields;
        }

        private void dataGridView_Edit_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Negative indexes come from header clicks and are ignored.
            if(e.RowIndex < 0 || e.ColumnIndex < 0) {
                return;
            }

            // Una volta che clicco il pulsante aggiungo il valore all'oggetto...

            DataGridViewRow row = this.dataGridView.Rows[e.RowIndex];
            // The column's Tag is copied to the clicked cell before the last-column test, so every
            // clicked cell receives it.
            row.Cells[e.ColumnIndex].Tag = this.dataGridView.Columns[e.ColumnIndex].Tag;

            // Only the last cell, the Seleziona button, opens the file picker.
            if(e.ColumnIndex != row.Cells.Count-1) {
                return;
            }

            OpenFileDialog inputFileDialog = new OpenFileDialog() {
                Multiselect = false
            };
            // If the dialog is cancelled, neither the record nor the grid changes.
            if(inputFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Aggiorno il record
                Record existing = row.Tag as Record;
                
                // Rows added by the user carry no Record in their Tag, so only cell 0 is updated;
                // popolateSdcFromGrid reads the path from there anyway.
                if(existing != null) {
                    existing.File = inputFileDialog.FileName;
                }

                // Aggiungo il filename alla cella description
                row.Cells[0].Value = inputFileDialog.FileName;   

            }
        }

        private void dataGridView_View_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if(e.RowIndex < 0 || e.ColumnIndex < 0) {
                return;
            }

            DataGridViewRow row = this.dataGridView.Rows[e.RowIndex];

            // In viewer mode the last cell is the Visualizza button.
            if(e.ColumnIndex != row.Cells.Count-1) {
                return;
            }

            Record record = (row.Tag as Record);
            
            // The stored path is tried as given first, then relative to the folder of the session
            // file.
            if(System.IO.File.Exists(record.File)) {
                // The file is opened with the program the shell associates with its type.
                Process.Start(record.File);
            }
            else
            {
                string assumedPath = Path.Combine(Path.GetDirectoryName(this.sdc.Filename), record.File);

                if(System.IO.File.Exists(assumedPath)) {
                    Process.Start(assumedPath);
                }
                else {
                    MessageBox.Show("File non trovato.");
                }
            }
        }

        /// <summary>
        /// Appends one Record per grid row to configuration.Data.Records; sostitutiva clears the
        /// list before calling this.
        /// </summary>
        private void popolateSdcFromGrid(SostitutivaDataAndConfiguration configuration)
        {
            DataGridView dgv = this.dataGridView;
            SostitutivaData data = configuration.Data;

            foreach(DataGridViewRow row in dgv.Rows)
            {
                // The placeholder row for new input is skipped.
                if(!row.IsNewRow)
                {
                    // Reading cell 0 with ToString relies on gridDataCheck(true) having already
                    // rejected empty cells on the submit path.
                    Record record = new Record() {
                        File = row.Cells[0].Value.ToString(),
                        Fields = new List<Field>()
                    };
                    // When editable, the last cell is the Seleziona button and is left out. With 3
                    // family fields, Count is 5 and i runs 1..3; not editable, Count is 4 and i
                    // again runs 1..3. The submit button is hidden in viewer mode, so no
                    // Visualizza column reaches this loop.
                    int ncol = row.Cells.Count-1;
                    if(!editable) ncol = row.Cells.Count;
                    for(int i = 1; i<ncol; i++)
                    {
                        DataGridViewCell cell = row.Cells[i];
                        // A clone of the column's template field receives the cell value, so
                        // family fields are never modified.
                        Field field = ((Field)dgv.Columns[i].Tag).Clone();
                        field.Value = cell.Value;
                        record.Fields.Add(field);
                    }

                    data.Records.Add(record);
                }
            }
        }

        private void copyViewerToOutput(string absoluteOutputFolder)
        {
            // Folder of the running assembly, where the viewer binaries are looked for.
            string moduleLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            
            // Copio tutti i file smartAgent*
            string[] moduleFileDlls = Directory.GetFiles(moduleLocation, "*SmartAgent*.dll", SearchOption.TopDirectoryOnly);
            
            foreach(string fileDll in moduleFileDlls)
            {
                // Existing files in the output folder are overwritten; File.Copy throws if a
                // source file is missing.
                File.Copy(fileDll, Path.Combine(absoluteOutputFolder, Path.GetFileName(fileDll)), true);
            }

            File.Copy(Path.Combine(moduleLocation, "Sostitutiva.dll"), Path.Combine(absoluteOutputFolder, "Sostitutiva.dll"), true);
            File.Copy(Path.Combine(moduleLocation, "SostitutivaViewer.exe"), Path.Combine(absoluteOutputFolder, "SostitutivaViewer.exe"), true);
            
        }

        private void btnSostitutiva_Click(object sender, EventArgs e)
        {
            try
            {
                // Checks run before any file is written; any exception is shown and the form stays
                // open, and only success closes it.
                descrizioneCheck();
                gridDataCheck(true);
                sostitutiva();
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void descrizioneCheck()
        {
            // Passes when either the stored description or the text box has a value.
            if(String.IsNullOrEmpty(sdc.Data.Description) && String.IsNullOrEmpty(this.txtDescrizione.Text)) {
                throw new MissingFieldException("La descrizione della sessione non è valorizzata.");
            }
        }

        /// <summary>
        /// With throwException false, empty cells are only unlocked and flagged. With true, the
        /// grid scrolls to the first row holding an empty cell and the method throws on that cell.
        /// </summary>
        private void gridDataCheck(bool throwException)
        {
            DataGridView dgv = this.dataGridView;
            
            // Controllo se qualche cella è vuota
            foreach(DataGridViewRow row in dgv.Rows)
            {
                // Se non è la nuova riga
                if(!row.IsNewRow)
                {
                    for(int i = 0; i<row.Cells.Count; i++)
                    {
                        DataGridViewCell cell = row.Cells[i];
                        // Se è nullo o stringa vuota. Esclusi i DataGridViewButtonCell.
                        if((cell.Value == null || String.IsNullOrEmpty(cell.Value.ToString())) && cell.GetType() != typeof(DataGridViewButtonCell)) {
                            cell.ReadOnly = false;
                            this.recordModified = true;       
                            if(throwException) {
                                dgv.FirstDisplayedScrollingRowIndex = row.Index;                 
                                throw new MissingFieldException("È presente un campo non valorizzato.");
                            }
                        }
                    }
                    
                }
            }
        }

        private void sostitutiva()
        {
            // The wait cursor is reset only after a successful run.
            Cursor.Current = Cursors.WaitCursor;

            string filenameUnsigned = "";
            string filenameSigned = "";
            FtpCredential ftpCred = null;

            // Inizializzazione settings ed output folder
            if(editable)
            {
                // In editable mode the SetConfig dialog supplies TSA settings, FTP settings and
                // the output folder.
                SetConfig sc = new SetConfig();
                sc.ShowDialog(this);
            
                this.sdc.TsaUrl = sc.TsaURL;
                this.sdc.TsaUser = sc.TsaUser;
                this.sdc.TsaPassword = sc.TsaPassword;

                // A new FTP credential is built only when a URL was entered; otherwise any
                // credential already in sdc is kept.
                if(!String.IsNullOrEmpty(sc.FtpURL))
                {
                    sdc.FTPCredential = new FtpCredential();
                    sdc.FTPCredential.URL = sc.FtpURL;
                    sdc.FTPCredential.Password = sc.FtpPassword;
                    sdc.FTPCredential.User = sc.FtpUser;
                    sdc.FTPCredential.Secure = sc.FtpSecure;
                }
                
                sdc.AbsoluteOutputFolder = sc.OutputFolder;

                sdc.CheckOutputFolder();  
            }
            // E' definitivo
            ftpCred = sdc.FTPCredential;
            // The text box always overwrites the stored description.
            sdc.Data.Description = this.txtDescrizione.Text;

            // Riempimento records
            if(editable || recordModified){
                // Records are rebuilt from the grid only when editable or when empty cells were
                // found at load; otherwise the loaded records are kept.
                sdc.Data.Records.Clear();
                popolateSdcFromGrid(sdc);
            }

            // Controllo degli utenti
            if(sdc.Data.IncompleteUsers())
            {
                // The AddUsers dialog works on sdc.Data when its users are incomplete.
                AddUsers addUsers = new AddUsers(sdc.Data);
                addUsers.ShowDialog(this);
            }

            // Despite its name this holds the output folder, where both the unsigned and signed
            // files are written.
            filenameSigned = sdc.AbsoluteOutputFolder;

            // Preparo i dati per la firma
            SostitutivaDataAndConfiguration sdcTmp = (SostitutivaDataAndConfiguration)sdc.Clone();
            
            // Il file non firmato
            filenameUnsigned = Path.Combine(filenameSigned, "notSigned.xml");
            // The clone is saved and signed, so changes made to it below do not reach sdc.
            sdcTmp.Filename = filenameUnsigned;

            // Copio i file nella cartella files
            sdcTmp.copyFileToOutputFolder("files");

            // Hash calc and config data initialization
            sdcTmp.InitMD5Hash();
            // Signing settings are read into locals before ClearInfo, so they stay usable after it
            // runs.
            string tsaUrl = sdcTmp.TsaUrl;
            string tsaUser = sdcTmp.TsaUser;
            string tsaPassword = sdcTmp.TsaPassword;
            ArubaSignerInput arubaInfo = sdcTmp.ArubaInfo;
            sdcTmp.ClearInfo();

            // Salvataggio Dati di sostitutiva
            SostitutivaDataAndConfiguration.Save(sdcTmp, filenameUnsigned);
            Byte[] unsigned = File.ReadAllBytes(filenameUnsigned);
            String signedFile = Path.Combine(filenameSigned, "signed.p7m");            
        
            // With Aruba data the user is asked for an OTP and a timestamp is applied; without it
            // a smart card signature is written directly to signed.p7m.
            if(arubaInfo != null){
                // Firma con Aruba OTP

                var signer = new ArubaOtpSigner();

                string otp = Interaction.InputBox("OTP", "Inserire la token OTP", "");

                byte[] cades = signer.Sign(
                    arubaInfo,
                    unsigned,
                    otp
                );

                // Prima scrivo il file in temporaneo e poi applico la marca temporale
                string tmpFile = Path.Combine(filenameSigned, "tmp.p7m");
                // The signature goes to tmp.p7m first, because the timestamp call reads a file and
                // writes signed.p7m separately; tmp.p7m is deleted afterwards.
                File.WriteAllBytes(tmpFile, cades);

                PKNETUtils.addTimeStamp(
                    tmpFile,
                    tsaUrl,
                    tsaUser,
                    tsaPassword,
                    signedFile
                );

                File.Delete(tmpFile);
            }
            else
            {
                // Firma con smartcard
                byte[] cades = PKNETUtils.sign(unsigned, 0, 0, 0);
                File.WriteAllBytes(signedFile, cades);
            }

            // Salvataggio families e viewer
            Families.Save(Families.Restore(), filenameSigned);
            copyViewerToOutput(filenameSigned);

            if(ftpCred != null)
            {
                // Upload errors are shown inside uploadToFtp and not rethrown, so the success
                // message below still appears.
                uploadToFtp(ftpCred, filenameSigned);
            }
            
            Cursor.Current = Cursors.Default;
            MessageBox.Show(this, "Sostitutiva effettuata con successo.", "Sostitutiva", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        
        }

        /// <summary>
        /// Zips the whole output folder into a GUID-named file inside it and uploads it. Errors are
        /// reported in a message box, and the zip is deleted in every case.
        /// </summary>
        private void uploadToFtp(FtpCredential ftpCred, string absoluteOutputFolder)
        {
            
            string zip = "";

            try {
                string uri = ftpCred.URL;
                if (!uri.StartsWith("ftp://") && !uri.StartsWith("sftp://")) {
                    uri = (ftpCred.Secure ? "sftp://" : "ftp://") + uri;
                }
     
                // sftp:// has no WebRequest handler: the secure upload goes over SSH below.
                if (!uri.StartsWith("sftp://")) {
                    // Get the object used to communicate with the server.
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
                    request.Method = "STOR";
     
                    request.Credentials = new NetworkCredential(ftpCred.User, ftpCred.Password);  
                }
                
                // Creo zip temporaneo
                zip = Path.Combine(absoluteOutputFolder, System.Guid.NewGuid().ToString() + ".zip");

                using(ZipFile zipFile = new ZipFile()) {
                    zipFile.AddDirectory(absoluteOutputFolder);
                    zipFile.Comment = "This zip was created at " + System.DateTime.Now.ToString("G");
                    zipFile.Save(zip);
                    }

                if (uri.StartsWith("sftp://")) {
                    Uri sftp = new Uri(uri);
                    // Port 22 is used when the URL gives none.
                    using (Renci.SshNet.SftpClient client = new Renci.SshNet.SftpClient(sftp.Host, sftp.Port > 0 ? sftp.Port : 22, ftpCred.User, ftpCred.Password))
                    using (FileStream file = File.OpenRead(zip)) {
                        client.Connect();
                        // As with ftp://, a path in the URL is taken from the user's home folder.
                        client.UploadFile(file, (sftp.AbsolutePath.Trim('/') + "/" + Path.GetFileName(zip)).TrimStart('/'));
                    }
                    System.Windows.Forms.MessageBox.Show("Upload File Complete");
                }
                else
                using (WebClient client = new WebClient()) {
                    client.Credentials = new NetworkCredential(ftpCred.User, ftpCred.Password);  
                    // Sent as an FTP STOR to the URL plus the zip's file name.
                    client.UploadFile(uri + "/" + Path.GetFileName(zip), "STOR", zip);
                    System.Windows.Forms.MessageBox.Show("Upload File Complete");
		        }
            }
            catch(Exception ex) {
                MessageBox.Show(string.Format("Errore nell'invio del file: {0}", ex.Message), "ERRORE", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Cancellazione file temporaneo
            if(System.IO.File.Exists(zip)) {
                File.Delete(zip);
            }
            
        }

         private void btnP7m_Click(object sender, EventArgs e)
        {
            // Looks for signed.p7m beside the running assembly, the folder where sostitutiva
            // places SostitutivaViewer.exe next to signed.p7m.
            string filepath = System.IO.Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "signed.p7m", SearchOption.TopDirectoryOnly).FirstOrDefault();
            if(filepath == null) {
                MessageBox.Show(this, "Errore, file firmato non trovato.", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }
            System.Diagnostics.Process.Start(filepath);
            
        }

        private void btnMd5_Click(object sender, EventArgs e)
        {
            // Controllo MD5
            if(sdc.CheckMD5()) {
                MessageBox.Show(this, "Controllo effettuato con successo.", "Ok", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(this, "Errore nel controllo MD5, è necessario effettuare nuovamente la sessione di sostitutiva.", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

    }


}
