// Stand-in for Microsoft Excel and its interop assemblies (Microsoft.Office.Interop.Excel, Microsoft.Office.Core):
// the members the add-in calls, with the workbook itself read, computed, formatted and saved by ClosedXML.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using Microsoft.Office.Core;

namespace Microsoft.Office.Core {
    public enum MsoAppLanguageID { msoLanguageIDInstall = 1, msoLanguageIDUI = 2 }

    public class LanguageSettings {
        /// <summary>
        /// Both language kinds give the current UI culture's LCID here, since the argument is
        /// ignored; Excel can report a different language for the installed version than for the
        /// user interface.
        /// </summary>
        public int get_LanguageID(MsoAppLanguageID id) {
            return CultureInfo.CurrentUICulture.LCID;
        }
    }
}

namespace Microsoft.Office.Interop.Excel {
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }
    public enum XlBuiltInDialog { xlDialogInsertHyperlink = 596 }
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);

    public class Application {
        internal readonly XLWorkbook workbook;
        internal Control window;
        private readonly List<Worksheet> worksheets;

        public Application(string path) {
            workbook = new XLWorkbook(path);
            worksheets = workbook.Worksheets.Select(sheet => new Worksheet(this, sheet)).ToList();
            ActiveWindow.SelectedSheets.Add(worksheets[0]);
            Selection = worksheets[0].Rows[1, 1];
        }

        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        public string Name => "Microsoft Excel";
        public string Version => "16.0";
        public int Build => GetType().Assembly.GetName().Version.Build;
        public object Selection { get; private set; }
        public Window ActiveWindow { get; } = new Window();
        public XlReferenceStyle ReferenceStyle { get; set; } = XlReferenceStyle.xlA1;
        public WorksheetFunction WorksheetFunction => new WorksheetFunction { workbook = workbook };
        public Dialogs Dialogs => new Dialogs { application = this };
        public LanguageSettings LanguageSettings { get; } = new LanguageSettings();

        public Range Intersect(Range Arg1, Range Arg2) {
            int top = Math.Max(Arg1.top, Arg2.top), left = Math.Max(Arg1.left, Arg2.left);
            int bottom = Math.Min(Arg1.bottom, Arg2.bottom), right = Math.Min(Arg1.right, Arg2.right);
            return Arg1.Worksheet == Arg2.Worksheet && top <= bottom && left <= right ? new Range(Arg1.Worksheet, top, left, bottom, right) : null;
        }

        // An address such as B3, A1:C4 or Sheet2!B3, on the active sheet unless it names another.
        public Range get_Range(string address) {
            IXLRangeBase range = address.Contains("!") ? (IXLRangeBase)workbook.Range(address) : ((Range)Selection).Worksheet.sheet.Range(address);
            return worksheets.First(w => w.sheet == range.Worksheet).RangeOf(range);
        }

        public void Save() {
            workbook.Save();
        }

        internal void Select(Range range) {
            // Excel raises an error when a range on a sheet that is not active is selected; this
            // stub instead makes that sheet the only selected one and then selects the range.
            if (!ActiveWindow.SelectedSheets.Contains(range.Worksheet))
                range.Worksheet.Select();
            Selection = range;
            SheetSelectionChange?.Invoke(range.Worksheet, range);
        }

        // Calls from other threads run on Excel's own, as COM marshals them.
        internal void Run(Action action) {
            if (window != null && window.InvokeRequired)
                window.Invoke(action);
            else
                action();
        }
    }

    public class Window {
        public Sheets SelectedSheets { get; } = new Sheets();
    }

    public class Sheets : List<Worksheet> { }

    public class Worksheet {
        internal readonly Application application;
        internal readonly IXLWorksheet sheet;

        internal Worksheet(Application application, IXLWorksheet sheet) {
            this.application = application;
            this.sheet = sheet;
        }

        public string Name => sheet.Name;
        public Range Rows => new Range(this, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber, true);

        public IEnumerable<ListObject> ListObjects => sheet.Tables.Select(table => new ListObject {
            Range = RangeOf(table), HeaderRowRange = table.ShowHeaderRow ? RangeOf(table.HeadersRow()) : null
        });

        internal Range RangeOf(IXLRangeBase range) {
            IXLRangeAddress a = range.RangeAddress;
            return new Range(this, a.FirstAddress.RowNumber, a.FirstAddress.ColumnNumber, a.LastAddress.RowNumber, a.LastAddress.ColumnNumber);
        }

        // Select(false) adds the sheet to the selected sheets.
        public void Select(bool Replace = true) {
            Sheets selected = application.ActiveWindow.SelectedSheets;
            if (Replace)
                selected.Clear();
            selected.Add(this);
        }
    }

    public class ListObject {
        public Range Range { get; internal set; }
        public Range HeaderRowRange { get; internal set; }
    }

    public class Range {
        private static readonly string[] errors = { "#NULL!", "#DIV/0!", "#VALUE!", "#REF!", "#NAME?", "#NUM!", "#N/A" };
        private static readonly int[] errorCodes = { 2000, 2007, 2015, 2023, 2029, 2036, 2042 };
        internal readonly int top, left, bottom, right;
        private readonly bool rows;

        internal Range(Worksheet worksheet, int top, int left, int bottom, int right, bool rows = false) {
            Worksheet = worksheet;
            this.top = top;
            this.left = left;
            this.bottom = bottom;
            this.right = right;
            this.rows = rows;
        }

        internal IXLCell Cell => Worksheet.sheet.Cell(top, left);
        private IXLRange XLCells => Worksheet.sheet.Range(top, left, bottom, right);
        public Worksheet Worksheet { get; }
        public int Row => top;
        public int Column => left;
        public int Count => checked((int)(long)CountLarge);
        public object CountLarge => rows ? bottom - top + 1 : (long)(bottom - top + 1) * (right - left + 1);
        public Range Cells => new Range(Worksheet, top, left, bottom, right);
        public Range Rows => new Range(Worksheet, top, left, bottom, right, true);
        public Range Columns => new Range(Worksheet, top, left, top, right);
        public Range EntireRow => new Range(Worksheet, top, 1, bottom, XLHelper.MaxColumnNumber);
        public string Address => (long)CountLarge == 1 ? Cell.Address.ToStringFixed() : XLCells.RangeAddress.ToStringFixed();
        public Hyperlinks Hyperlinks => new Hyperlinks(XLCells.CellsUsed(c => c.HasHyperlink).Select(c => new Hyperlink { range = Worksheet.RangeOf(c.AsRange()) }));

        // [row, column] is a cell; [row] of Rows is a row.
        public object this[object RowIndex, object ColumnIndex = null] {
            get {
                int row = top + (int)RowIndex - 1;
                return ColumnIndex is int column ? new Range(Worksheet, row, left + column - 1, row, left + column - 1) : new Range(Worksheet, row, left, row, right);
            }
        }

        public Range get_Offset(object RowOffset, object ColumnOffset) {
            int rowOffset = (int)RowOffset, columnOffset = (int)ColumnOffset;
            return new Range(Worksheet, top + rowOffset, left + columnOffset, bottom + rowOffset, right + columnOffset);
        }

        public string Text => Cell.GetFormattedString();
        public bool HasFormula => Cell.HasFormula;

        // What Excel gives: null, double (also for times), string, bool, DateTime, or an Int32 error code (CVErr).
        public object Value {
            get {
                // Only the top-left cell is read here, while Excel gives a two-dimensional array
                // for a range of more than one cell.
                XLCellValue value = Cell.Value;
                switch (value.Type) {
                    case XLDataType.Blank: return null;
                    case XLDataType.Boolean: return value.GetBoolean();
                    case XLDataType.Number: return value.GetNumber();
                    case XLDataType.DateTime: return value.GetDateTime();
                    case XLDataType.TimeSpan: return value.GetTimeSpan().TotalDays;
                    case XLDataType.Error: return unchecked((int)0x800A0000) + errorCodes[Array.IndexOf(errors, value.ToString())];
                    default: return value.GetText();
                }
            }
            set {
                // Only the top-left cell is written or cleared here, while Excel sets every cell
                // of the range.
                if (value == null)
                    Cell.Clear(XLClearOptions.Contents);
                else
                    Cell.Value = XLCellValue.FromObject(value);
            }
        }

        public string NumberFormat {
            get {
                // Only the top-left cell's format is read here; Excel gives null for a range whose
                // cells have different formats.
                IXLNumberFormat format = Cell.Style.NumberFormat;
                if (format.Format.Length > 0)
                    return format.Format;
                var builtIn = (IDictionary<int, string>)typeof(XLPredefinedFormat).GetProperty("FormatCodes", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                return builtIn.TryGetValue(format.NumberFormatId, out string code) ? code : "General";
            }
        }

        public string FormulaLocal {
            // This gives the formula as ClosedXML stores it, while Excel's FormulaLocal uses the
            // user's language for function names and separators.
            get { return HasFormula ? "=" + Cell.FormulaA1 : Text; }
            set { Enter(value, false); }
        }

        public string FormulaR1C1Local {
            get { return HasFormula ? "=" + Cell.FormulaR1C1 : Text; }
            set { Enter(value, true); }
        }

        // Takes an entry as Excel does: =formula, percent, number, boolean, time, date, else text.
        private void Enter(string entry, bool r1c1) {
            IXLCell cell = Cell;
            if (entry.StartsWith("=")) {
                if (r1c1)
                    cell.FormulaR1C1 = entry.Substring(1);
                else
                    cell.FormulaA1 = entry.Substring(1);
            } else if (entry.EndsWith("%") && double.TryParse(entry.TrimEnd('%'), out double percent)) {
                cell.Value = percent / 100;
                if (!NumberFormat.Contains("%"))
                    cell.Style.NumberFormat.NumberFormatId = 9;
            } else if (double.TryParse(entry, out double number)) {
                cell.Value = number;
            } else if (bool.TryParse(entry, out bool boolean)) {
                cell.Value = boolean;
            } else if (entry.Contains(":") && TimeSpan.TryParse(entry, out TimeSpan time)) {
                cell.Value = time;
            } else if (DateTime.TryParse(entry, out DateTime date)) {
                cell.Value = date;
            } else {
                cell.Value = entry;
            }
        }

        public Range CurrentRegion => Worksheet.RangeOf(Cell.CurrentRegion);

        public ListObject ListObject => Worksheet.ListObjects.FirstOrDefault(table => Worksheet.application.Intersect(table.Range, (Range)this[1, 1]) != null);

        // Excel's guess that the first row holds headers: 1 when it holds only text and blanks, and the row below it
        // holds a number, date, boolean or error under one of its texts; else 0.
        public int ListHeaderRows {
            get {
                IXLWorksheet sheet = Worksheet.sheet;
                IEnumerable<int> columns = Enumerable.Range(left, right - left + 1);
                bool onlyText = columns.All(c => sheet.Cell(top, c).Value.IsText || sheet.Cell(top, c).Value.IsBlank);
                bool typedBelow = columns.Any(c => sheet.Cell(top, c).Value.IsText && !sheet.Cell(top + 1, c).Value.IsText && !sheet.Cell(top + 1, c).Value.IsBlank);
                return bottom > top && onlyText && typedBelow ? 1 : 0;
            }
        }

        public void Select() {
            Worksheet.application.Select(this);
        }
    }

    public class Hyperlinks {
        private readonly List<Hyperlink> hyperlinks;
        internal Hyperlinks(IEnumerable<Hyperlink> hyperlinks) {
            this.hyperlinks = hyperlinks.ToList();
        }
        public int Count => hyperlinks.Count;
        public Hyperlink this[object Index] => hyperlinks[(int)Index - 1];
    }

    public class Hyperlink {
        internal Range range;

        // A place in the workbook is selected; any other address is opened by the system.
        public void Follow() {
            Application application = range.Worksheet.application;
            application.Run(() => {
                XLHyperlink link = range.Cell.GetHyperlink();
                if (link.IsExternal)
                    Process.Start(link.ExternalAddress.ToString());
                else
                    application.get_Range(link.InternalAddress).Select();
            });
        }
    }

    public class WorksheetFunction {
        internal XLWorkbook workbook;
        public string Text(object Arg1, string Arg2) {
            return workbook.Evaluate(string.Format("TEXT({0},\"{1}\")", Convert.ToDouble(Arg1).ToString("R", CultureInfo.InvariantCulture), Arg2)).ToString();
        }
    }

    public class Dialogs {
        internal Application application;
        /// <summary>
        /// Every index gives the same hyperlink dialog here, while Excel gives the built-in dialog
        /// that the index names.
        /// </summary>
        public Dialog this[XlBuiltInDialog Index] => new Dialog { application = application };
    }

    // Only the Insert Hyperlink dialog: asks for the address of the selected cell's hyperlink.
    public class Dialog {
        internal Application application;

        public bool Show() {
            IXLCell cell = ((Range)application.Selection).Cell;
            using (var form = new Form { Text = "Insert Hyperlink", ClientSize = new System.Drawing.Size(360, 56), StartPosition = FormStartPosition.CenterScreen }) {
                var address = new TextBox { Dock = DockStyle.Top, Text = cell.HasHyperlink ? cell.GetHyperlink().ExternalAddress?.ToString() ?? cell.GetHyperlink().InternalAddress : "" };
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(address);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog() != DialogResult.OK || address.Text.Length == 0)
                    return false;
                cell.SetHyperlink(Uri.TryCreate(address.Text, UriKind.Absolute, out Uri uri) ? new XLHyperlink(uri) : new XLHyperlink(address.Text));
                return true;
            }
        }
    }
}
