/*
 * Builds a fixed dialog of two groups of four text boxes, filled from data.Responsible and
 * data.Delegate. Clicking OK replaces both with new User objects built from the boxes. The
 * caller's SostitutivaData is changed in place, and only by OK; closing the dialog any other way
 * leaves it as it was.
 */
using System.Drawing;
using System.Windows.Forms;
using Sostitutiva.Model;

namespace Sostitutiva.Forms
{
    /// <summary>
    /// Asks for the session's responsible and delegate that the data lacks.
    /// </summary>
    public class AddUsers : Form
    {
        private readonly TextBox[] responsible;
        private readonly TextBox[] delegated;

        public AddUsers(SostitutivaData data)
        {
            Text = "Responsabile e delegato";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 330);
            responsible = AddUser(0, "Responsabile", data.Responsible);
            delegated = AddUser(1, "Delegato", data.Delegate);
            Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(330, 295) };
            // Runs before the modal dialog closes with OK, so the caller sees the updated data
            // once ShowDialog returns.
            btnOk.Click += (sender, e) =>
            {
                // Always new User objects, even from empty boxes; only these four properties are
                // set on them.
                data.Responsible = ToUser(responsible);
                data.Delegate = ToUser(delegated);
            };
            Controls.Add(btnOk);
            AcceptButton = btnOk;
        }

        private TextBox[] AddUser(int group, string title, User user)
        {
            // Each group takes 140 pixels: group 0 starts at 10, group 1 at 150, with rows 27
            // apart.
            int top = 10 + group * 140;
            Controls.Add(new Label { Text = title, Location = new Point(10, top), Size = new Size(300, 20), Font = new Font(Font, FontStyle.Bold) });
            string[] labels = { "Nome", "Cognome", "Codice fiscale", "Ruolo" };
            // A null user gives four null values, so its boxes start empty.
            string[] values = user == null ? new string[4] : new[] { user.Name, user.Surname, user.TaxCode, user.Role };
            TextBox[] boxes = new TextBox[4];
            for (int i = 0; i < 4; i++)
            {
                Controls.Add(new Label { Text = labels[i], Location = new Point(10, top + 27 + i * 27), Size = new Size(120, 20) });
                // Example: row 2 of group 1 puts its label at 150 + 27 + 54 = 231 and its box at
                // 228.
                boxes[i] = new TextBox { Text = values[i], Location = new Point(135, top + 24 + i * 27), Size = new Size(270, 23) };
                Controls.Add(boxes[i]);
            }
            return boxes;
        }

        private static User ToUser(TextBox[] boxes)
        {
            // Box order follows the labels array: 0 name, 1 surname, 2 tax code, 3 role.
            return new User { Name = boxes[0].Text, Surname = boxes[1].Text, TaxCode = boxes[2].Text, Role = boxes[3].Text };
        }
    }
}
