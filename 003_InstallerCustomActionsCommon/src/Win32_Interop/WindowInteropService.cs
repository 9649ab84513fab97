/*
 * Wraps three user32 window functions behind IWindow and adds log4net tracing. The methods are
 * explicit interface implementations, so callers reach them only through an IWindow reference.
 * Each one forwards to a private P/Invoke declaration of the same name.
 */
using System;
using System.Runtime.InteropServices;
using log4net;

namespace InstallerCustomActions.Common.Win32_Interop
{
    public class WindowInteropService : IWindow
    {
        /// <summary>
        /// A value passed as the command to ShowWindow; 0 hides the window.
        /// </summary>
        public static readonly int SW_HIDE = 0;
        public static readonly int SW_SHOW = 1;
        private readonly ILog _log;

        public WindowInteropService(ILog log)
        {
            _log = log;
        }

        #region IWindow Members

        IntPtr IWindow.ShowWindow(IntPtr hwnd, int command)
        {
            _log.Info("+ShowWindow");

            _log.DebugFormat("Showing window {0} using command {1}", hwnd, command);
            // The native result is returned unchanged; the IsWindowVisible check afterwards only
            // chooses which log message is written.
            var result = ShowWindow(hwnd, command);
            if (IsWindowVisible(hwnd))
                _log.DebugFormat("window with handle {0} is visible using command {1}", hwnd, command);
            else
                _log.DebugFormat("window with handle {0} is not visible using command {1}", hwnd, command);

            _log.Info("-ShowWindow");
            return result;
        }

        bool IWindow.IsWindowVisible(IntPtr hwnd)
        {
            return IsWindowVisible(hwnd);
        }

        IntPtr IWindow.FindWindowEx(IntPtr hwndParent, IntPtr hwChildAfter, string className, string windowText)
        {
            _log.Info("+FindWindowEx");
            _log.DebugFormat("Getting handle for window {0} with text {1}", className, windowText);
            var result = FindWindowEx(hwndParent, hwChildAfter, className, windowText);

            // A zero handle from user32 means no matching window was found, and here that is only
            // logged.
            if (result == IntPtr.Zero)
                _log.DebugFormat("failed to get handle.  returned value: {0}", result);

            _log.Info("-FindWindowEx");
            return FindWindowEx(hwndParent, hwChildAfter, className, windowText);
        }

        #endregion

        /// <summary>
        /// With no CharSet given, string arguments are marshalled as ANSI.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindowEx")]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwChildAfter, string className,
                                                  string windowText);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern IntPtr ShowWindow(IntPtr hwnd, int command);

        [DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
        private static extern bool IsWindowVisible(IntPtr hwnd);
    }
}
