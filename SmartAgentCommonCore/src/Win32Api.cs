/*
 * Wraps user32 and kernel32 calls to find a top-level window by title, reparent a window, and hide
 * or show the console window attached to this process.
 */
using System;
using System.Runtime.InteropServices;

namespace SmartAgentCommonCore
{
    public class Win32Api
    {
        [DllImport("user32.dll", EntryPoint = "SetParent")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndParent);
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);

        /// <summary>
        /// Win32 ShowWindow command values: 0 hides the window and 5 shows it.
        /// </summary>
        const int SW_HIDE = 0;
        const int SW_SHOW = 5;

        public static IntPtr FindWindow(string windowTitle)
        {
            // A null class name matches any window class. A zero handle means no window had that
            // title.
            return FindWindow(null, windowTitle);
        }
        public static bool HideConsoleWindow()
        {
            // hide
            return ShowWindow(GetConsoleWindow(), SW_HIDE);
        }
        public static bool ShowConsoleWindow()
        {
            // show
            return ShowWindow(GetConsoleWindow(), SW_SHOW);
        }
    }
}
