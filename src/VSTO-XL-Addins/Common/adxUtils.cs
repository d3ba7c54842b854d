using System.Runtime.InteropServices;

namespace AddinExpress.AddIns.Common {
    public static class adxUtils {
        // The suite the add-in is shipped in, if any.
        public static string SuiteName { get; set; } = string.Empty;

        /// <summary>
        /// Does nothing for null or for a plain .NET object, so callers can release on every path
        /// without checks.
        /// </summary>
        public static void ReleaseComObject(object obj) {
            if (obj != null && Marshal.IsComObject(obj))
                Marshal.ReleaseComObject(obj);
        }
    }
}
