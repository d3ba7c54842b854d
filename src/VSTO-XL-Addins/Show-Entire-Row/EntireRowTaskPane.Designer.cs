namespace AddinExpress.AddIns.XLShowEntireRow.Forms {
    partial class EntireRowTaskPane {
        #region Component Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.taskPaneTemplate1 = new AddinExpress.AddIns.Templates.TaskPaneTemplate();
            this.pnlTop = new DevExpress.XtraEditors.PanelControl();
            this.btnMovePrev = new DevExpress.XtraEditors.SimpleButton();
            this.btnMoveNext = new DevExpress.XtraEditors.SimpleButton();
            this.trRowData = new DevExpress.XtraTreeList.TreeList();
            this.colNameColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colValueColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repositoryItemHyperlinkButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.pnlWarning = new DevExpress.XtraEditors.PanelControl();
            this.lblWarningUndoNotPossible = new DevExpress.XtraEditors.LabelControl();
            this.cbHideWarningNextTime = new DevExpress.XtraEditors.CheckEdit();
            // 
            // taskPaneTemplate1
            // 
            this.taskPaneTemplate1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.taskPaneTemplate1.InnerPanel.Controls.Add(this.trRowData);
            this.taskPaneTemplate1.InnerPanel.Controls.Add(this.pnlWarning);
            this.taskPaneTemplate1.InnerPanel.Controls.Add(this.pnlTop);
            this.taskPaneTemplate1.AdxAboutClick += new System.EventHandler(this.taskPaneTemplate1_AdxAboutClick);
            this.taskPaneTemplate1.AdxHelpClick += new System.EventHandler(this.taskPaneTemplate1_AdxHelpClick);
            this.taskPaneTemplate1.AdxSupportClick += new System.EventHandler(this.taskPaneTemplate1_AdxSupportClick);
            this.taskPaneTemplate1.AdxLogoClick += new System.EventHandler(this.taskPaneTemplate1_AdxLogoClick);
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.btnMoveNext);
            this.pnlTop.Controls.Add(this.btnMovePrev);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Height = 30;
            this.pnlTop.Resize += new System.EventHandler(this.pnlTop_Resize);
            // 
            // btnMovePrev
            // 
            this.btnMovePrev.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnMovePrev.Text = "Previous row";
            this.btnMovePrev.Click += new System.EventHandler(this.btnMovePrev_Click);
            // 
            // btnMoveNext
            // 
            this.btnMoveNext.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnMoveNext.Text = "Next row";
            this.btnMoveNext.Click += new System.EventHandler(this.btnMoveNext_Click);
            // 
            // trRowData
            // 
            this.trRowData.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] { this.colNameColumn, this.colValueColumn });
            this.trRowData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trRowData.GetNodeDisplayValue += this.trRowData_GetNodeDisplayValue;
            this.trRowData.CustomNodeCellEdit += this.trRowData_CustomNodeCellEdit;
            this.trRowData.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.trRowData_ShowingEditor);
            this.trRowData.ShownEditor += new System.EventHandler(this.trRowData_ShownEditor);
            this.trRowData.CellValueChanging += this.trRowData_CellValueChanging;
            this.trRowData.CellValueChanged += this.trRowData_CellValueChanged;
            this.trRowData.NodeCellStyle += this.trRowData_NodeCellStyle;
            this.trRowData.CustomDrawNodeCell += this.trRowData_CustomDrawNodeCell;
            this.trRowData.MouseMove += new System.Windows.Forms.MouseEventHandler(this.trRowData_MouseMove);
            this.trRowData.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trRowData_MouseDown);
            this.trRowData.MouseClick += new System.Windows.Forms.MouseEventHandler(this.trRowData_MouseClick);
            this.trRowData.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.trRowData_MouseDoubleClick);
            this.trRowData.Enter += new System.EventHandler(this.trRowData_Enter);
            // 
            // colNameColumn
            // 
            this.colNameColumn.Caption = "Column";
            this.colNameColumn.VisibleIndex = 0;
            this.colNameColumn.Width = 110;
            // 
            // colValueColumn
            // 
            this.colValueColumn.Caption = "Value";
            this.colValueColumn.VisibleIndex = 1;
            // 
            // repositoryItemHyperlinkButtonEdit
            // 
            this.repositoryItemHyperlinkButtonEdit.ButtonClick += this.repositoryItemHyperlinkButtonEdit_ButtonClick;
            // 
            // pnlWarning
            // 
            this.pnlWarning.Controls.Add(this.lblWarningUndoNotPossible);
            this.pnlWarning.Controls.Add(this.cbHideWarningNextTime);
            this.pnlWarning.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlWarning.Height = 64;
            // 
            // lblWarningUndoNotPossible
            // 
            this.lblWarningUndoNotPossible.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblWarningUndoNotPossible.Text = "Changes made in this pane cannot be undone in Excel.";
            // 
            // cbHideWarningNextTime
            // 
            this.cbHideWarningNextTime.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.cbHideWarningNextTime.Text = "Don't show this warning again";
            this.cbHideWarningNextTime.CheckedChanged += new System.EventHandler(this.cbHideWarningNextTime_CheckedChanged);
            // 
            // EntireRowTaskPane
            // 
            this.ClientSize = new System.Drawing.Size(280, 500);
            this.Controls.Add(this.taskPaneTemplate1);
            this.MinimumSize = new System.Drawing.Size(220, 200);
            this.Text = "Show Entire Row";
            this.Load += new System.EventHandler(this.EntireRowTaskPane_Load);
            this.Activated += new System.EventHandler(this.EntireRowTaskPane_Activated);
            this.Deactivate += new System.EventHandler(this.EntireRowTaskPane_Deactivate);
            this.ADXSplitterMove += this.EntireRowTaskPane_ADXSplitterMove;
        }

        #endregion
    }
}
