namespace WiaScanner
{
    partial class ScannerForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pictureBoxScannedImage = new System.Windows.Forms.PictureBox();
            this.buttonScan = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.lblInfo = new System.Windows.Forms.Label();
            this.bSettings = new System.Windows.Forms.Button();
            this.txtQuality = new System.Windows.Forms.TextBox();
            this.lQualità = new System.Windows.Forms.Label();
            this.rbColor = new System.Windows.Forms.RadioButton();
            this.rbBW = new System.Windows.Forms.RadioButton();
            this.bChangeScaner = new System.Windows.Forms.Button();
            this.lScannerName = new System.Windows.Forms.Label();
            this.lScansioneADF = new System.Windows.Forms.Label();
            this.lIsADF = new System.Windows.Forms.Label();
            this.lErrore = new System.Windows.Forms.Label();
            this.rbGrey = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxScannedImage)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxScannedImage
            // 
            this.pictureBoxScannedImage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBoxScannedImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxScannedImage.Location = new System.Drawing.Point(8, 35);
            this.pictureBoxScannedImage.Name = "pictureBoxScannedImage";
            this.pictureBoxScannedImage.Size = new System.Drawing.Size(318, 389);
            this.pictureBoxScannedImage.TabIndex = 0;
            this.pictureBoxScannedImage.TabStop = false;
            // 
            // buttonScan
            // 
            this.buttonScan.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonScan.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.buttonScan.Location = new System.Drawing.Point(7, 429);
            this.buttonScan.Margin = new System.Windows.Forms.Padding(10);
            this.buttonScan.Name = "buttonScan";
            this.buttonScan.Size = new System.Drawing.Size(75, 25);
            this.buttonScan.TabIndex = 1;
            this.buttonScan.Text = "Scan";
            this.buttonScan.UseVisualStyleBackColor = true;
            this.buttonScan.Click += new System.EventHandler(this.buttonScan_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.buttonClose.Location = new System.Drawing.Point(250, 429);
            this.buttonClose.Margin = new System.Windows.Forms.Padding(10);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 25);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "Chiudi";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.Close_Click);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.lblInfo.Location = new System.Drawing.Point(86, 435);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(43, 16);
            this.lblInfo.TabIndex = 3;
            this.lblInfo.Text = "lblinfo";
            // 
            // bSettings
            // 
            this.bSettings.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.bSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.bSettings.Location = new System.Drawing.Point(8, 6);
            this.bSettings.Margin = new System.Windows.Forms.Padding(10);
            this.bSettings.Name = "bSettings";
            this.bSettings.Size = new System.Drawing.Size(148, 25);
            this.bSettings.TabIndex = 8;
            this.bSettings.Text = "Impostazioni";
            this.bSettings.UseVisualStyleBackColor = true;
            this.bSettings.Click += new System.EventHandler(this.bSettings_Click);
            // 
            // txtQuality
            // 
            this.txtQuality.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.txtQuality.Location = new System.Drawing.Point(272, 79);
            this.txtQuality.MaxLength = 3;
            this.txtQuality.Name = "txtQuality";
            this.txtQuality.Size = new System.Drawing.Size(41, 21);
            this.txtQuality.TabIndex = 13;
            this.txtQuality.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtQuality.TextChanged += new System.EventHandler(this.txtQuality_TextChanged);
            // 
            // lQualità
            // 
            this.lQualità.AutoSize = true;
            this.lQualità.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lQualità.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.lQualità.Location = new System.Drawing.Point(220, 81);
            this.lQualità.Name = "lQualità";
            this.lQualità.Size = new System.Drawing.Size(52, 18);
            this.lQualità.TabIndex = 25;
            this.lQualità.Text = "Qualità";
            // 
            // rbColor
            // 
            this.rbColor.AutoSize = true;
            this.rbColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.rbColor.Location = new System.Drawing.Point(67, 79);
            this.rbColor.Name = "rbColor";
            this.rbColor.Size = new System.Drawing.Size(61, 20);
            this.rbColor.TabIndex = 11;
            this.rbColor.TabStop = true;
            this.rbColor.Text = "Colori";
            this.rbColor.UseVisualStyleBackColor = true;
            this.rbColor.CheckedChanged += new System.EventHandler(this.rbColor_CheckedChanged);
            // 
            // rbBW
            // 
            this.rbBW.AutoSize = true;
            this.rbBW.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.rbBW.Location = new System.Drawing.Point(14, 79);
            this.rbBW.Name = "rbBW";
            this.rbBW.Size = new System.Drawing.Size(49, 20);
            this.rbBW.TabIndex = 10;
            this.rbBW.TabStop = true;
            this.rbBW.Text = "B/N";
            this.rbBW.UseVisualStyleBackColor = true;
            this.rbBW.CheckedChanged += new System.EventHandler(this.rbBW_CheckedChanged);
            // 
            // bChangeScaner
            // 
            this.bChangeScaner.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.bChangeScaner.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.bChangeScaner.Location = new System.Drawing.Point(11, 48);
            this.bChangeScaner.Margin = new System.Windows.Forms.Padding(10);
            this.bChangeScaner.Name = "bChangeScaner";
            this.bChangeScaner.Size = new System.Drawing.Size(77, 25);
            this.bChangeScaner.TabIndex = 9;
            this.bChangeScaner.Text = "Seleziona";
            this.bChangeScaner.UseVisualStyleBackColor = true;
            this.bChangeScaner.Click += new System.EventHandler(this.bChangeScanner_Click);
            // 
            // lScannerName
            // 
            this.lScannerName.AutoSize = true;
            this.lScannerName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lScannerName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.lScannerName.Location = new System.Drawing.Point(89, 51);
            this.lScannerName.Name = "lScannerName";
            this.lScannerName.Size = new System.Drawing.Size(2, 18);
            this.lScannerName.TabIndex = 30;
            // 
            // lScansioneADF
            // 
            this.lScansioneADF.AutoSize = true;
            this.lScansioneADF.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lScansioneADF.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.lScansioneADF.Location = new System.Drawing.Point(14, 111);
            this.lScansioneADF.Name = "lScansioneADF";
            this.lScansioneADF.Size = new System.Drawing.Size(231, 18);
            this.lScansioneADF.TabIndex = 17;
            this.lScansioneADF.Text = "Alimentazione automatica documenti:";
            // 
            // lIsADF
            // 
            this.lIsADF.AutoSize = true;
            this.lIsADF.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lIsADF.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.lIsADF.Location = new System.Drawing.Point(241, 111);
            this.lIsADF.Name = "lIsADF";
            this.lIsADF.Size = new System.Drawing.Size(30, 18);
            this.lIsADF.TabIndex = 18;
            this.lIsADF.Text = "text";
            // 
            // lErrore
            // 
            this.lErrore.AutoSize = true;
            this.lErrore.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.lErrore.Location = new System.Drawing.Point(9, 435);
            this.lErrore.Name = "lErrore";
            this.lErrore.Size = new System.Drawing.Size(47, 16);
            this.lErrore.TabIndex = 19;
            this.lErrore.Text = "lerrore";
            this.lErrore.Visible = false;
            // 
            // rbGrey
            // 
            this.rbGrey.AutoSize = true;
            this.rbGrey.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.rbGrey.Location = new System.Drawing.Point(134, 79);
            this.rbGrey.Name = "rbGrey";
            this.rbGrey.Size = new System.Drawing.Size(54, 20);
            this.rbGrey.TabIndex = 12;
            this.rbGrey.TabStop = true;
            this.rbGrey.Text = "Grigi";
            this.rbGrey.UseVisualStyleBackColor = true;
            this.rbGrey.CheckedChanged += new System.EventHandler(this.rbGrey_CheckedChanged);
            // 
            // ScannerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(335, 463);
            this.Controls.Add(this.pictureBoxScannedImage);
            this.Controls.Add(this.rbGrey);
            this.Controls.Add(this.lErrore);
            this.Controls.Add(this.lIsADF);
            this.Controls.Add(this.lScansioneADF);
            this.Controls.Add(this.lScannerName);
            this.Controls.Add(this.bChangeScaner);
            this.Controls.Add(this.txtQuality);
            this.Controls.Add(this.lQualità);
            this.Controls.Add(this.rbColor);
            this.Controls.Add(this.rbBW);
            this.Controls.Add(this.bSettings);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonScan);
            this.Name = "ScannerForm";
            this.Text = "WIA - Anteprima";
            this.Load += new System.EventHandler(this.ScannerForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxScannedImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxScannedImage;
        private System.Windows.Forms.Button buttonScan;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Button bSettings;
        private System.Windows.Forms.TextBox txtQuality;
        private System.Windows.Forms.Label lQualità;
        private System.Windows.Forms.RadioButton rbColor;
        private System.Windows.Forms.RadioButton rbBW;
        private System.Windows.Forms.Button bChangeScaner;
        private System.Windows.Forms.Label lScannerName;
        private System.Windows.Forms.Label lScansioneADF;
        private System.Windows.Forms.Label lIsADF;
        private System.Windows.Forms.Label lErrore;
        private System.Windows.Forms.RadioButton rbGrey;
    }
}
