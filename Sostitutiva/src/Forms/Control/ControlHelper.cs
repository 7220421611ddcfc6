namespace Sostitutiva.Forms.Control
{
    /// <summary>
    /// Stops and restarts a control's drawing while it is filled, so that it is drawn once at the end.
    /// </summary>
    public static class ControlHelper
    {
        public static void SuspendDrawing(System.Windows.Forms.Control control)
        {
            control.SuspendLayout();
        }

        public static void ResumeDrawing(System.Windows.Forms.Control control)
        {
            control.ResumeLayout(true);
            control.Refresh();
        }
    }
}
