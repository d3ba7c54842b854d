using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

namespace AddinExpress.AddIns.Common.Windows {
    public static class WinAPI {
        [DllImport("kernel32.dll", EntryPoint = "GetUserDefaultLCID")]
        private static extern int NativeGetUserDefaultLCID();

        // Without kernel32 (Mono on Unix) the user's locale is the current culture.
        public static int GetUserDefaultLCID() {
            return Environment.OSVersion.Platform == PlatformID.Win32NT ? NativeGetUserDefaultLCID() : CultureInfo.CurrentCulture.LCID;
        }
    }

    public static class adxHtmlHelp {
        /// <summary>
        /// Opens the file through its shell association, as a double-click would; Process.Start
        /// throws for a missing file, so callers check that it exists first.
        /// </summary>
        public static void ShowHelp(string helpFilePath) {
            Process.Start(helpFilePath);
        }
    }
}
