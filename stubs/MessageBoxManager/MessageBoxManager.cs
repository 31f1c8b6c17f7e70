// Stand-in for the MessageBoxManager helper (namespace System.Windows.Forms) that renames message-box buttons; own code, only the members the client calls.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Windows.Forms
{
    /// <summary>
    /// While registered, a hook on the calling thread renames the buttons of every message box the thread opens
    /// to the captions set here.
    /// </summary>
    public static class MessageBoxManager
    {
        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct CwpRetStruct { public IntPtr lResult, lParam, wParam; public uint message; public IntPtr hwnd; }

        private const int WhCallWndProcRet = 12, WmInitDialog = 0x0110;
        private const int IdOk = 1, IdCancel = 2, IdYes = 6, IdNo = 7;

        [ThreadStatic] private static IntPtr _hook;
        private static readonly HookProc Proc = HookCallback;

        public static string OK = "&OK";
        public static string Cancel = "&Cancel";
        public static string Yes = "&Yes";
        public static string No = "&No";

        [DllImport("user32.dll")] private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);
        [DllImport("user32.dll")] private static extern bool UnhookWindowsHookEx(IntPtr idHook);
        [DllImport("user32.dll")] private static extern IntPtr CallNextHookEx(IntPtr idHook, int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")] private static extern IntPtr GetDlgItem(IntPtr hDlg, int nIdDlgItem);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)] private static extern bool SetWindowText(IntPtr hWnd, string lpString);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)] private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        [DllImport("kernel32.dll")] private static extern int GetCurrentThreadId();

        public static void Register()
        {
            if (_hook != IntPtr.Zero) throw new NotSupportedException("One hook per thread allowed.");
            _hook = SetWindowsHookEx(WhCallWndProcRet, Proc, IntPtr.Zero, GetCurrentThreadId());
        }

        public static void Unregister()
        {
            if (_hook == IntPtr.Zero) return;
            UnhookWindowsHookEx(_hook);
            _hook = IntPtr.Zero;
        }

        private static IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                var msg = (CwpRetStruct)Marshal.PtrToStructure(lParam, typeof(CwpRetStruct));
                var className = new StringBuilder(10);
                if (msg.message == WmInitDialog && GetClassName(msg.hwnd, className, className.Capacity) > 0 && className.ToString() == "#32770")
                {
                    // Only the OK, Cancel, Yes and No buttons get new captions in this stub, so
                    // Abort, Retry and Ignore keep their system captions. The MessageBoxManager
                    // helper it imitates also has caption fields for Abort, Retry and Ignore and
                    // renames those buttons too.
                    Rename(msg.hwnd, IdOk, OK);
                    Rename(msg.hwnd, IdCancel, Cancel);
                    Rename(msg.hwnd, IdYes, Yes);
                    Rename(msg.hwnd, IdNo, No);
                }
            }
            return CallNextHookEx(_hook, nCode, wParam, lParam);
        }

        private static void Rename(IntPtr dialog, int id, string caption)
        {
            var button = GetDlgItem(dialog, id);
            if (button != IntPtr.Zero) SetWindowText(button, caption);
        }
    }
}
