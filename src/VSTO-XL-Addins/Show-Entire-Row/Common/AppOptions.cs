using System.IO;
using AddinExpress.AddIns.XLShowEntireRow.Properties;

namespace AddinExpress.AddIns.XLShowEntireRow.Common {
    public class AppOptions {
        /// <summary>
        /// The setter changes the in-memory setting only; Save writes it to the user's settings.
        /// </summary>
        public bool IsUndoWarningVisible {
            get { return Settings.Default.IsUndoWarningVisible; }
            set { Settings.Default.IsUndoWarningVisible = value; }
        }

        public void Save() {
            Settings.Default.Save();
        }
    }

    public static class Consts {
        public static System.Version ProductVersion => typeof(Consts).Assembly.GetName().Version;
        /// <summary>
        /// The help file is expected next to the add-in assembly.
        /// </summary>
        public static string ProductHelpFilePath => Path.Combine(Path.GetDirectoryName(typeof(Consts).Assembly.Location), "ShowEntireRow.chm");
    }
}
