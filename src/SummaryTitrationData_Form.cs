using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProTitration
{
	/// <summary>
	/// 定量數據結果摘要報表: every detector result of every run of a sequence, in the columns of
	/// the text report DetectorDataList.ExportRawData_Txt, which the 匯出 button writes. The rows
	/// are copies of values from released runs, so the grid is read-only.
	/// </summary>
	public class SummaryTitrationData_Form : System.Windows.Forms.Form
	{
		private System.Windows.Forms.DataGridView dataGridView_SummaryTitrationData;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_Sample;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_Index;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_Name;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_PH_Original;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_EndPointTitrationVolume;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_Assay;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_RunDateTime;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_EndPointDetected;
		private System.Windows.Forms.Button button_ExportTxt;
		private System.Windows.Forms.Button button_Close;

		public MainForm mainForm = null;
		// Null when the sequence window has no sequence; the grid then stays empty.
		public DetectorDataList collectedDetectorDataList = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SummaryTitrationData_Form(Sequence sequence, MainForm mainForm)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.mainForm = mainForm;
			if (sequence == null)
				return;
			this.collectedDetectorDataList = sequence.GetCollectedDetectorDataList();
			// Rounded as in the text report.
			for (int i = 0; i < this.collectedDetectorDataList.Count; i++)
			{
				DetectorData detectorData = this.collectedDetectorDataList[i];
				this.dataGridView_SummaryTitrationData.Rows.Add(new object[] {
					detectorData.IndexInList_1_Based_Sample,
					detectorData.IndexInList_1_Based_SummaryTitrationData,
					detectorData.Name,
					Math.Round(detectorData.PH_Original, 1),
					Math.Round(detectorData.EndPointTitrationVolume, 1),
					Math.Round(detectorData.Assay, 2),
					detectorData.RunDateTime,
					detectorData.EndPointDetected});
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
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
			this.dataGridView_SummaryTitrationData = new System.Windows.Forms.DataGridView();
			this.Column_Sample = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_Index = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_PH_Original = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_EndPointTitrationVolume = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_Assay = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_RunDateTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_EndPointDetected = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.button_ExportTxt = new System.Windows.Forms.Button();
			this.button_Close = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_SummaryTitrationData)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView_SummaryTitrationData
			// 
			this.dataGridView_SummaryTitrationData.AllowUserToAddRows = false;
			this.dataGridView_SummaryTitrationData.AllowUserToDeleteRows = false;
			this.dataGridView_SummaryTitrationData.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.Column_Sample,
				this.Column_Index,
				this.Column_Name,
				this.Column_PH_Original,
				this.Column_EndPointTitrationVolume,
				this.Column_Assay,
				this.Column_RunDateTime,
				this.Column_EndPointDetected});
			this.dataGridView_SummaryTitrationData.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.dataGridView_SummaryTitrationData.Location = new System.Drawing.Point(8, 8);
			this.dataGridView_SummaryTitrationData.Name = "dataGridView_SummaryTitrationData";
			this.dataGridView_SummaryTitrationData.ReadOnly = true;
			this.dataGridView_SummaryTitrationData.RowHeadersVisible = false;
			this.dataGridView_SummaryTitrationData.Size = new System.Drawing.Size(976, 456);
			this.dataGridView_SummaryTitrationData.TabIndex = 0;
			// 
			// Column_Sample
			// 
			this.Column_Sample.HeaderText = "批次";
			this.Column_Sample.Name = "Column_Sample";
			this.Column_Sample.Width = 70;
			// 
			// Column_Index
			// 
			this.Column_Index.HeaderText = "序號";
			this.Column_Index.Name = "Column_Index";
			this.Column_Index.Width = 70;
			// 
			// Column_Name
			// 
			this.Column_Name.HeaderText = "名稱";
			this.Column_Name.Name = "Column_Name";
			this.Column_Name.Width = 140;
			// 
			// Column_PH_Original
			// 
			this.Column_PH_Original.HeaderText = "原PH";
			this.Column_PH_Original.Name = "Column_PH_Original";
			this.Column_PH_Original.Width = 80;
			// 
			// Column_EndPointTitrationVolume
			// 
			this.Column_EndPointTitrationVolume.HeaderText = "當量點體積";
			this.Column_EndPointTitrationVolume.Name = "Column_EndPointTitrationVolume";
			this.Column_EndPointTitrationVolume.Width = 120;
			// 
			// Column_Assay
			// 
			this.Column_Assay.HeaderText = "定量結果%";
			this.Column_Assay.Name = "Column_Assay";
			this.Column_Assay.Width = 120;
			// 
			// Column_RunDateTime
			// 
			this.Column_RunDateTime.HeaderText = "日期時間";
			this.Column_RunDateTime.Name = "Column_RunDateTime";
			this.Column_RunDateTime.Width = 230;
			// 
			// Column_EndPointDetected
			// 
			this.Column_EndPointDetected.HeaderText = "有當量點";
			this.Column_EndPointDetected.Name = "Column_EndPointDetected";
			this.Column_EndPointDetected.Width = 100;
			// 
			// button_ExportTxt
			// 
			this.button_ExportTxt.Location = new System.Drawing.Point(8, 480);
			this.button_ExportTxt.Name = "button_ExportTxt";
			this.button_ExportTxt.Size = new System.Drawing.Size(200, 32);
			this.button_ExportTxt.TabIndex = 1;
			this.button_ExportTxt.Text = "匯出報表(文字檔)";
			this.button_ExportTxt.Click += new System.EventHandler(this.button_ExportTxt_Click);
			// 
			// button_Close
			// 
			this.button_Close.Location = new System.Drawing.Point(864, 480);
			this.button_Close.Name = "button_Close";
			this.button_Close.Size = new System.Drawing.Size(120, 32);
			this.button_Close.TabIndex = 2;
			this.button_Close.Text = "關閉";
			this.button_Close.Click += new System.EventHandler(this.button_Close_Click);
			// 
			// SummaryTitrationData_Form
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
			this.ClientSize = new System.Drawing.Size(992, 528);
			this.Controls.Add(this.button_Close);
			this.Controls.Add(this.button_ExportTxt);
			this.Controls.Add(this.dataGridView_SummaryTitrationData);
			this.Name = "SummaryTitrationData_Form";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "定量數據結果摘要報表";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_SummaryTitrationData)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Writes the report of the same rows with ExportRawData_Txt to a text file the user names.
		/// </summary>
		private void button_ExportTxt_Click(object sender, System.EventArgs e)
		{
			if (this.collectedDetectorDataList == null)
			{
				MessageBox.Show("無樣品序列 ");
				return;
			}
			SaveFileDialog fdlg = new SaveFileDialog();
			fdlg.DefaultExt = "txt";
			fdlg.Filter = "Text files (*.txt)|*.txt";
			fdlg.InitialDirectory = this.mainForm.systemDirectory + "\\" + "ExportedRawDataFiles_TXT";
			if (fdlg.ShowDialog(this) != DialogResult.OK)
			{
				fdlg.Dispose();
				return;
			}
			this.collectedDetectorDataList.ExportRawData_Txt(fdlg.FileName);
			fdlg.Dispose();
		}

		private void button_Close_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
