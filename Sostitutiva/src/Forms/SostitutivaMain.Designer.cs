namespace Sostitutiva.Forms
{
    partial class SostitutivaMain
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

        private void InitializeComponent()
        {
            this.btnSostitutiva = new System.Windows.Forms.Button();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnP7m = new System.Windows.Forms.Button();
            this.btnMd5 = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.grpDescrizione = new System.Windows.Forms.GroupBox();
            this.txtDescrizione = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.flowLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.grpDescrizione.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSostitutiva
            // 
            this.btnSostitutiva.Location = new System.Drawing.Point(438, 3);
            this.btnSostitutiva.Name = "btnSostitutiva";
            this.btnSostitutiva.Size = new System.Drawing.Size(98, 23);
            this.btnSostitutiva.TabIndex = 0;
            this.btnSostitutiva.Text = "Sostitutiva";
            this.btnSostitutiva.UseVisualStyleBackColor = true;
            this.btnSostitutiva.Click += new System.EventHandler(this.btnSostitutiva_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.splitContainer1);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.flowLayoutPanel);
            this.splitContainer.Size = new System.Drawing.Size(620, 358);
            this.splitContainer.SplitterDistance = 323;
            this.splitContainer.TabIndex = 1;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(0, 0);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(620, 276);
            this.dataGridView.TabIndex = 0;
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.Controls.Add(this.btnCancel);
            this.flowLayoutPanel.Controls.Add(this.btnSostitutiva);
            this.flowLayoutPanel.Controls.Add(this.btnP7m);
            this.flowLayoutPanel.Controls.Add(this.btnMd5);
            this.flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new System.Drawing.Size(620, 31);
            this.flowLayoutPanel.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(542, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Annulla";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnP7m
            // 
            this.btnP7m.Location = new System.Drawing.Point(334, 3);
            this.btnP7m.Name = "btnP7m";
            this.btnP7m.Size = new System.Drawing.Size(98, 23);
            this.btnP7m.TabIndex = 2;
            this.btnP7m.Text = "Visualizza p7m";
            this.btnP7m.UseVisualStyleBackColor = true;
            this.btnP7m.Click += new System.EventHandler(this.btnP7m_Click);
            // 
            // btnMd5
            // 
            this.btnMd5.Location = new System.Drawing.Point(230, 3);
            this.btnMd5.Name = "btnMd5";
            this.btnMd5.Size = new System.Drawing.Size(98, 23);
            this.btnMd5.TabIndex = 3;
            this.btnMd5.Text = "Controlla MD5";
            this.btnMd5.UseVisualStyleBackColor = true;
            this.btnMd5.Click += new System.EventHandler(this.btnMd5_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.grpDescrizione);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dataGridView);
            this.splitContainer1.Size = new System.Drawing.Size(620, 323);
            this.splitContainer1.SplitterDistance = 43;
            this.splitContainer1.TabIndex = 1;
            // 
            // grpDescrizione
            // 
            this.grpDescrizione.Controls.Add(this.txtDescrizione);
            this.grpDescrizione.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpDescrizione.Location = new System.Drawing.Point(0, 0);
            this.grpDescrizione.Name = "grpDescrizione";
            this.grpDescrizione.Size = new System.Drawing.Size(620, 43);
            this.grpDescrizione.TabIndex = 1;
            this.grpDescrizione.TabStop = false;
            this.grpDescrizione.Text = "Descrizione sessione";
            // 
            // txtDescrizione
            // 
            this.txtDescrizione.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDescrizione.Location = new System.Drawing.Point(3, 16);
            this.txtDescrizione.Name = "txtDescrizione";
            this.txtDescrizione.Size = new System.Drawing.Size(614, 20);
            this.txtDescrizione.TabIndex = 0;
            // 
            // SostitutivaMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(620, 358);
            this.Controls.Add(this.splitContainer);
            this.Name = "SostitutivaMain";
            this.Text = "Sostitutiva";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.flowLayoutPanel.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.grpDescrizione.ResumeLayout(false);
            this.grpDescrizione.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button btnSostitutiva;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnP7m;
        private System.Windows.Forms.Button btnMd5;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.GroupBox grpDescrizione;
        private System.Windows.Forms.TextBox txtDescrizione;
    }
}
