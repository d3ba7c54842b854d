using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AddinExpress.AddIns.Common.XL;
using AddinExpress.AddIns.XLShowEntireRow;
using AddinExpress.AddIns.XLShowEntireRow.Common;
using AddinExpress.AddIns.XLShowEntireRow.Forms;
using AddinExpress.AddIns.Templates;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Microsoft.Office.Interop.Excel;
using Xunit;
using Application = Microsoft.Office.Interop.Excel.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EntireRowTaskPaneTests : IDisposable {
    /// <summary>
    /// Each test works on its own copy, because closing the window saves the workbook and
    /// example.xlsx must stay unchanged.
    /// </summary>
    private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
    private readonly Application excel;
    private readonly ExcelWindow window;
    private readonly EntireRowTaskPane pane;

    // The workbook as the start opens it: example.xlsx.
    public EntireRowTaskPaneTests() {
        File.Copy("example.xlsx", path);
        // The hide-warning choice carries over to later panes, as the undo warning test shows, so
        // it is turned back on before each test.
        new AppOptions().IsUndoWarningVisible = true;
        excel = new Application(path);
        window = Start(excel);
        pane = Pane(window);
    }

    public void Dispose() {
        // Closing raises FormClosed, which saves into the temporary copy before that copy is
        // deleted.
        window.Close();
        File.Delete(path);
    }

    private static ExcelWindow Start(Application application) {
        var excelWindow = new ExcelWindow(application, new AddinModule());
        excelWindow.Show();
        return excelWindow;
    }

    private static EntireRowTaskPane Pane(Form excelWindow) => excelWindow.Controls.OfType<EntireRowTaskPane>().Single();
    /// <summary>
    /// The names are the pane's private field names, so renaming a control in the pane breaks these
    /// lookups.
    /// </summary>
    private static T Field<T>(EntireRowTaskPane taskPane, string name) => (T)typeof(EntireRowTaskPane).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(taskPane);
    private static TaskPaneTemplate Template(EntireRowTaskPane taskPane) => Field<TaskPaneTemplate>(taskPane, "taskPaneTemplate1");
    private TreeList Tree => Field<TreeList>(pane, "trRowData");
    /// <summary>
    /// Each node reads as caption=value, joined by "; ", for example "Item=Pears; Price=3".
    /// </summary>
    private string Shown => string.Join("; ", Tree.Nodes.Select(node => node.GetValue(Tree.Columns[0]) + "=" + node.GetValue(Tree.Columns[1])));
    private string Selected => ((Range)excel.Selection).Worksheet.Name + "!" + ((Range)excel.Selection).Address;
    private void Select(string address) => excel.get_Range(address).Select();
    /// <summary>
    /// Calls a protected On... method of Control, to paint, move the mouse, click or enter without
    /// real input.
    /// </summary>
    private static void Raise(Control control, string method, EventArgs e) => typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });

    /// <summary>
    /// The field index is the node's position, which is the column's offset from the list's first
    /// column, so field 1 for B4 is column B.
    /// </summary>
    private string Editing(string cell, int field) {
        Select(cell);
        Tree.FocusedNode = Tree.Nodes[field];
        Tree.FocusedColumn = Tree.Columns[1];
        Tree.ShowEditor();
        return (string)Tree.EditingValue;
    }

    [Fact]
    public void PaneRegistersTheSkinsAndFollowsTheMetroLook() {
        // Assert.Subset passes when all six skin names are among the registered skins.
        Assert.Subset(SkinManager.Default.Skins.ToHashSet(), new[] { "Ixnenex_Blue1", "Ixnenex_Black1", "Ixnenex_Gray1", "Ixnenex_MetroOL", "Ixnenex_MetroXL", "Ixnenex_MetroWD" }.ToHashSet());
        Assert.Equal("Ixnenex_MetroXL", UserLookAndFeel.Default.SkinName);
        Assert.Equal(adxSkinXL.MetroSkin.PanelBackColor, Tree.Appearance.Row.BackColor);
        // Spoiling the row colour and then setting the skin again checks that the pane reapplies
        // the panel colour when the skin changes.
        Tree.Appearance.Row.BackColor = Color.Red;
        UserLookAndFeel.Default.SetSkinStyle("Ixnenex_MetroXL");
        Assert.Equal(adxSkinXL.MetroSkin.PanelBackColor, Tree.Appearance.Row.BackColor);
    }

    [Fact]
    public void ListsTheRowUnderItsHeaders() {
        Select("B3");
        Assert.Equal("Item=Pears; Price=3; Share=50%; Link=Example site", Shown);
        Select("C10");
        // A blank header is shown as the column letter in parentheses. A range without a header
        // row, as at F2, gets "Column" and the letter.
        Assert.Equal("Name=Bob; (Column B)=y; Score=7; Born=11/23/1985; Active=FALSE", Shown);
        Select("F2");
        Assert.Equal("Column F=2; Column G=FALSE", Shown);
    }

    [Fact]
    public void R1C1StyleNamesColumnsByNumber() {
        excel.ReferenceStyle = XlReferenceStyle.xlR1C1;
        Select("F2");
        Assert.Equal("Column 6=2; Column 7=FALSE", Shown);
        Select("A9");
        Assert.Equal("(Column 2)", Tree.Nodes[1].GetValue(Tree.Columns[0]));
    }

    [Fact]
    public void ClearsTheListWhenThereIsNoRowToShow() {
        // A2:B3 holds more than one cell. A1:XFD1048576 holds 1048576 × 16384 = 17179869184 cells,
        // which is beyond Int32, so Count would throw. The last case groups Sheet2 with Sheet1
        // before selecting.
        foreach (System.Action nothingToShow in new System.Action[] {
            () => Select("A2:B3"),
            () => Select("A1:XFD1048576"),
            () => Select("H14"),
            () => Select("A6"),
            () => { excel.get_Range("Sheet2!A1").Worksheet.Select(false); Select("B3"); } }) {
            // Each case starts from a listed row, so an empty list can only come from that case.
            Select("Sheet1!B3");
            Assert.NotEmpty(Tree.Nodes);
            nothingToShow();
            Assert.Empty(Tree.Nodes);
            Assert.False(Field<SimpleButton>(pane, "btnMoveNext").Enabled || Field<SimpleButton>(pane, "btnMovePrev").Enabled);
        }
    }

    [Fact]
    public void SameRowRefreshesInPlaceAndAnotherRowKeepsTheFocusedField() {
        Select("B3");
        TreeListNode first = Tree.Nodes[0];
        Tree.FocusedNode = Tree.Nodes[2];
        excel.get_Range("A3").Value = "Quinces";
        Select("A3");
        // Selecting another cell in the same row updates the existing nodes instead of building
        // new ones.
        Assert.Same(first, Tree.Nodes[0]);
        Assert.Equal("Quinces", first.GetValue(Tree.Columns[1]));
        Select("B4");
        // Moving to another row keeps the focused field at index 2.
        Assert.Equal(2, Tree.FocusedNode.Id);
        Assert.Equal("Plums", Tree.Nodes[0].GetValue(Tree.Columns[1]));
    }

    [Fact]
    public void PreviousAndNextMoveTheSelectionWithinTheSheet() {
        Select("B3");
        Field<SimpleButton>(pane, "btnMoveNext").PerformClick();
        Assert.Equal("Sheet1!$B$4", Selected);
        Assert.Equal("Item=Plums", Shown.Split(';')[0]);
        Field<SimpleButton>(pane, "btnMovePrev").PerformClick();
        Assert.Equal("Sheet1!$B$3", Selected);
        Select("F1");
        // F1 is in the sheet's first row, so there is no previous row and only Next stays enabled.
        Assert.False(Field<SimpleButton>(pane, "btnMovePrev").Enabled);
        Assert.True(Field<SimpleButton>(pane, "btnMoveNext").Enabled);
    }

    [Fact]
    public void FocusingAFieldSelectsItsCell() {
        Select("B3");
        TreeListNode first = Tree.Nodes[0];
        Tree.FocusedNode = Tree.Nodes[3];
        // Node 3 is the fourth field of the row that starts at column A, so its cell is D3.
        Assert.Equal("Sheet1!$D$3", Selected);
        Assert.Same(first, Tree.Nodes[0]);
    }

    [Fact]
    public void EditedValueIsWrittenToTheCell() {
        Assert.Equal("3", Editing("B4", 1));
        Tree.EditingValue = "=B2*4";
        Tree.CloseEditor();
        Assert.Equal("=B2*4", excel.get_Range("B4").FormulaLocal);
        Assert.Equal("6", Tree.Nodes[1].GetValue(Tree.Columns[1]));
        Editing("B4", 1);
        Tree.EditingValue = "";
        Tree.CloseEditor();
        // An empty entry reaches the Value setter as null, which clears the cell's contents.
        Assert.Null(excel.get_Range("B4").Value);
        Assert.Equal("", Tree.Nodes[1].GetValue(Tree.Columns[1]));
    }

    [Fact]
    public void EditorShowsTheCellAsTyped() {
        // The editor shows the formula, not its result, and a percentage as typed.
        Assert.Equal("=B2*2", Editing("B3", 1));
        Assert.Equal("50%", Editing("C3", 2));
        excel.get_Range("C4").Value = 0.125;
        // The cell keeps its percent format, so 0.125 is edited as 12.5%.
        Assert.Equal("12.5%", Editing("C4", 2));
        Assert.Equal("12:30:00", Editing("D11", 3));
        Assert.Equal("05/01/1990", Editing("D9", 3));
        Assert.Equal("TRUE", Editing("E9", 4));
        Assert.Equal("#N/A", Editing("E11", 4));
    }

    [Fact]
    public void HyperlinkIsStyledAsALinkAndAClickFollowsIt() {
        Select("A2");
        TreeListNode link = Tree.Nodes[3];
        Tree.FocusedNode = Tree.Nodes[0];
        Font font = null;
        // Records the font that the value cell of the link node gets while the tree paints into
        // the bitmap.
        Tree.NodeCellStyle += (sender, e) => font = e.Node == link && e.Column == Tree.Columns[1] ? e.Appearance.Font : font;
        using (var bitmap = new Bitmap(Tree.Width, Tree.Height))
            Raise(Tree, "OnPaint", new PaintEventArgs(Graphics.FromImage(bitmap), Tree.ClientRectangle));
        Assert.True(font.Underline);
        Point point = Enumerable.Range(0, Tree.Height).Select(y => new Point(Tree.Width - 20, y)).First(p => Tree.CalcHitInfo(p).Node == link);
        var click = new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
        Raise(Tree, "OnMouseMove", click);
        Assert.Equal(Cursors.Hand, Tree.Cursor);
        Raise(Tree, "OnMouseDown", click);
        Raise(Tree, "OnMouseClick", click);
        // Follow goes through Application.Run, so the selection can change after the click
        // returns. Messages are pumped for up to five seconds until it does.
        for (DateTime end = DateTime.Now.AddSeconds(5); Selected != "Sheet2!$A$1" && DateTime.Now < end; )
            System.Windows.Forms.Application.DoEvents();
        Assert.Equal("Sheet2!$A$1", Selected);
    }

    [Fact]
    public void HiddenUndoWarningStaysHidden() {
        Panel inner = Template(pane).InnerPanel;
        PanelControl warning = Field<PanelControl>(pane, "pnlWarning");
        Assert.Contains(warning, inner.Controls.Cast<Control>());
        Field<CheckEdit>(pane, "cbHideWarningNextTime").Checked = true;
        Assert.DoesNotContain(warning, inner.Controls.Cast<Control>());
        // A second window's pane must start without the warning panel once hiding has been chosen.
        using (ExcelWindow second = Start(excel))
            Assert.DoesNotContain(Field<PanelControl>(Pane(second), "pnlWarning"), Template(Pane(second)).InnerPanel.Controls.Cast<Control>());
    }

    [Fact]
    public void HelpIsOfferedOnlyBesideAHelpFile() {
        Assert.Equal(BarItemVisibility.Never, Template(pane).ShowHelpButton);
        // An empty file is enough, because only the file's presence is tested. The finally block
        // removes it so other tests see no help file.
        File.WriteAllText(Consts.ProductHelpFilePath, "");
        try {
            using (ExcelWindow withHelp = Start(excel))
                Assert.Equal(BarItemVisibility.Always, Template(Pane(withHelp)).ShowHelpButton);
        } finally {
            File.Delete(Consts.ProductHelpFilePath);
        }
    }

    [Fact]
    public void ActivatingThePaneRefreshesIt() {
        Select("B3");
        excel.get_Range("A3").Value = "Kiwis";
        // Changing a value does not change the selection, so only entering the pane makes it read
        // the row again. DoEvents lets that refresh run.
        Raise(pane, "OnEnter", EventArgs.Empty);
        System.Windows.Forms.Application.DoEvents();
        Assert.Equal("Kiwis", Tree.Nodes[0].GetValue(Tree.Columns[1]));
    }

    [Theory]
    [InlineData(1, "A"), InlineData(26, "Z"), InlineData(27, "AA"), InlineData(702, "ZZ"), InlineData(703, "AAA")]
    public void ColumnNumbersBecomeLetters(int number, string name) {
        Assert.Equal(name, adxRangeUtils.ColumnNumberToName(number));
    }
}
