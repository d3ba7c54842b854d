using System.Configuration;

namespace AddinExpress.AddIns.XLShowEntireRow.Properties {
    internal sealed class Settings : ApplicationSettingsBase {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool IsUndoWarningVisible {
            get { return (bool)this["IsUndoWarningVisible"]; }
            set { this["IsUndoWarningVisible"] = value; }
        }
    }
}
