/*
 * Win32 window calls behind an interface: finding child windows by class and text, showing a
 * window and testing its visibility.
 */
using System;

namespace InstallerCustomActions.Common.Win32_Interop
{
    public interface IWindow
    {
        IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwChildAfter, string className, string windowText);
        IntPtr ShowWindow(IntPtr hwnd, int command);
        bool IsWindowVisible(IntPtr hwnd);
    }
}
