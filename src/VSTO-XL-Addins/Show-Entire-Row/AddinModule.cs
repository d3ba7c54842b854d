using System;
using AddinExpress.AddIns.Common.XL;
using AddinExpress.AddIns.XLShowEntireRow.Common;
using AddinExpress.AddIns.XLShowEntireRow.Forms;
using AddinExpress.MSO;
using AddinExpress.XL;
using DevExpress.LookAndFeel;
using Microsoft.Office.Interop.Excel;

namespace AddinExpress.AddIns.XLShowEntireRow {
    public class AddinModule : ADXAddinModule {
        private readonly ADXExcelTaskPanesManager adxExcelTaskPanesManager;
        private readonly ADXExcelTaskPanesCollectionItem adxEntireRowTaskPaneItem;

        public AddinModule() {
            adxExcelTaskPanesManager = new ADXExcelTaskPanesManager(this);
            adxEntireRowTaskPaneItem = new ADXExcelTaskPanesCollectionItem { TaskPaneClassName = typeof(EntireRowTaskPane).FullName };
            adxExcelTaskPanesManager.Items.Add(adxEntireRowTaskPaneItem);
            AddinInitialize += AddinModule_AddinInitialize;
        }

        public AppOptions Options { get; } = new AppOptions();

        private void AddinModule_AddinInitialize(object sender, EventArgs e) {
            // Must run before any pane refresh, since the panes read Excel through this shared
            // instance.
            adxExcelUtils.Application = new adxExcelApplication((Application)HostApplication);
            // Only the major version counts: "15.0" and "16.0" get the skin, "14.0" does not.
            if ((int)adxExcelUtils.Application.appVersion >= 15)
                UserLookAndFeel.Default.SetSkinStyle("Ixnenex_MetroXL");
            adxExcelUtils.Application.excelApp.SheetSelectionChange += ExcelApp_SheetSelectionChange;
        }

        private void ExcelApp_SheetSelectionChange(object sheet, Range target) {
            // Every open pane refreshes on each selection change in any sheet. A pane's own Select
            // calls are skipped inside RefreshTableContent.
            foreach (EntireRowTaskPane taskPane in adxEntireRowTaskPaneItem.TaskPaneInstances)
                taskPane.RefreshTableContent();
        }
    }
}
