using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProTitration
{
	/// <summary>
	/// 動態滴定速度表: edits the pH / motor speed rows of a MoterSpeedList. The rows are edited in a
	/// copy, which OK writes back with CopyFrom; Cancel leaves the given list as it was.
	/// </summary>
	public class MoterSpeedList_Form : System.Windows.Forms.Form
	{
		private System.Windows.Forms.DataGridView dataGridView_MoterSpeed;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_Index;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_PH;
		private System.Windows.Forms.DataGridViewComboBoxColumn Column_Speed;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_FlowRate;
		private System.Windows.Forms.Button button_Add;
		private System.Windows.Forms.Button button_Remove;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;

		public MoterSpeedList moterSpeedList = null;
		public MoterSpeedList tmpMoterSpeedList = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MoterSpeedList_Form(MoterSpeedList moterSpeedList)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.moterSpeedList = moterSpeedList;
			// The copy keeps the original parent, so FlowRate still finds the CalibrationData.
			this.tmpMoterSpeedList = new MoterSpeedList(moterSpeedList.parent);
			this.tmpMoterSpeedList.CopyFrom(moterSpeedList);
			Fill_dataGridView_MoterSpeed();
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
			this.dataGridView_MoterSpeed = new System.Windows.Forms.DataGridView();
			this.Column_Index = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_PH = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_Speed = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.Column_FlowRate = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.button_Add = new System.Windows.Forms.Button();
			this.button_Remove = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_MoterSpeed)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView_MoterSpeed
			// 
			this.dataGridView_MoterSpeed.AllowUserToAddRows = false;
			this.dataGridView_MoterSpeed.AllowUserToDeleteRows = false;
			this.dataGridView_MoterSpeed.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.Column_Index,
				this.Column_PH,
				this.Column_Speed,
				this.Column_FlowRate});
			this.dataGridView_MoterSpeed.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.dataGridView_MoterSpeed.Location = new System.Drawing.Point(8, 8);
			this.dataGridView_MoterSpeed.MultiSelect = false;
			this.dataGridView_MoterSpeed.Name = "dataGridView_MoterSpeed";
			this.dataGridView_MoterSpeed.RowHeadersVisible = false;
			this.dataGridView_MoterSpeed.Size = new System.Drawing.Size(496, 264);
			this.dataGridView_MoterSpeed.TabIndex = 0;
			this.dataGridView_MoterSpeed.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView_MoterSpeed_CellValidating);
			this.dataGridView_MoterSpeed.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_MoterSpeed_CellValueChanged);
			this.dataGridView_MoterSpeed.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_MoterSpeed_DataError);
			// 
			// Column_Index
			// 
			this.Column_Index.HeaderText = "#";
			this.Column_Index.Name = "Column_Index";
			this.Column_Index.ReadOnly = true;
			this.Column_Index.Width = 60;
			// 
			// Column_PH
			// 
			this.Column_PH.HeaderText = "pH值";
			this.Column_PH.Name = "Column_PH";
			this.Column_PH.Width = 120;
			// 
			// Column_Speed
			// 
			this.Column_Speed.HeaderText = "滴定馬達速度";
			this.Column_Speed.Items.AddRange(new object[] {
				1F,
				5F,
				10F,
				25F,
				50F,
				100F});
			this.Column_Speed.Name = "Column_Speed";
			this.Column_Speed.Width = 140;
			// 
			// Column_FlowRate
			// 
			this.Column_FlowRate.HeaderText = "流率(mL/min)";
			this.Column_FlowRate.Name = "Column_FlowRate";
			this.Column_FlowRate.ReadOnly = true;
			this.Column_FlowRate.Width = 150;
			// 
			// button_Add
			// 
			this.button_Add.Location = new System.Drawing.Point(8, 288);
			this.button_Add.Name = "button_Add";
			this.button_Add.Size = new System.Drawing.Size(88, 32);
			this.button_Add.TabIndex = 1;
			this.button_Add.Text = "新增";
			this.button_Add.Click += new System.EventHandler(this.button_Add_Click);
			// 
			// button_Remove
			// 
			this.button_Remove.Location = new System.Drawing.Point(104, 288);
			this.button_Remove.Name = "button_Remove";
			this.button_Remove.Size = new System.Drawing.Size(88, 32);
			this.button_Remove.TabIndex = 2;
			this.button_Remove.Text = "刪除";
			this.button_Remove.Click += new System.EventHandler(this.button_Remove_Click);
			// 
			// button_OK
			// 
			this.button_OK.Location = new System.Drawing.Point(296, 288);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(96, 32);
			this.button_OK.TabIndex = 3;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.Location = new System.Drawing.Point(408, 288);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(96, 32);
			this.button_Cancel.TabIndex = 4;
			this.button_Cancel.Text = "Cancel";
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// MoterSpeedList_Form
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
			this.ClientSize = new System.Drawing.Size(512, 336);
			this.ControlBox = false;
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Remove);
			this.Controls.Add(this.button_Add);
			this.Controls.Add(this.dataGridView_MoterSpeed);
			this.Name = "MoterSpeedList_Form";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "動態滴定速度表";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_MoterSpeed)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// One grid row per MoterSpeed of the copy, in list order (the first row's pH decides the
		/// titration direction). The pH goes in as text: the grid parses an edited cell with its value's
		/// type, so a float cell would refuse "abc" itself (DataError) before CellValidating checks it.
		/// </summary>
		private void Fill_dataGridView_MoterSpeed()
		{
			this.dataGridView_MoterSpeed.Rows.Clear();
			for (int i = 0; i < this.tmpMoterSpeedList.Count; i++)
			{
				MoterSpeed moterSpeed = this.tmpMoterSpeedList[i];
				this.dataGridView_MoterSpeed.Rows.Add(new object[] { moterSpeed.IndexInList_1_Based, moterSpeed.PH.ToString(), moterSpeed.Speed, moterSpeed.FlowRate });
			}
		}

		private void dataGridView_MoterSpeed_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (e.ColumnIndex != this.Column_PH.Index)
				return;
			try
			{
				System.Convert.ToSingle(e.FormattedValue);
			}
			catch
			{
				MessageBox.Show("請輸入數值");
				e.Cancel = true;
			}
		}

		/// <summary>
		/// A committed pH or speed goes into the copy at once; a new speed also refreshes the
		/// read-only flow rate of its row.
		/// </summary>
		private void dataGridView_MoterSpeed_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= this.tmpMoterSpeedList.Count)
				return;
			MoterSpeed moterSpeed = this.tmpMoterSpeedList[e.RowIndex];
			DataGridViewRow row = this.dataGridView_MoterSpeed.Rows[e.RowIndex];
			if (e.ColumnIndex == this.Column_PH.Index)
			{
				moterSpeed.PH = System.Convert.ToSingle(row.Cells[e.ColumnIndex].Value);
			}
			else if (e.ColumnIndex == this.Column_Speed.Index)
			{
				moterSpeed.Speed = System.Convert.ToSingle(row.Cells[e.ColumnIndex].Value);
				row.Cells[this.Column_FlowRate.Index].Value = moterSpeed.FlowRate;
			}
		}

		/// <summary>
		/// A speed outside 1/5/10/25/50/100 (-1 in a new row) has no combo item and is shown empty
		/// until one is chosen; OK refuses it.
		/// </summary>
		private void dataGridView_MoterSpeed_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
		}

		private void button_Add_Click(object sender, System.EventArgs e)
		{
			this.tmpMoterSpeedList.Add(new MoterSpeed(this.tmpMoterSpeedList));
			Fill_dataGridView_MoterSpeed();
		}

		private void button_Remove_Click(object sender, System.EventArgs e)
		{
			if (this.dataGridView_MoterSpeed.CurrentRow == null)
				return;
			this.tmpMoterSpeedList.Remove(this.tmpMoterSpeedList[this.dataGridView_MoterSpeed.CurrentRow.Index]);
			Fill_dataGridView_MoterSpeed();
		}

		private void button_OK_Click(object sender, System.EventArgs e)
		{
			if (!this.dataGridView_MoterSpeed.EndEdit())
				return;
			for (int i = 0; i < this.tmpMoterSpeedList.Count; i++)
			{
				if (!this.Column_Speed.Items.Contains(this.tmpMoterSpeedList[i].speed))
				{
					MessageBox.Show("第 " + (i + 1) + " 列的滴定馬達速度須為 1, 5, 10, 25, 50 或 100");
					return;
				}
			}
			this.moterSpeedList.CopyFrom(this.tmpMoterSpeedList);
			// Setting DialogResult on a modal form closes it.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void button_Cancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}
	}
}
