using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using DevExpress.XtraTreeList;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;

namespace AddinExpress.AddIns.Common.XL {
    #region Excel application
    public class adxExcelApplication {
        public adxExcelApplication(Application application) {
            excelApp = application;
        }

        public Application excelApp { get; }
        public object Selection => excelApp.Selection;
        public Window ActiveWindow => excelApp.ActiveWindow;
        public XlReferenceStyle ReferenceStyle => excelApp.ReferenceStyle;
        public WorksheetFunction WorksheetFunction => excelApp.WorksheetFunction;
        /// <summary>
        /// Excel reports versions like "16.0"; parsing with the invariant culture keeps the dot a
        /// decimal point under any locale, so this gives 16.0.
        /// </summary>
        public double appVersion => double.Parse(ProductVersion, CultureInfo.InvariantCulture);
        /// <summary>
        /// A new culture is built from Excel's UI language on every read.
        /// </summary>
        public CultureInfo excelCulture => new CultureInfo(excelApp.LanguageSettings.get_LanguageID(MsoAppLanguageID.msoLanguageIDUI));
        public bool Is64bit => Environment.Is64BitProcess;
        public string ProductName => excelApp.Name;
        public string ProductVersion => excelApp.Version;
        public string ProductServicePack => "Build " + excelApp.Build;

        public Range Intersect(Range range1, Range range2) {
            return excelApp.Intersect(range1, range2);
        }
    }
    #endregion

    #region Late binding
    public class adxExcelUtils {
        /// <summary>
        /// Set once in AddinModule's AddinInitialize; every helper that reads it, including
        /// HasListObject and the task pane, needs that to have run.
        /// </summary>
        public static adxExcelApplication Application { get; set; }

        /// <summary>
        /// Late-bound calls through reflection on the COM object; an unknown member name fails only
        /// at run time.
        /// </summary>
        public static object GetProperty(object obj, string propertyName) {
            return obj.GetType().InvokeMember(propertyName, BindingFlags.GetProperty, null, obj, null);
        }

        public static void SetProperty(object obj, string propertyName, object value) {
            obj.GetType().InvokeMember(propertyName, BindingFlags.SetProperty, null, obj, new[] { value });
        }

        public static object InvokeMethod(object obj, string methodName, params object[] args) {
            return obj.GetType().InvokeMember(methodName, BindingFlags.InvokeMethod, null, obj, args);
        }
    }
    #endregion

    #region Ranges, tables, sheets
    public class adxRangeUtils : adxExcelUtils {
        public static bool IsSingleCellRange(Range range) {
            // CountLarge is used because a whole sheet of 1,048,576 rows by 16,384 columns has
            // 17,179,869,184 cells, beyond Int32. It arrives as an object, hence Convert.ToInt64.
            return Convert.ToInt64(range.CountLarge) == 1;
        }

        public static bool SameRange(Range range1, Range range2) {
            // Equal when the sheet names and addresses match; the workbook is not compared.
            return range1.Worksheet.Name == range2.Worksheet.Name && (string)GetProperty(range1, "Address") == (string)GetProperty(range2, "Address");
        }

        // True when the range touches a table.
        public static bool HasListObject(Range range) {
            foreach (ListObject listObject in range.Worksheet.ListObjects) {
                // Needs adxExcelUtils.Application set; Intersect returns null when the two ranges
                // do not overlap.
                if (Application.Intersect(listObject.Range, range) != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Null when the range is not inside a table.
        /// </summary>
        public static object GetListObject(Range range) {
            return GetProperty(range, "ListObject");
        }

        public static int ColumnsCount(Range range) {
            return range.Columns.Count;
        }

        // 1 -> A, 26 -> Z, 27 -> AA
        public static string ColumnNumberToName(int columnNumber) {
            string name = string.Empty;
            // Base 26 with no zero digit. For 28, (27 % 26) gives 'B', then 27 / 26 = 1 gives 'A',
            // so "AB". Zero or negative input gives an empty string.
            for (; columnNumber > 0; columnNumber = (columnNumber - 1) / 26)
                name = (char)('A' + (columnNumber - 1) % 26) + name;
            return name;
        }

        public static Range RangeOffset(Range range, int rowOffset, int columnOffset) {
            return range.get_Offset(rowOffset, columnOffset);
        }
    }

    public class adxListObjectUtils : adxExcelUtils {
        public static Range Get_HeaderRowRange(object listObject) {
            return (Range)GetProperty(listObject, "HeaderRowRange");
        }

        public static Range Get_Range(object listObject) {
            return (Range)GetProperty(listObject, "Range");
        }
    }

    public class adxWorksheetUtils : adxExcelUtils {
        public static int RowsCount(Worksheet worksheet) {
            // The sheet's full row count, not the used rows.
            return worksheet.Rows.Count;
        }
    }

    public static class CellValue {
        // Excel's error values (#NULL! .. #N/A) come as the Int32 CVErr codes 0x800A07D0 .. 0x800A07FA.
        public static bool IsError(object value) {
            // The bounds are those codes read as signed Int32: 0x800A07D0 = 2,148,141,008 - 2^32 =
            // -2,146,826,288.
            return value is int code && code >= -2146826288 && code <= -2146826246;
        }
    }
    #endregion

    #region Skins
    public static class adxSkinXL {
        public static class MetroSkin {
            public static Color PanelBackColor => Color.FromArgb(255, 255, 255);

            public static void ApplyTreelistAppearance(TreeList treeList) {
                treeList.BackColor = PanelBackColor;
                treeList.Appearance.Row.BackColor = PanelBackColor;
                treeList.Appearance.Row.ForeColor = Color.FromArgb(68, 68, 68);
                treeList.Appearance.FocusedCell.BackColor = Color.FromArgb(211, 240, 224);
                treeList.Font = new Font("Segoe UI", 9F);
            }
        }
    }
    #endregion
}
