using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProTitration
{
	/// <summary>
	/// 選擇儀器連接組態設定: which board position and channel each detector of the sequence uses,
	/// and how many detectors there are. The list is edited in a copy; OK writes it to
	/// curSequence.usedDetectorList and pushes it into every sample run.
	/// </summary>
	public class SequenceConfigurations_Form : System.Windows.Forms.Form
	{
		private System.Windows.Forms.DataGridView dataGridView_UsedDetector;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column_Index;
		private System.Windows.Forms.DataGridViewComboBoxColumn Column_PCInterfacePos;
		private System.Windows.Forms.DataGridViewComboBoxColumn Column_Channel;
		private System.Windows.Forms.Button button_Add;
		private System.Windows.Forms.Button button_Remove;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;

		public SequenceForm sequenceForm = null;
		public Used_DeviceList usedDetectorList = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SequenceConfigurations_Form(SequenceForm sequenceForm)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.sequenceForm = sequenceForm;
			this.usedDetectorList = new Used_DeviceList(sequenceForm.curSequence);
			this.usedDetectorList.CopyFrom(sequenceForm.curSequence.usedDetectorList);

			// Board positions 1..number of boards found; position 1 is also where the run falls back to.
			for (int i = 1; i <= Math.Max(1, sequenceForm.mainForm.deviceList.Count); i++)
			{
				this.Column_PCInterfacePos.Items.Add(i);
			}
			Fill_dataGridView_UsedDetector();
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
			this.dataGridView_UsedDetector = new System.Windows.Forms.DataGridView();
			this.Column_Index = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column_PCInterfacePos = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.Column_Channel = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.button_Add = new System.Windows.Forms.Button();
			this.button_Remove = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_UsedDetector)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView_UsedDetector
			// 
			this.dataGridView_UsedDetector.AllowUserToAddRows = false;
			this.dataGridView_UsedDetector.AllowUserToDeleteRows = false;
			this.dataGridView_UsedDetector.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.Column_Index,
				this.Column_PCInterfacePos,
				this.Column_Channel});
			this.dataGridView_UsedDetector.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.dataGridView_UsedDetector.Location = new System.Drawing.Point(8, 8);
			this.dataGridView_UsedDetector.MultiSelect = false;
			this.dataGridView_UsedDetector.Name = "dataGridView_UsedDetector";
			this.dataGridView_UsedDetector.RowHeadersVisible = false;
			this.dataGridView_UsedDetector.Size = new System.Drawing.Size(400, 264);
			this.dataGridView_UsedDetector.TabIndex = 0;
			this.dataGridView_UsedDetector.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_UsedDetector_CellValueChanged);
			this.dataGridView_UsedDetector.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_UsedDetector_DataError);
			// 
			// Column_Index
			// 
			this.Column_Index.HeaderText = "偵檢器";
			this.Column_Index.Name = "Column_Index";
			this.Column_Index.ReadOnly = true;
			this.Column_Index.Width = 100;
			// 
			// Column_PCInterfacePos
			// 
			this.Column_PCInterfacePos.HeaderText = "儀器位置";
			this.Column_PCInterfacePos.Name = "Column_PCInterfacePos";
			this.Column_PCInterfacePos.Width = 140;
			// 
			// Column_Channel
			// 
			this.Column_Channel.HeaderText = "通道";
			this.Column_Channel.Name = "Column_Channel";
			this.Column_Channel.Width = 140;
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
			this.button_OK.Location = new System.Drawing.Point(216, 288);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(88, 32);
			this.button_OK.TabIndex = 3;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.Location = new System.Drawing.Point(320, 288);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(88, 32);
			this.button_Cancel.TabIndex = 4;
			this.button_Cancel.Text = "Cancel";
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// SequenceConfigurations_Form
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
			this.ClientSize = new System.Drawing.Size(416, 336);
			this.ControlBox = false;
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_Remove);
			this.Controls.Add(this.button_Add);
			this.Controls.Add(this.dataGridView_UsedDetector);
			this.Name = "SequenceConfigurations_Form";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "選擇儀器連接組態設定";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_UsedDetector)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// One row per detector. Each channel cell offers what its own Used_Device's channel combo
		/// offers, since that depends on the device type.
		/// </summary>
		private void Fill_dataGridView_UsedDetector()
		{
			this.dataGridView_UsedDetector.Rows.Clear();
			for (int i = 0; i < this.usedDetectorList.Count; i++)
			{
				Used_Device used_Device = this.usedDetectorList[i];
				int rowIndex = this.dataGridView_UsedDetector.Rows.Add(new object[] { used_Device.IndexInList_1_Based, used_Device.PCInterfacePos_1_Based, used_Device.ChannelIndexIn_Device_1_Based });
				DataGridViewComboBoxCell channelCell = (DataGridViewComboBoxCell)this.dataGridView_UsedDetector.Rows[rowIndex].Cells[this.Column_Channel.Index];
				foreach (object item in used_Device.Get_repositoryItemComboBox_ChannelIndexIn_Device_1_Based().Items)
				{
					channelCell.Items.Add(item);
				}
			}
		}

		private void dataGridView_UsedDetector_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= this.usedDetectorList.Count)
				return;
			object value = this.dataGridView_UsedDetector.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
			if (e.ColumnIndex == this.Column_PCInterfacePos.Index)
			{
				this.usedDetectorList[e.RowIndex].PCInterfacePos_1_Based = System.Convert.ToInt32(value);
			}
			else if (e.ColumnIndex == this.Column_Channel.Index)
			{
				this.usedDetectorList[e.RowIndex].ChannelIndexIn_Device_1_Based = System.Convert.ToInt32(value);
			}
		}

		/// <summary>
		/// A stored position or channel that its combo does not offer is shown empty until another
		/// one is chosen.
		/// </summary>
		private void dataGridView_UsedDetector_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
		}

		/// <summary>
		/// A new detector is made as Sequence's constructor makes its six: an MP401 channel on
		/// board position 1.
		/// </summary>
		private void button_Add_Click(object sender, System.EventArgs e)
		{
			Used_Device uDet = new Used_Device(this.usedDetectorList, Device.enum_DeviceType.MP401, MP401.enum_SubType.ch6_24bit, false);
			uDet.PCInterfacePos = 0;
			uDet.ChannelIndexIn_Device = 0;
			uDet.Auto_DoPeakIdentification = false;
			this.usedDetectorList.Add(uDet);
			Fill_dataGridView_UsedDetector();
		}

		/// <summary>
		/// As with sample runs, the last detector is not removed.
		/// </summary>
		private void button_Remove_Click(object sender, System.EventArgs e)
		{
			if (this.dataGridView_UsedDetector.CurrentRow == null || this.usedDetectorList.Count == 1)
				return;
			this.usedDetectorList.Remove(this.usedDetectorList[this.dataGridView_UsedDetector.CurrentRow.Index]);
			Fill_dataGridView_UsedDetector();
		}

		/// <summary>
		/// Every sample run takes the new detector list, which resizes its detectorDataList and sets
		/// each detector's board position and channel.
		/// </summary>
		private void button_OK_Click(object sender, System.EventArgs e)
		{
			this.dataGridView_UsedDetector.EndEdit();
			this.sequenceForm.curSequence.usedDetectorList.CopyFrom(this.usedDetectorList);
			this.sequenceForm.curSequence.CheckToUpdateDetectorDataList_ForAll_SampleRuns();
			// Setting DialogResult on a modal form closes it.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void button_Cancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}
	}
}
