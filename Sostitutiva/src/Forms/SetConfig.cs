/*
 * A fixed modal settings dialog, built in code, with eight inputs placed in rows 32 pixels apart
 * by AddRow. The OK button closes the dialog with DialogResult.OK, and Enter presses it too.
 * Callers read the entries through the read-only properties after ShowDialog returns. Those
 * properties return the controls' current text, unchecked.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Sostitutiva.Forms
{
    /// <summary>
    /// Settings of an archiving session: the time stamp service, the FTP server that receives the package, and the
    /// output folder.
    /// </summary>
    public class SetConfig : Form
    {
        /// <summary>
        /// The controls are created with the form, so the properties can be read before it is shown
        /// and after it is closed, as long as it is not disposed.
        /// </summary>
        private readonly TextBox txtTsaURL = new TextBox();
        private readonly TextBox txtTsaUser = new TextBox();
        private readonly TextBox txtTsaPassword = new TextBox { UseSystemPasswordChar = true };
        private readonly TextBox txtFtpURL = new TextBox();
        private readonly TextBox txtFtpUser = new TextBox();
        private readonly TextBox txtFtpPassword = new TextBox { UseSystemPasswordChar = true };
        private readonly CheckBox chkFtpSecure = new CheckBox { Text = "FTP sicuro" };
        private readonly TextBox txtOutputFolder = new TextBox();

        public SetConfig()
        {
            Text = "Impostazioni";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            // The client height fits the last row (input top 10 + 7 × 32 = 234, bottom 257) and
            // the OK button at 275.
            ClientSize = new Size(420, 310);
            AddRow(0, "URL TSA", txtTsaURL);
            AddRow(1, "Utente TSA", txtTsaUser);
            AddRow(2, "Password TSA", txtTsaPassword);
            AddRow(3, "URL FTP", txtFtpURL);
            AddRow(4, "Utente FTP", txtFtpUser);
            AddRow(5, "Password FTP", txtFtpPassword);
            // The empty label keeps the check box in the same input column as the text boxes.
            AddRow(6, "", chkFtpSecure);
            AddRow(7, "Cartella di output", txtOutputFolder);
            // Because DialogResult is set on the button, a click closes the modal dialog with OK.
            // Closing the window any other way gives Cancel.
            Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(330, 275) };
            Controls.Add(btnOk);
            AcceptButton = btnOk;
        }

        public string TsaURL => txtTsaURL.Text;
        public string TsaUser => txtTsaUser.Text;
        public string TsaPassword => txtTsaPassword.Text;
        public string FtpURL => txtFtpURL.Text;
        public string FtpUser => txtFtpUser.Text;
        public string FtpPassword => txtFtpPassword.Text;
        public bool FtpSecure => chkFtpSecure.Checked;
        public string OutputFolder => txtOutputFolder.Text;

        private void AddRow(int row, string label, System.Windows.Forms.Control input)
        {
            // Labels sit 3 pixels lower than their inputs so the texts line up (row 2: label at
            // 77, input at 74). The input starts at 135, 5 pixels after the 120-wide label.
            Controls.Add(new Label { Text = label, Location = new Point(10, 13 + row * 32), Size = new Size(120, 20) });
            input.Location = new Point(135, 10 + row * 32);
            input.Size = new Size(240, 23);
            Controls.Add(input);
        }
    }
}
