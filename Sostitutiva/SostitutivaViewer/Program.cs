using System;
using System.IO;
using Sostitutiva.Forms;
using Sostitutiva.Model;

namespace SostitutivaViewer
{
    /// <summary>
    /// The viewer copied into every archiving output folder: shows the session saved there (notSigned.xml, or the
    /// file given), its files, signature and MD5 check.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string filename = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "notSigned.xml"));
            SostitutivaDataAndConfiguration sdc = SostitutivaDataAndConfiguration.Restore(filename);
            sdc.Filename = filename;
            sdc.AbsoluteOutputFolder = Path.GetDirectoryName(filename);
            // Shown as a dialog, as the agent shows it: its "Annulla" closes it by setting DialogResult.
            new SostitutivaMain(sdc, true, false).ShowDialog();
        }
    }
}
