/*
 * Shows every cell of the selected worksheet row as a list of header and text pairs in an Excel
 * task pane. In the list you can edit values, follow or insert hyperlinks, and move the selection
 * one row up or down. RefreshTableContent reads the single selected cell and finds its table or
 * current region. It then intersects that region with the selection's row. If the row changed it
 * rebuilds the list from CellInfo wrappers; otherwise it only re-reads their text. Each node
 * carries its CellInfo in Tag, and focusing a node selects that cell in Excel under the
 * IsSelectionChangingInRow guard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using AddinExpress.AddIns.XLShowEntireRow.Common;
using AddinExpress.XL;
using Microsoft.Office.Interop.Excel;
using AddinExpress.MSO;
using AddinExpress.AddIns.Common;
using AddinExpress.AddIns.Common.Windows;
using AddinExpress.AddIns.Common.XL;
using AddinExpress.AddIns.XLShowEntireRow.Properties;
using DevExpress.Skins;
using DevExpress.UserSkins;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.LookAndFeel;
using Timer = System.Timers.Timer;
using Font = System.Drawing.Font;
using Rectangle = System.Drawing.Rectangle;


namespace AddinExpress.AddIns.XLShowEntireRow.Forms {
    public partial class EntireRowTaskPane : ADXExcelTaskPane {
        #region CellInfo

        /// <summary>
        /// Wraps one worksheet cell of the shown row together with the header text displayed beside
        /// it. It owns the COM Range reference it is given, releasing it only through
        /// Dispose(true).
        /// </summary>
        private class CellInfo : IDisposable {
            /// <summary>
            /// The hyperlink flag is read at once, so a new wrapper can be styled immediately by
            /// the tree list's style and editor events.
            /// </summary>
            public CellInfo(Range cellRange, string columnHeaderText) {
                CellRange = cellRange;
                ColumnHeaderText = columnHeaderText;
                UpdateProperties();
            }
            /// <summary>
            /// The finalizer passes false, so the COM Range is released only by an explicit Dispose
            /// and never from the finalizer thread.
            /// </summary>
            ~CellInfo() {
                Dispose(false);
            }

            #region IDisposable methods

            /// <summary>
            /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
            /// </summary>
            public void Dispose() {
                // Call the protected implementation in both Dispose() and the finalizer.
                Dispose(true);
                // Suppress the finalizer.
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Makes repeated Dispose calls no-ops after the first.
            /// </summary>
            private bool disposed = false;
            // Protected implementation of Dispose pattern.
            protected virtual void Dispose(bool disposing) {
                // Check whether it is already disposed.
                if (disposed) {
                    return;
                }

                // Only the managed path touches CellRange; after the release the property is null,
                // and any later member call on this wrapper would fail.
                if (disposing) {
                    // Free any other managed objects here.
                    if (CellRange != null) {
                        Marshal.ReleaseComObject(CellRange);
                        CellRange = null;
                    }
                }

                disposed = true;
            }
            #endregion

            public void UpdateProperties() {
                // Counts the cell's hyperlinks and caches the answer in HasHyperlink. The
                // Hyperlinks collection is released straight away rather than kept.
                Hyperlinks hyperlinks = CellRange.Hyperlinks;
                HasHyperlink = hyperlinks.Count > 0;
                adxUtils.ReleaseComObject(hyperlinks);
            }

            /// <summary>
            /// Follows only the first hyperlink of the cell and does nothing when there is none.
            /// </summary>
            public void OpenHyperlink() {
                Hyperlinks hyperlinks = CellRange.Hyperlinks;
                if (hyperlinks.Count > 0) {
                    // Excel COM collections are 1-based, so index 1 is the first hyperlink.
                    Hyperlink hyperlink = (Hyperlink)hyperlinks[1];
                    adxExcelUtils.InvokeMethod(hyperlink, "Follow");
                    adxUtils.ReleaseComObject(hyperlink);
                }
                adxUtils.ReleaseComObject(hyperlinks);
            }

            /// <summary>
            /// Returns the cell's displayed text, collapsing leading padding for non-string values.
            /// For example, a number shown as "   42" becomes " 42", while a string value keeps its
            /// own leading spaces.
            /// </summary>
            public string Text {
                get {
                    string res = (string)adxRangeUtils.GetProperty(CellRange, "Text");
                    // Strings of length 0 or 1 are returned as they are, so an empty cell yields
                    // its empty text.
                    if (res.Length > 1) {
                        if (Char.IsWhiteSpace(res, 0) && !(GetValue() is string))
                            res = " " + res.Trim();
                    }
                    return res;
                }
            }

            /// <summary>
            /// Text shown in the name column for this cell, taken from GetColumnHeaders.
            /// </summary>
            public string ColumnHeaderText { get; set;}
            public Range CellRange { get; set; }
            public bool HasHyperlink { get; set; }

            private object GetValue() {
                return adxRangeUtils.GetProperty(CellRange, "Value");
            }

            private void SetValue(object value) {
                adxRangeUtils.SetProperty(CellRange, "Value", value);
            }

            /// <summary>
            /// Reads or writes the localized formula in whichever reference style Excel currently
            /// uses. This keeps the editor showing and accepting formulas the way the user types
            /// them in the formula bar.
            /// </summary>
            private string FormulaLocal {
                get {
                    string FlProp = adxExcelUtils.Application.ReferenceStyle == XlReferenceStyle.xlA1 ? "FormulaLocal" : "FormulaR1C1Local";
                    return (string)adxRangeUtils.GetProperty(CellRange, FlProp);
                }
                set {
                    string FlProp = adxExcelUtils.Application.ReferenceStyle == XlReferenceStyle.xlA1 ? "FormulaLocal" : "FormulaR1C1Local";
                    adxRangeUtils.SetProperty(CellRange, FlProp, value);
                }
            }

            /// <summary>
            /// Builds the text placed in the editor when the value cell is opened. Formulas come
            /// back as local formulas, and values are converted per type using the user's locale
            /// (UICulture) rather than the cell's display format.
            /// </summary>
            public string GetEditingValue() {
                if ((bool)adxRangeUtils.GetProperty(CellRange, "HasFormula"))
                    return FormulaLocal;
                string strValue = string.Empty;
                object value = GetValue();
                string cellFormat = (string)adxRangeUtils.GetProperty(CellRange, "NumberFormat");
                if (value == null) {
                    strValue = string.Empty;
                } else if (CellValue.IsError(value)) {
                    strValue = (string)adxRangeUtils.GetProperty(CellRange, "Text");
                } else if (value is string) {
                    strValue = (string)value ?? string.Empty;
                } else if (value is double || value is decimal) {
                    double dbl = Convert.ToDouble(value);
                    // Fractional day values with a time-like format are shown as a localized time.
                    // For example, 0.5 formatted "hh:mm" is passed through Excel's TEXT function
                    // as "12:00:00", parsed, and printed with the "T" pattern.
                    if (IsTime(CellRange)) {
                        DateTime time = DateTime.ParseExact((string)adxExcelUtils.InvokeMethod(adxExcelUtils.Application.WorksheetFunction, "Text", dbl, "hh:mm:ss"), "HH:mm:ss", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.NoCurrentDateDefault);
                        strValue = time.ToString("T", UICulture.DateTimeFormat);
                    } else {
                        // Percent formats keep the percent form with up to 14 decimals. For
                        // example, 0.125 in a "0%" cell becomes "12.5%", using the user's decimal
                        // separator.
                        string format = cellFormat.Contains("%") ? "0.##############%" : "G";
                        strValue = dbl.ToString(format, UICulture.NumberFormat);
                    }
                } else if (value is DateTime) {
                    DateTime dtValue = (DateTime) value;
                    string format = "G";
                    // Midnight values show only the date ("d"), values on day zero show only the
                    // time ("T"), and everything else shows both ("G").
                    if (dtValue.TimeOfDay.Ticks == 0) {
                        format = "d";
                    } else if (dtValue.Date.Ticks == 0) {
                        format = "T";
                    }
                    strValue = dtValue.ToString(format, UICulture.DateTimeFormat);
                } else if (value is bool) {
                    // Booleans use Excel's own displayed word, trimmed, so the editor shows what
                    // the sheet shows.
                    strValue = ((string)adxRangeUtils.GetProperty(CellRange, "Text")).Trim();
                } else {
                    strValue = value.ToString();
                }
                return strValue;
            }

            /// <summary>
            /// An empty or null edit clears the cell. Any other text is written as a local formula,
            /// so "=A1+1" becomes a formula and plain text or numbers are parsed by Excel as if
            /// typed.
            /// </summary>
            public void SetEditingValue(string newValue) {
                if (String.IsNullOrEmpty(newValue)) {
                    SetValue(null);
                    return;
                }
                FormulaLocal = newValue;
            }

            /// <summary>
            /// Treats a cell as a time only when its value is a double in [0, 1) and its number
            /// format contains s, h or m in any case. For example, 0.75 with "h:mm" is a time, but
            /// 1.75 is not.
            /// </summary>
            private static bool IsTime(Range cellRange) {
                object value = adxRangeUtils.GetProperty(cellRange, "Value");
                if (!(value is double))
                    return false;
                var dblValue = (double) value;
                var numberFormat = (string) adxRangeUtils.GetProperty(cellRange, "NumberFormat");
                bool hasTime = numberFormat.IndexOf("s", StringComparison.OrdinalIgnoreCase) >= 0 ||
                               numberFormat.IndexOf("h", StringComparison.OrdinalIgnoreCase) >= 0 ||
                               numberFormat.IndexOf("m", StringComparison.OrdinalIgnoreCase) >= 0;
                return dblValue >= 0.0 && dblValue < 1.0 && hasTime;
            }

            /// <summary>
            /// Selecting the cell changes Excel's selection, so callers wrap this in the pane's
            /// SelectCell to set the re-entry guard.
            /// </summary>
            internal void SelectCell()
            {
                adxRangeUtils.InvokeMethod(CellRange, "Select");
            }
        }
        #endregion

        #region Variables

        /// <summary>
        /// Designer-created components, disposed with the pane.
        /// </summary>
        private IContainer components;
        private Templates.TaskPaneTemplate taskPaneTemplate1;
        private PanelControl pnlTop;
        private SimpleButton btnMovePrev;
        private SimpleButton btnMoveNext;
        /// <summary>
        /// Tree list used as a flat two-column grid: one node per cell of the row, with the
        /// CellInfo in each node's Tag.
        /// </summary>
        private TreeList trRowData;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colNameColumn;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colValueColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemCellDateEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemHyperlinkButtonEdit;
        private PanelControl pnlWarning;
        private CheckEdit cbHideWarningNextTime;
        private LabelControl lblWarningUndoNotPossible;
        private DevExpress.Utils.ImageCollection navButtonsImageCollection;

        /// <summary>
        /// Add-in options loaded in the Load handler; null until the pane has loaded.
        /// </summary>
        internal AppOptions options { get; private set; }
        
        /// <summary>
        /// Text colour for hyperlink cells that are not focused.
        /// </summary>
        private Color hyperLinkFontColor = Color.Blue;

        /// <summary>
        /// Intersection of the current table region with the selected row. The field owns this COM
        /// reference, which is released when the row changes or the table is disabled.
        /// </summary>
        private Range dataRow;

        /// <summary>
        /// Cleared by a left mouse-down on a hyperlink value. The next ShowingEditor then cancels a
        /// single editor opening, so the click can follow the link instead of starting an edit.
        /// </summary>
        private bool showHyperlinkEditor = true;
        /// <summary>
        /// Cleared by a double-click so the pending single-click timer does not follow the link.
        /// </summary>
        private bool canOpenHyperlink = true;

        /// <summary>
        /// Kept as one delegate instance so the same handler can be detached and reattached around
        /// node reloads.
        /// </summary>
        private FocusedNodeChangedEventHandler trRowData_FocusedNodeChangedHandler;
        #endregion

        #region Constructor
        /// <summary>
        /// The skin assembly is registered before InitializeComponent so the designer-set look and
        /// feel can find its skins.
        /// </summary>
        public EntireRowTaskPane() {
            //Init Skin
            DevExpress.Skins.SkinManager.Default.RegisterAssembly(typeof(DevExpress.UserSkins.TalvaTra).Assembly);

            InitializeComponent();

            // The help button is shown only when the help file is present on disk.
            taskPaneTemplate1.ShowHelpButton = this.isHelpFileExists() ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;

            ApplyDefaultSkinStyle();

            DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged += DefaultLookAndFeel_StyleChanged;

            // Focus changes in the list are mirrored into Excel by selecting the matching cell.
            trRowData_FocusedNodeChangedHandler = new FocusedNodeChangedEventHandler(trRowData_FocusedNodeChanged);
            trRowData.FocusedNodeChanged += trRowData_FocusedNodeChangedHandler;
        }
        #endregion
        /// <summary>
        /// Removes the undo warning panel from this pane's layout only.
        /// </summary>
        private void HideWarningPanel() {
            taskPaneTemplate1.InnerPanel.Controls.Remove(pnlWarning);
        }
        /// <summary>
        /// Hides the warning in every instance of this pane, one per Excel window, once the user
        /// opts out from any of them.
        /// </summary>
        private void HideAllWarningPanels() {            
            foreach(object taskPaneInstance in Item.TaskPaneInstances) {
                EntireRowTaskPane tp = taskPaneInstance as EntireRowTaskPane;
                tp.HideWarningPanel();
            }
        }
        /// <summary>
        /// Splits the top bar between the two buttons, giving any odd pixel to Next. For example, a
        /// width of 201 gives Prev 100 and Next 101.
        /// </summary>
        private void ResizeNavButtons() {
            btnMovePrev.Width = pnlTop.Width / 2;
            btnMoveNext.Width = pnlTop.Width - btnMovePrev.Width;
        }
        /// <summary>
        /// Clears the list and the stored row, and disables navigation. It is used whenever the
        /// selection cannot be shown as a single table row.
        /// </summary>
        private void DisableButtonsAndTable() {
            adxUtils.ReleaseComObject(dataRow);
            dataRow = null;
            trRowData.Nodes.Clear();
            btnMoveNext.Enabled = false;
            btnMovePrev.Enabled = false;
            trRowData.Enabled = false;
        }
        /// <summary>
        /// True only while the pane itself is selecting a cell, so the refresh triggered by that
        /// selection change can be skipped.
        /// </summary>
        public bool IsSelectionChangingInRow { get; private set; }
        private void SelectCell(CellInfo cellInfo)
        {
            IsSelectionChangingInRow = true;
            cellInfo.SelectCell();
            IsSelectionChangingInRow = false;
        }
        /// <summary>
        /// Re-reads the Excel selection and updates the list. It returns early during the pane's
        /// own cell selection.
        /// </summary>
        public void RefreshTableContent() {
            if (IsSelectionChangingInRow)
                return;
            object selection = null;
            Range range = null;
            try {
                selection = adxExcelUtils.Application.Selection;

                Window window = null;
                Sheets sheets = null;
                try {
                    window = adxExcelUtils.Application.ActiveWindow;
                    if (window != null) {
                        sheets = window.SelectedSheets;
                        // With several sheets grouped, no single row can be shown, so the pane is
                        // disabled.
                        if (sheets.Count > 1) {
                            DisableButtonsAndTable();
                            return;
                        }
                    }
                } finally {
                    adxUtils.ReleaseComObject(sheets);
                    adxUtils.ReleaseComObject(window);
                }
                // Selections that are not a Range disable the pane.
                Range sel =  selection as Range;
                if (sel == null) {
                    DisableButtonsAndTable();
                    return;
                }
               
                if (!adxRangeUtils.IsSingleCellRange(sel)) {
                    DisableButtonsAndTable();
                    return; 
                }

                // Resolves the table or current region around the cell; a null result means there
                // is no multi-cell block to show.
                range = GetTableRegion(sel);

                if (range == null) {
                    DisableButtonsAndTable();
                    return;
                }
                // Next is enabled unless the selection is on the sheet's last row, and Prev unless
                // it is on row 1.
                btnMoveNext.Enabled = sel.Row < adxWorksheetUtils.RowsCount(sel.Worksheet);
                btnMovePrev.Enabled = sel.Row > 1;
                trRowData.Enabled = true;

                Range selectionRow = (sel.Cells[1, 1] as Range).EntireRow;
                // The shown row is limited to the region's columns. For example, a selected cell
                // in row 5 of region B2:E10 gives B5:E5.
                Range dataRow_sel = adxExcelUtils.Application.Intersect(range, selectionRow);
                adxUtils.ReleaseComObject(selectionRow);

                bool dataRowChanged = true;
                try {
                    // A failure while comparing, for example with a stale COM reference to the
                    // previous row, is treated as a changed row so the list is rebuilt.
                    dataRowChanged = dataRow == null || !adxRangeUtils.SameRange(this.dataRow, dataRow_sel);
                }catch (Exception ) {
                    dataRow = null;
                    dataRowChanged = true;
                }
                // Keeps exactly one live reference: the old row is released when replaced, or the
                // new duplicate is released when the row is the same.
                if (dataRowChanged) {
                    adxUtils.ReleaseComObject(dataRow);
                    this.dataRow = dataRow_sel;
                } else {
                    adxUtils.ReleaseComObject(dataRow_sel);
                    dataRow_sel = null;
                }
                    
                if (dataRowChanged) {
                    List<string> columnHeaders = GetColumnHeaders(range);
                    List<CellInfo> rowData = FillRowDataList(dataRow, columnHeaders);
                    // Remembers the selected node's Id so the same position can be reselected
                    // after the rebuild.
                    int selectedId = trRowData.Selection.Count > 0? trRowData.Selection[0].Id : -1;
                    // The focus handler is detached during the reload so rebuilding nodes does not
                    // select cells in Excel.
                    trRowData.FocusedNodeChanged -= trRowData_FocusedNodeChangedHandler;
                    trRowData.BeginUnboundLoad();
                    TreeListNodes nodes;
                    TreeListNode focusedNode;
                    try {
                        nodes = trRowData.Nodes;
                        nodes.Clear();
                        foreach(CellInfo cellInfo in rowData) {
                            // Each node gets the header and displayed text, with the CellInfo
                            // stored as its Tag for later editing and styling.
                            trRowData.AppendNode(new [] {cellInfo.ColumnHeaderText, cellInfo.Text}, parentNode: null, tag: cellInfo);
                        }
                        if (selectedId >= 0) {
                            focusedNode = trRowData.FindNodeByID(selectedId);
                            if (focusedNode != null) {
                                focusedNode.Selected = true;
                            }
                        }
                    } finally {
                        trRowData.EndUnboundLoad();
                        trRowData.FocusedNodeChanged += trRowData_FocusedNodeChangedHandler;
                    }
                }
                else {
                    // Same row as before: the existing wrappers are reused and only their
                    // hyperlink flag, header and text are refreshed.
                    trRowData.FocusedNodeChanged -= trRowData_FocusedNodeChangedHandler;
                    trRowData.BeginUnboundLoad();
                    try {
                        foreach (TreeListNode row in trRowData.Nodes) {
                            var cellInfo = GetNodeCellInfo(row);
                            cellInfo.UpdateProperties();
                            row.SetValue(colNameColumn, cellInfo.ColumnHeaderText);
                            row.SetValue(colValueColumn, cellInfo.Text);
                        }
                    } finally {
                        trRowData.EndUnboundLoad();
                        trRowData.FocusedNodeChanged += trRowData_FocusedNodeChangedHandler;
                    }
                }

            } finally {
                // Releases the region and the selection obtained in this call; dataRow is kept
                // because the field owns it.
                adxUtils.ReleaseComObject(range);
                adxUtils.ReleaseComObject(selection);
            }
        }

        /// <summary>
        /// Prefers the range of the table (ListObject) containing the cell. Otherwise it falls back
        /// to the cell's current region, rejecting a region that contains a table or is a single
        /// cell.
        /// </summary>
        private Range GetTableRegion(Range range) {            
            Range result = null;
            object listObject = adxRangeUtils.GetListObject(range);
            if (listObject != null) {
                result = adxListObjectUtils.Get_Range(listObject);
            }
            adxUtils.ReleaseComObject(listObject);
            if (result == null) {
                try {
                    result = (Range)adxRangeUtils.GetProperty(range, "CurrentRegion");
                }catch{
                    return null;
                }
                if(adxRangeUtils.HasListObject(result))
                    return null;
            }
            if (adxRangeUtils.IsSingleCellRange(result))
                return null;

            return result;
        }

        /// <summary>
        /// Used for blank header cells, so the parentheses mark a generated name.
        /// </summary>
        private const string COLUMN_NAME_FORMAT_IF_HAS_HEADER = "(Column {0})";
        /// <summary>
        /// Used when the region has no header row at all.
        /// </summary>
        private const string COLUMN_NAME_FORMAT_IF_NO_HEADER = "Column {0}";

        /// <summary>
        /// Returns one display name per column of the region, in column order. Names come from the
        /// table's header row, from the header row Excel detects for a plain region, or are
        /// generated from column positions.
        /// </summary>
        private List<string> GetColumnHeaders(Range range) {
            List<string> columnHeaders = new List<string>();
            object listObject = null;
            Range headerRowRange = null;
            try {
                listObject = adxRangeUtils.GetListObject(range);
                if (listObject != null) {
                    headerRowRange = adxListObjectUtils.Get_HeaderRowRange(listObject);
                }else if ((int)adxRangeUtils.GetProperty(range, "ListHeaderRows") > 0) {
                    // Takes the row at index ListHeaderRows within the region as the header row.
                    headerRowRange = (Range)range.Rows[(int)adxRangeUtils.GetProperty(range, "ListHeaderRows"), Missing.Value];
                }
                if (headerRowRange != null) {
                    bool isA1Style = adxExcelUtils.Application.ReferenceStyle == XlReferenceStyle.xlA1;
                    int col = headerRowRange.Column;
                    int columnsCount = adxRangeUtils.ColumnsCount(headerRowRange);
                    columnHeaders.Clear();
                    // i walks the header cells from 1, while j tracks the absolute sheet column
                    // used for generated names.
                    for (int i = 1, j = col; i <= columnsCount; i++, j++) {
                        Range range1 = (Range)headerRowRange.Cells[1, i];
                        string header = (string) adxRangeUtils.GetProperty(range1, "Text");
                        string headerTrimmed = header.Trim();
                        if (String.IsNullOrEmpty(headerTrimmed)) {
                            // A blank header gets a generated name. In R1C1 style, a blank header
                            // in sheet column 3 becomes "(Column 3)".
                            headerTrimmed = string.Format(EntireRowTaskPane.COLUMN_NAME_FORMAT_IF_HAS_HEADER, isA1Style ? adxRangeUtils.ColumnNumberToName(j) : j.ToString());
                        }
                        columnHeaders.Add(headerTrimmed);
                        adxUtils.ReleaseComObject(range1);
                    }
                }else {
                    bool isA1Style = adxExcelUtils.Application.ReferenceStyle == XlReferenceStyle.xlA1;
                    int col = range.Column;
                    int columnsCount = adxRangeUtils.ColumnsCount(range);
                    columnHeaders.Clear();
                    for (int i = 1, j = col; i <= columnsCount; i++, j++) {
                        // In R1C1 style, a region starting at column 2 yields "Column 2", "Column
                        // 3", and so on; in A1 style, the column letters are used instead.
                        string columnName = string.Format(EntireRowTaskPane.COLUMN_NAME_FORMAT_IF_NO_HEADER, isA1Style ? adxRangeUtils.ColumnNumberToName(j) : j.ToString());
                        columnHeaders.Add(columnName);
                    }
                }
                return columnHeaders;
            }finally {
                adxUtils.ReleaseComObject(listObject);
            }
        }
        /// <summary>
        /// Creates one CellInfo per column of the first row of range, pairing each cell with the
        /// header at the same index. The header list must have at least as many entries as the row
        /// has columns.
        /// </summary>
        private List<CellInfo> FillRowDataList(Range range, List<string> columnHeaders) {
            Range rowsRange = range.Rows;
            // Only the first row is used; for a one-row range such as dataRow, this is the whole
            // range.
            Range dataRow = rowsRange[1] as Range;
            var rowData = new List<CellInfo>();
            int headerIdx = 0;
            for (int i = 1; i <= adxRangeUtils.ColumnsCount(dataRow); i++) {
                Range cellRange = (Range)dataRow.Cells[1, i];
                CellInfo cellInfo = new CellInfo(cellRange, columnHeaders[headerIdx]);
                rowData.Add(cellInfo);
                headerIdx++;
            }                    
            adxUtils.ReleaseComObject(dataRow);
            adxUtils.ReleaseComObject(rowsRange);
            return rowData;
        }
        
        #region EntireRow events
        /// <summary>
        /// Loads options from the add-in module and removes the undo warning if the user has
        /// already turned it off.
        /// </summary>
        private void EntireRowTaskPane_Load(object sender, EventArgs e) {
            options = (base.AddinModule as AddinModule).Options;
            if (!options.IsUndoWarningVisible)
                HideWarningPanel();
         }

        /// <summary>
        /// Posts a message with wParam 1 so OnPostMessageReceived runs after activation completes,
        /// then shows the current selection.
        /// </summary>
        private void EntireRowTaskPane_Activated(object sender, EventArgs e) {            
            ADXPostMessageReceived += OnPostMessageReceived;
            ADXPostMessage(new IntPtr(1), IntPtr.Zero);
            RefreshTableContent();
        }

        private void EntireRowTaskPane_Deactivate(object sender, EventArgs e) {
        }

        /// <summary>
        /// Only checking the box acts: the setting is saved and the warning is removed from all
        /// panes. Unchecking does nothing.
        /// </summary>
        private void cbHideWarningNextTime_CheckedChanged(object sender, EventArgs e) {
            CheckEdit cBox = (CheckEdit)sender;
            if (cBox.Checked) {
                options.IsUndoWarningVisible = false;
                options.Save();
                HideAllWarningPanels();
            }
        }

        private void pnlTop_Resize(object sender, EventArgs e) {
            ResizeNavButtons();
        }

        private void trRowData_GetNodeDisplayValue(object sender, GetNodeDisplayValueEventArgs e) { 
            
        }

        /// <summary>
        /// Returns the wrapper stored in the node's Tag, or null for a node without one.
        /// </summary>
        private static CellInfo GetNodeCellInfo(TreeListNode node) {
            return node.Tag as CellInfo;
        }

        /// <summary>
        /// Value cells that hold a hyperlink get the button editor used to open the Insert
        /// Hyperlink dialog.
        /// </summary>
        private void trRowData_CustomNodeCellEdit(object sender, GetCustomNodeCellEditEventArgs e) {
            if(e.Column == colValueColumn && GetNodeCellInfo(e.Node).HasHyperlink) 
                e.RepositoryItem = repositoryItemHyperlinkButtonEdit;
        }

        /// <summary>
        /// Cancels one editor opening after a mouse-down on a hyperlink value and re-arms the flag,
        /// so a single click does not enter edit mode.
        /// </summary>
        private void trRowData_ShowingEditor(object sender, CancelEventArgs e) {
            TreeList tl = (sender as TreeList);
            if (tl.FocusedColumn == colValueColumn && !showHyperlinkEditor) {
                e.Cancel = true;
                showHyperlinkEditor = true;
            }
        }
        /// <summary>
        /// Replaces the displayed text with the editable form from GetEditingValue, for example a
        /// formula instead of its result.
        /// </summary>
        private void trRowData_ShownEditor(object sender, EventArgs e) {
            TreeList tl = (sender as TreeList);
            if (tl.FocusedColumn == colValueColumn) {
                tl.EditingValue = GetNodeCellInfo(tl.FocusedNode).GetEditingValue();
            }
        }
        private void trRowData_CellValueChanging(object sender, CellValueChangedEventArgs e) {

        }

        /// <summary>
        /// A null edit value is passed as empty text, which clears the cell. The node's text is
        /// then re-read from Excel.
        /// </summary>
        private void trRowData_CellValueChanged(object sender, CellValueChangedEventArgs e) {           
            if(e.Column == colValueColumn) {
                CellInfo cellInfo = GetNodeCellInfo(e.Node);
                cellInfo.SetEditingValue(e.Value == null ? string.Empty : (string)e.Value);
                UpdateNodeData(e.Node);
            }
        }
        /// <summary>
        /// Refreshes the hyperlink flag and the displayed text of one node after its cell was
        /// changed from the pane.
        /// </summary>
        private void UpdateNodeData(TreeListNode node) {
            CellInfo cellInfo = GetNodeCellInfo(node);
            cellInfo.UpdateProperties();
            node.SetValue(colValueColumn, cellInfo.Text);
        }

        #endregion

        #region EntireRow buttons
        private void btnMoveNext_Click(object sender, EventArgs e) {
            MoveToRow(true);
        }

        private void btnMovePrev_Click(object sender, EventArgs e) {
            MoveToRow(false);
        }
        /// <summary>
        /// Moves Excel's selection one row down or up from a single selected cell. The pane then
        /// refreshes through the selection change; multi-cell selections are ignored.
        /// </summary>
        private void MoveToRow(bool moveToNext) {
            object selection = adxExcelUtils.Application.Selection;
            try {
                Range sel = selection as Range;
                if (sel == null)
                    return;
                if (adxRangeUtils.IsSingleCellRange(sel)) {
                    Range tl = sel.Cells[1, 1] as Range;
                    Range newCell = adxRangeUtils.RangeOffset(tl, moveToNext ? 1 : -1, 0);
                    adxRangeUtils.InvokeMethod(newCell, "Select");
                    adxUtils.ReleaseComObject(newCell);
                    adxUtils.ReleaseComObject(tl);
                }
            } finally {
                adxUtils.ReleaseComObject(selection);
            }
        }

        #endregion

        #region Repository Item events
        /// <summary>
        /// Hyperlink values are underlined, and drawn in the link colour only when the node is not
        /// focused, so the focus colours stay readable.
        /// </summary>
        private void trRowData_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e) {
            if(e.Column == colValueColumn) {
                CellInfo cellInfo = GetNodeCellInfo(e.Node);
                if (cellInfo.HasHyperlink) {
                    e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Underline);
                    if (!e.Node.Focused)
                        e.Appearance.ForeColor = hyperLinkFontColor;
                }
            }
        }

        /// <summary>
        /// Shows the hand cursor over hyperlink values and the default cursor everywhere else.
        /// </summary>
        private void trRowData_MouseMove(object sender, MouseEventArgs e) {
            TreeList tr = sender as TreeList;
            TreeListHitInfo hitInfo = tr.CalcHitInfo(e.Location);
            if (hitInfo.HitInfoType == HitInfoType.Cell) {
                if (hitInfo.Column == colValueColumn && GetNodeCellInfo(hitInfo.Node).HasHyperlink) {
                    tr.Cursor = Cursors.Hand;
                    return;
                }
            }
            tr.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Selects the cell in Excel under the re-entry guard and opens Excel's Insert Hyperlink
        /// dialog for it. The node is refreshed only when the dialog reports success.
        /// </summary>
        private void repositoryItemHyperlinkButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e) {
            CellInfo cellInfo = GetNodeCellInfo(trRowData.FocusedNode);
            SelectCell(cellInfo);
            Dialogs dials = adxExcelUtils.Application.excelApp.Dialogs;
            Dialog diaInsertHyperlink = dials[XlBuiltInDialog.xlDialogInsertHyperlink];
            
            if ((bool)adxExcelUtils.InvokeMethod(diaInsertHyperlink, "Show")) {
                UpdateNodeData(trRowData.FocusedNode);
            }
            adxUtils.ReleaseComObject(diaInsertHyperlink);
            adxUtils.ReleaseComObject(dials);
            // keep focus
            this.ActiveControl = trRowData;
        }

        /// <summary>
        /// A left mouse-down on a hyperlink value marks the next editor opening for cancellation
        /// (see trRowData_ShowingEditor).
        /// </summary>
        private void trRowData_MouseDown(object sender, MouseEventArgs e) {
            TreeList tr = sender as TreeList;
            TreeListHitInfo hitInfo = tr.CalcHitInfo(e.Location);
            if (e.Button == MouseButtons.Left ) {
                if (hitInfo.HitInfoType == HitInfoType.Cell) {
                    if (hitInfo.Column == colValueColumn && GetNodeCellInfo(hitInfo.Node).HasHyperlink) {
                        showHyperlinkEditor = false;
                    }
                }
            }
        }

        /// <summary>
        /// A left click on a hyperlink value defers following the link by 300 ms so a double-click
        /// can cancel it. A click in the name column moves focus to the value column.
        /// </summary>
        private void trRowData_MouseClick(object sender, MouseEventArgs e) {
            TreeList tr = sender as TreeList;
            TreeListHitInfo hitInfo = tr.CalcHitInfo(e.Location);
            if (e.Button == MouseButtons.Left ) {
                if (hitInfo.HitInfoType == HitInfoType.Cell) {
                    if (hitInfo.Column == colValueColumn && GetNodeCellInfo(hitInfo.Node).HasHyperlink) {
                        Timer timer = new Timer(300);
                        // Marshals Elapsed onto the pane's UI thread, where the tree list and
                        // Excel calls are made.
                        timer.SynchronizingObject = this;
                        timer.Elapsed += HyperLinkClick_TimerElapsed;
                        timer.Start();
                        return;
                    } 
                }
            }
            if (hitInfo.HitInfoType == HitInfoType.Cell && hitInfo.Column == colNameColumn)
                tr.FocusedColumn = colValueColumn;
        }

        /// <summary>
        /// A double-click means edit: it blocks the pending link follow and forces the editor open.
        /// </summary>
        private void trRowData_MouseDoubleClick(object sender, MouseEventArgs e) {
            canOpenHyperlink = false;
            showHyperlinkEditor = true;
            trRowData.ShowEditor();
        }

        /// <summary>
        /// Runs once per single click on a link. It follows the link unless a double-click
        /// intervened, and always re-arms canOpenHyperlink for the next click.
        /// </summary>
        private void HyperLinkClick_TimerElapsed(object sender, ElapsedEventArgs e) {
            (sender as Timer).Stop();
            if (canOpenHyperlink) {
                CellInfo cellInfo = GetNodeCellInfo(trRowData.FocusedNode);
                cellInfo.OpenHyperlink();
            }else {
                showHyperlinkEditor = true;
            }
            canOpenHyperlink = true;
        }

        /// <summary>
        /// Mirrors list focus into Excel by selecting the focused node's cell. A null node, as when
        /// the list is cleared, is ignored.
        /// </summary>
        private void trRowData_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
            if (e.Node == null) {
                return;
            }
            CellInfo cellInfo = GetNodeCellInfo(e.Node);
            SelectCell(cellInfo);
        }

        /// <summary>
        /// Entering the list always lands on the value column, which is the editable one.
        /// </summary>
        private void trRowData_Enter(object sender, EventArgs e) {
            trRowData.FocusedColumn = colValueColumn;
        }

        #endregion

        #region RowFocus custom paint
        /// <summary>
        /// Paints the cell normally, then overlays 1-pixel borders with a 50% hatch of the back and
        /// fore colours. Top and bottom edges go on every cell, the left edge on the first visible
        /// column (unless check boxes are shown) and the right edge on the last, so the cells
        /// together outline the focused row.
        /// </summary>
        private static void DrawRowFocusRectangle(TreeList treeList, CustomDrawNodeCellEventArgs e) {
            Graphics g =  e.Graphics;
            Rectangle bounds = e.Bounds;
            treeList.Painter.DefaultPaintHelper.DrawNodeCell(e);
            Brush b = new HatchBrush(HatchStyle.Percent50, e.Appearance.BackColor, e.Appearance.ForeColor);
            if (e.Column.VisibleIndex == 0 && !treeList.OptionsView.ShowCheckBoxes)
                g.FillRectangle(b, new Rectangle(bounds.X, bounds.Y, 1, bounds.Height));
            if (e.Column.VisibleIndex == treeList.Columns.Count - 1)
                g.FillRectangle(b, new Rectangle(bounds.Right - 1, bounds.Y, 1, bounds.Height));
            g.FillRectangle(b, new Rectangle(bounds.X, bounds.Y, bounds.Width + 1, 1));
            g.FillRectangle(b, new Rectangle(bounds.X, bounds.Bottom - 1, bounds.Width + 1, 1));
        }
        /// <summary>
        /// The dotted row outline is drawn only while the list itself has focus; otherwise default
        /// drawing is used.
        /// </summary>
        private void trRowData_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e) {
            TreeList tr =  (sender as TreeList);
            if (e.Node.Focused && tr.Focused) {
                DrawRowFocusRectangle(tr, e);
                e.Handled = true;
            }
        }
        #endregion
        #region Skins

        /// <summary>
        /// Re-applied whenever the global look and feel changes. The Metro-specific styling is used
        /// only for that one named skin, after which the warning panel colour is set.
        /// </summary>
        private void ApplyDefaultSkinStyle() {
            if(DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName == "Ixnenex_MetroXL") {
                ApplyMetroSkinStyle();
            }
            pnlWarning.BackColor = Color.FromArgb(247, 234, 162);
        }
        /// <summary>
        /// Applies the Metro panel colour and tree list appearance. The focused cell's back colour
        /// is cleared so the row focus painting shows.
        /// </summary>
        private void ApplyMetroSkinStyle() {
            pnlWarning.BackColor = adxSkinXL.MetroSkin.PanelBackColor;
            adxSkinXL.MetroSkin.ApplyTreelistAppearance(trRowData);
            trRowData.Appearance.FocusedCell.BackColor = Color.Empty;
        }
        private void DefaultLookAndFeel_StyleChanged(object sender, EventArgs e) {
            ApplyDefaultSkinStyle();
        }
        #endregion

        private void taskPaneTemplate1_AdxAboutClick(object sender, EventArgs e) {
            ShowAboutForm(false);
        }

        private void taskPaneTemplate1_AdxHelpClick(object sender, EventArgs e) {
            ShowHelp();
        }

        private void taskPaneTemplate1_AdxLogoClick(object sender, EventArgs e) {
            System.Diagnostics.Process.Start("http://www.vendor.example/excel-row/");
        }

        private void taskPaneTemplate1_AdxSupportClick(object sender, EventArgs e) {
            Process.Start(GenerateSupportMail());
        }

        private bool isHelpFileExists() {
            return File.Exists(Consts.ProductHelpFilePath);
        }

        private void ShowHelp() {
            if (File.Exists(Consts.ProductHelpFilePath))
                adxHtmlHelp.ShowHelp(Consts.ProductHelpFilePath);
        }

        private DialogResult ShowAboutForm(bool firstStartCollection, Control centerInControl = null) {
            Templates.RegistratorInfo info = new Templates.RegistratorInfo("Show Entire Row for Microsoft Excel", //product name
                                                                GenerateSupportMail(), //support email
                                                                "http://www.vendor.example/excel-row/", //UninstallFeedbackUrl
                                                                "http://www.vendor.example/excel-row/", //product website url
                                                                Consts.ProductVersion.ToString(), //product version
                                                                Consts.ProductHelpFilePath);

            Templates.aboutForm aboutBox;
            if(centerInControl != null) {
                aboutBox = new Templates.aboutForm(info, centerInControl);
            } else {
                aboutBox = new Templates.aboutForm(info);
            }
            aboutBox.TopMost = (int)adxExcelUtils.Application.appVersion >= 15; //Excel 2013 Bug - Top most false
            DialogResult dr = aboutBox.ShowDialog();
            if (aboutBox != null) { aboutBox.Dispose(); aboutBox = null; }
            return dr;
        }

        /// <summary>
        /// Builds a mailto URI whose escaped subject carries the product and Excel versions. The
        /// body adds bitness, service pack, an "MUI Pack" note when Excel's UI language differs
        /// from its install language, Excel's culture, the OS version and the user's locale.
        /// </summary>
        private string GenerateSupportMail() {
            string productName = "Show Entire Row for Microsoft Excel";
            string suiteName = adxUtils.SuiteName.Length > 0 ? String.Format("{0} ({1})", productName, adxUtils.SuiteName) : productName;
            string format = "mailto:{0}?subject={1}&body={2}";
            string receiver = "support@vendor.example";
            string subject = Uri.EscapeUriString(String.Format("{0} version {1}/{2}",
                suiteName,
                Consts.ProductVersion.ToString() ?? "",
                adxExcelUtils.Application.ProductVersion));
            string body = Uri.EscapeUriString(String.Format("{0} ({1})\n{2}{3} ({4}) {5}, {6}Locale - {7}\n{8}, User locale - {9}",
                suiteName,
                Consts.ProductVersion.ToString() ?? "",
                adxExcelUtils.Application.ProductName,
                adxExcelUtils.Application.Is64bit ? " 64-bit" : string.Empty,
                adxExcelUtils.Application.ProductVersion,
                adxExcelUtils.Application.ProductServicePack,
                adxExcelUtils.Application.excelApp
                    .LanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI) != adxExcelUtils.Application.excelApp
                                                                             .LanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDInstall)
                    ? "MUI Pack "
                    : string.Empty,
                adxExcelUtils.Application.excelCulture.EnglishName,
                Environment.OSVersion.VersionString,
                new CultureInfo(WinAPI.GetUserDefaultLCID()).EnglishName));

            return String.Format(format, receiver, subject, body);
        }

        /// <summary>
        /// Handles only the message with wParam 1 posted from the Activated handler, forcing
        /// activation through a non-public "Activate" member found by reflection. It unsubscribes
        /// after the first message it receives, so each activation posts and handles one message.
        /// </summary>
        private void OnPostMessageReceived(object sender, ADXPostMessageReceivedEventArgs e) {
            if (e.WParam == new IntPtr(1))
                /// Excel 2010: after activating an add-in from another add-in the task pane stays active and this method works OK:
                /// Excel 2013: the task pane is deactivated, this method doesn't work
                /// Now we call FORCE focus logic on task pane activation
                taskPaneTemplate1.addinBarManager.GetType().InvokeMember("Activate", BindingFlags.Static | BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance, null, taskPaneTemplate1.addinBarManager, null);
            ADXPostMessageReceived -= OnPostMessageReceived;
        }

        /// <summary>
        /// Blocks a splitter move that would make the pane narrower than its minimum width. For
        /// example, with a minimum of 200, shrinking from 250 to 150 is cancelled, while widening
        /// from 100 to 150 is allowed.
        /// </summary>
        private void EntireRowTaskPane_ADXSplitterMove(object sender, ADXExcelTaskPane.ADXSplitterMoveEventArgs e) {
            Size size = e.NewRegionSize;
            if (size.Width < MinimumSize.Width) {
                if (this.Width - e.NewRegionSize.Width > 0)
                    e.Cancel = true;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The user's default Windows locale, read once per process, is used to format values in
        /// the editor.
        /// </summary>
        public static readonly CultureInfo UICulture = new CultureInfo(WinAPI.GetUserDefaultLCID());

    }
}
