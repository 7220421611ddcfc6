using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;

namespace OpenFolder
{
    /// <summary>
    /// Folder chooser opened by the OpenFolderDialog route: hands the chosen folder back through the delegate
    /// (200 and the path as JSON), or "" when the user cancels.
    /// </summary>
    public class OpenFolderForm : Form
    {
        private readonly SetRouteResolverResponseDelegate setResponse;
        private readonly FolderBrowserDialog dialog;

        public OpenFolderForm(SetRouteResolverResponseDelegate setResponse, string initialDir, string title, string parentHwnd)
        {
            this.setResponse = setResponse;
            dialog = new FolderBrowserDialog { Description = title, SelectedPath = initialDir };
            Text = title;
            ShowInTaskbar = false;
            TopMost = true;
            if (!string.IsNullOrEmpty(parentHwnd))
            {
                Win32Api.SetParent(Handle, new IntPtr(long.Parse(parentHwnd)));
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            string folder = dialog.ShowDialog(this) == DialogResult.OK ? dialog.SelectedPath : "";
            setResponse(new RouteResolverResponse(200, JsonConvert.SerializeObject(folder)));
            Close();
        }
    }
}
