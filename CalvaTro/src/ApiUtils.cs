/*
 * Declares User32 window functions to find a window by class or title, send it a message, bring it
 * to the foreground, and read or set its placement. It also declares one entry point from
 * dproxy.dll and the structs these calls marshal. SW_NORMAL and SW_RESTORE are showCmd values for
 * the placement struct.
 */
using System;
using System.Runtime.InteropServices;

namespace CalvaTro
{
    internal class ApiUtils
    {
        public const int SW_NORMAL = 1;
        public const int SW_RESTORE = 9;

        [DllImport("User32", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("User32", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("User32", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32", EntryPoint = "SetWindowPlacement")]
        public static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("User32", EntryPoint = "GetWindowPlacement")]
        public static extern bool GetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("dproxy.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void InitLibCahe(string lpFileName);

        public struct POINTAPI
        {
            public int x;
            public int y;
        }

        public struct RECT 
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// The field order matches the Win32 window placement record. length must hold the struct's
        /// size before the struct is passed to GetWindowPlacement or SetWindowPlacement.
        /// </summary>
        public struct WINDOWPLACEMENT
        {
            public int length;
            public int flags;
            public int showCmd;
            public POINTAPI ptMinPosition;
            public POINTAPI ptMaxPosition;
            public RECT rcNormalPosition;
        }
    }
}
