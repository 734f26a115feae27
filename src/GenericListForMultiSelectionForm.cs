/*
 * A selection dialog that shows a caller-supplied list in a DevExpress grid and returns through
 * DialogResult. The caller sets usage and dataSource before the form loads, and the Load event
 * then builds the grid. In the peak-property mode, six fields are shown and two numeric columns
 * get drop-down editors whose values are checked during validation. In the detector mode, opening
 * an editor on a row records that row's handle and closes the dialog with OK. The OK and Cancel
 * buttons only set DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;

using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;

namespace ProTitration
{
    /// <summary>
    /// Summary description for GenericListForMultiSelectionForm.
    /// </summary>
    public class GenericListForMultiSelectionForm : System.Windows.Forms.Form
    {
        private DevExpress.XtraEditors.SimpleButton simpleButton_Cancel;
        public DevExpress.XtraEditors.SimpleButton simpleButton_OK;
        private DevExpress.XtraGrid.GridControl gridControl_Selection;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView_Selection;
        /// <summary>
        /// Created only when DO_Load_gridControl_Selection runs in SelectedDisplayedPeakProperty
        /// mode, so it stays null in every other mode.
        /// </summary>
        public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_TotalCharacters;
        public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_FractionDigits;
        /// <summary>
        /// Only SelectedDisplayedPeakProperty and DetectorDataList have their own branch in
        /// DO_Load_gridControl_Selection; in the other modes every column stays hidden.
        /// </summary>
        public enum enum_Usage
        {
            SelectedSamples,
            SelectedDisplayedPeakProperty,
            SelectedStdComponet,
            DetectorDataList,
        }; 
        /// <summary>
        /// Picks which grid layout and which event handlers are used, so it must be set before the
        /// form's Load event fires.
        /// </summary>
        public enum_Usage usage = enum_Usage.SelectedSamples;
        /// <summary>
        /// Bound to the grid as is. The detector mode casts it to DetectorDataList, so in that mode
        /// it must be one.
        /// </summary>
        public Object dataSource = null;
        public SampleRunForm sampleRunForm = null;
        /// <summary>
        /// Stays -1 until ShownEditor fires in detector mode, so a caller that sees OK from that
        /// path can read the chosen row from here.
        /// </summary>
        public int focusedRowHandle = -1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public GenericListForMultiSelectionForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.simpleButton_Cancel = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton_OK = new DevExpress.XtraEditors.SimpleButton();
            this.gridControl_Selection = new DevExpress.XtraGrid.GridControl();
            this.gridView_Selection = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl_Selection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView_Selection)).BeginInit();
            this.SuspendLayout();
            // 
            // simpleButton_Cancel
            // 
            this.simpleButton_Cancel.Location = new System.Drawing.Point(352, 264);
            this.simpleButton_Cancel.Name = "simpleButton_Cancel";
            this.simpleButton_Cancel.Size = new System.Drawing.Size(120, 32);
            this.simpleButton_Cancel.TabIndex = 14;
            this.simpleButton_Cancel.Text = "Cancel";
            this.simpleButton_Cancel.Click += new System.EventHandler(this.simpleButton_Cancel_Click);
            // 
            // simpleButton_OK
            // 
            this.simpleButton_OK.Location = new System.Drawing.Point(184, 264);
            this.simpleButton_OK.Name = "simpleButton_OK";
            this.simpleButton_OK.Size = new System.Drawing.Size(112, 32);
            this.simpleButton_OK.TabIndex = 13;
            this.simpleButton_OK.Text = "OK";
            this.simpleButton_OK.Click += new System.EventHandler(this.simpleButton_OK_Click);
            // 
            // gridControl_Selection
            // 
            this.gridControl_Selection.EmbeddedNavigator.Name = "";
            this.gridControl_Selection.Location = new System.Drawing.Point(8, 8);
            this.gridControl_Selection.MainView = this.gridView_Selection;
            this.gridControl_Selection.Name = "gridControl_Selection";
            this.gridControl_Selection.Size = new System.Drawing.Size(656, 240);
            this.gridControl_Selection.TabIndex = 15;
            this.gridControl_Selection.Text = "gridControl1";
            // 
            // gridView_Selection
            // 
            this.gridView_Selection.GridControl = this.gridControl_Selection;
            this.gridView_Selection.Name = "gridView_Selection";
            this.gridView_Selection.OptionsView.ShowGroupPanel = false;
            // 
            // GenericListForMultiSelectionForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
            this.ClientSize = new System.Drawing.Size(680, 318);
            this.ControlBox = false;
            this.Controls.Add(this.gridControl_Selection);
            this.Controls.Add(this.simpleButton_Cancel);
            this.Controls.Add(this.simpleButton_OK);
            this.Name = "GenericListForMultiSelectionForm";
            this.Text = "GenericListForMultiSelectionForm";
            this.Load += new System.EventHandler(this.GenericListForMultiSelectionForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl_Selection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView_Selection)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        private void GenericListForMultiSelectionForm_Load(object sender, System.EventArgs e)
        {
            DO_Load_gridControl_Selection();
        }

        public void DO_Load_gridControl_Selection()
        {
            // An earlier binding is dropped together with its columns, so the next binding starts
            // with no column settings.
            if (gridControl_Selection.DataSource != null)
            {
                gridView_Selection.Columns.Clear();
                gridControl_Selection.DataSource = null;
            }
            {
                gridControl_Selection.DataSource = dataSource;
                // The view is read back from MainView so that the field refers to the view that is
                // actually bound.
                gridView_Selection = (DevExpress.XtraGrid.Views.Grid.GridView)gridControl_Selection.MainView;
                gridView_Selection.OptionsCustomization.AllowSort = false;
                gridView_Selection.OptionsSelection.MultiSelect = false;
                gridView_Selection.OptionsView.ColumnAutoWidth = false;
                gridView_Selection.OptionsView.ShowGroupPanel = false;

                // The grid creates columns from the data source. Every one is hidden first, and
                // each mode then shows only its own fields in its own order.
                for (int i = 0; i < gridView_Selection.Columns.Count; i++)
                {
                            gridView_Selection.Columns[i].VisibleIndex = -1;
                }

                if (usage == enum_Usage.SelectedDisplayedPeakProperty)
                {
                    // The data source must expose each field name used here. Otherwise the lookup
                    // finds no column and the property access fails.
                    gridView_Selection.Columns["IndexInList_1_Based"].VisibleIndex = 0;
                    gridView_Selection.Columns["IndexInList_1_Based"].Width = 80;
                    gridView_Selection.Columns["IndexInList_1_Based"].Caption = "#";
                    gridView_Selection.Columns["IndexInList_1_Based"].OptionsColumn.AllowEdit = false;

                    gridView_Selection.Columns["PropertyName_PhraseList"].VisibleIndex = 1;
                    gridView_Selection.Columns["PropertyName_PhraseList"].Width = 80;
                    gridView_Selection.Columns["PropertyName_PhraseList"].Caption = "Name";
                    gridView_Selection.Columns["PropertyName_PhraseList"].OptionsColumn.AllowEdit = false;

                    // Selected, TotalCharacters, FractionDigits and Caption keep AllowEdit at its
                    // default, so only these four can be edited in this mode.
                    gridView_Selection.Columns["Selected"].VisibleIndex = 2;
                    gridView_Selection.Columns["Selected"].Width = 80;
                    gridView_Selection.Columns["Selected"].Caption = "Selected";

                    gridView_Selection.Columns["TotalCharacters"].VisibleIndex = 3;
                    gridView_Selection.Columns["TotalCharacters"].Width = 80;
                    gridView_Selection.Columns["TotalCharacters"].Caption = "Total Characters";

                    gridView_Selection.Columns["FractionDigits"].VisibleIndex = 4;
                    gridView_Selection.Columns["FractionDigits"].Width = 80;
                    gridView_Selection.Columns["FractionDigits"].Caption = "Fraction Digits";

                    gridView_Selection.Columns["Caption"].VisibleIndex = 5;
                    gridView_Selection.Columns["Caption"].Width = 80;
                    gridView_Selection.Columns["Caption"].Caption = "Caption";

                    this.Text = "SelectedDisplayed Peak Property";

                    // Handlers are added each time this method runs in this mode.
                    gridView_Selection.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(gridView_Selection_CustomRowCellEdit);
                    gridView_Selection.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(gridView_Selection_ValidatingEditor);

                    repositoryItemComboBox_TotalCharacters = new RepositoryItemComboBox();
                    // Offers whole numbers from 1 to 99. The validator accepts only values from
                    // this same list.
                    for (int i = 1; i < 100; i++)
                    {
                        repositoryItemComboBox_TotalCharacters.Items.Add(i);
                    }

                    repositoryItemComboBox_FractionDigits = new RepositoryItemComboBox();
                    // Offers fraction digits from 1 to 6. A typed value of 7 is rejected in
                    // validation because it is not in the list.
                    for (int i = 1; i < 7; i++)
                    {
                        repositoryItemComboBox_FractionDigits.Items.Add(i);
                    }
                }
                else if (usage == enum_Usage.DetectorDataList)
                {
                    gridView_Selection.Columns["IndexInList_1_Based"].VisibleIndex = 0;
                    gridView_Selection.Columns["IndexInList_1_Based"].Width = 80;
                    gridView_Selection.Columns["IndexInList_1_Based"].Caption = "通道號碼";
                    // In this mode the index column can be edited, so a click can open its editor
                    // and raise ShownEditor, which makes the selection.
                    gridView_Selection.Columns["IndexInList_1_Based"].OptionsColumn.AllowEdit = true;

                    this.Text = "請選擇一個通道";

                    gridView_Selection.ShownEditor += new EventHandler(gridView_Selection_ShownEditor);

                    DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_DetectorList = new RepositoryItemComboBox();
					DetectorDataList tDetectorDataList = (DetectorDataList)dataSource;
                    // Adds the 1-based numbers 1 to Count, so a list of three detectors gives 1, 2
                    // and 3.
                    for (int i = 0; i < tDetectorDataList.Count; i++)
                    {
                        repositoryItemComboBox_DetectorList.Items.Add(i + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the editor only for the two numeric columns and leaves every other column with
        /// its default editor.
        /// </summary>
        private void gridView_Selection_CustomRowCellEdit(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
        {
            if (usage == enum_Usage.SelectedDisplayedPeakProperty == true)
            {
                if (e.Column.FieldName == "TotalCharacters")
                {
                    e.RepositoryItem = repositoryItemComboBox_TotalCharacters;
                }
                else if (e.Column.FieldName == "FractionDigits")
                {
                    e.RepositoryItem = repositoryItemComboBox_FractionDigits;
                }
            }
        }

        private void gridView_Selection_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
        {
            GridView view = sender as GridView;

            if (usage == enum_Usage.SelectedDisplayedPeakProperty)
            {
                DisplayedPeakPropertyList displayedPeakPropertyList = (DisplayedPeakPropertyList)gridControl_Selection.DataSource;

                // A negative handle or one past the list means no real data row is focused, so
                // nothing is checked.
                if (view.FocusedRowHandle < 0 || view.FocusedRowHandle >= displayedPeakPropertyList.Count)
                {
                    return;
                }

                int value;
                // Example: entering "12" parses to 12, which is in the 1–99 list, so it is valid.
                // Entering "0", "100" or "abc" sets the error text and blocks the edit.
                if (view.FocusedColumn.FieldName == "TotalCharacters")
                {
                    // Text that is no whole number, a cleared cell included, is rejected. The value
                    // is converted to int because the items were added as boxed ints and Contains
                    // compares them by Equals.
                    if (int.TryParse(Convert.ToString(e.Value), out value) == false || repositoryItemComboBox_TotalCharacters.Items.Contains(value) == false)
                    {
                        e.ErrorText = "The Total Characters is not supported";
                        e.Valid = false;
                    }
                }
                else if (view.FocusedColumn.FieldName == "FractionDigits")
                {
                    if (int.TryParse(Convert.ToString(e.Value), out value) == false || repositoryItemComboBox_FractionDigits.Items.Contains(value) == false)
                    {
                        e.ErrorText = "The Fraction Digits is not supported";
                        e.Valid = false;
                    }
                }
            }
        }

        private void simpleButton_OK_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult on a form shown with ShowDialog closes it and returns this
            // value to the caller.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void simpleButton_Cancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void gridView_Selection_ShownEditor(object sender, System.EventArgs e)
        {
            // Opening any cell editor counts as choosing that row. The handle is stored before
            // DialogResult is set, so it is already in place when the dialog returns.
            if (usage == enum_Usage.DetectorDataList)
            {
                GridView view = sender as GridView;
                focusedRowHandle = view.FocusedRowHandle;
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }
    }
}
