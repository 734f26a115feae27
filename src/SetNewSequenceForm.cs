/*
 * A dialog that collects a sample count, a run count per sample and a maximum titration volume: OK
 * copies the three spin-box values into the public fields and closes with DialogResult.OK, while
 * Cancel closes without touching them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProTitration
{
	/// <summary>
	/// Asked by SequenceForm before it builds a new sequence: how many samples, how many runs per
	/// sample and the maximum titration volume of each sample. Cancel aborts the new sequence.
	/// </summary>
	public class SetNewSequenceForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label_SampleCount;
		private System.Windows.Forms.Label label_SampleRunCount;
		private System.Windows.Forms.Label label_SampleRunTime;
		private System.Windows.Forms.NumericUpDown numericUpDown_SampleCount;
		private System.Windows.Forms.NumericUpDown numericUpDown_SampleRunCount;
		private System.Windows.Forms.NumericUpDown numericUpDown_SampleRunTime;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;

		// Read by SequenceForm after OK.
		public int sampleCount = 1;
		public int sampleRunCount = 1;
		/// <summary>
		/// Holds millilitres, as the third spin box's label shows; 15 matches that box's starting
		/// value, so the field and the box agree before OK.
		/// </summary>
		public float sampleRunTime = 15f;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SetNewSequenceForm(SequenceForm sequenceForm)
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
			this.label_SampleCount = new System.Windows.Forms.Label();
			this.label_SampleRunCount = new System.Windows.Forms.Label();
			this.label_SampleRunTime = new System.Windows.Forms.Label();
			this.numericUpDown_SampleCount = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown_SampleRunCount = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown_SampleRunTime = new System.Windows.Forms.NumericUpDown();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Cancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SampleCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SampleRunCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SampleRunTime)).BeginInit();
			this.SuspendLayout();
			// 
			// label_SampleCount
			// 
			this.label_SampleCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label_SampleCount.Location = new System.Drawing.Point(24, 24);
			this.label_SampleCount.Name = "label_SampleCount";
			this.label_SampleCount.Size = new System.Drawing.Size(200, 24);
			this.label_SampleCount.TabIndex = 0;
			this.label_SampleCount.Text = "樣品數";
			// 
			// label_SampleRunCount
			// 
			this.label_SampleRunCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label_SampleRunCount.Location = new System.Drawing.Point(24, 64);
			this.label_SampleRunCount.Name = "label_SampleRunCount";
			this.label_SampleRunCount.Size = new System.Drawing.Size(200, 24);
			this.label_SampleRunCount.TabIndex = 2;
			this.label_SampleRunCount.Text = "每個樣品的測試數";
			// 
			// label_SampleRunTime
			// 
			this.label_SampleRunTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label_SampleRunTime.Location = new System.Drawing.Point(24, 104);
			this.label_SampleRunTime.Name = "label_SampleRunTime";
			this.label_SampleRunTime.Size = new System.Drawing.Size(200, 24);
			this.label_SampleRunTime.TabIndex = 4;
			this.label_SampleRunTime.Text = "滴定體積上限(mL)";
			// 
			// numericUpDown_SampleCount
			// 
			this.numericUpDown_SampleCount.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.numericUpDown_SampleCount.Location = new System.Drawing.Point(232, 22);
			this.numericUpDown_SampleCount.Maximum = new decimal(999);
			this.numericUpDown_SampleCount.Minimum = new decimal(1);
			this.numericUpDown_SampleCount.Name = "numericUpDown_SampleCount";
			this.numericUpDown_SampleCount.Size = new System.Drawing.Size(120, 27);
			this.numericUpDown_SampleCount.TabIndex = 1;
			this.numericUpDown_SampleCount.Value = new decimal(1);
			// 
			// numericUpDown_SampleRunCount
			// 
			this.numericUpDown_SampleRunCount.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.numericUpDown_SampleRunCount.Location = new System.Drawing.Point(232, 62);
			this.numericUpDown_SampleRunCount.Maximum = new decimal(999);
			this.numericUpDown_SampleRunCount.Minimum = new decimal(1);
			this.numericUpDown_SampleRunCount.Name = "numericUpDown_SampleRunCount";
			this.numericUpDown_SampleRunCount.Size = new System.Drawing.Size(120, 27);
			this.numericUpDown_SampleRunCount.TabIndex = 3;
			this.numericUpDown_SampleRunCount.Value = new decimal(1);
			// 
			// numericUpDown_SampleRunTime
			// 
			this.numericUpDown_SampleRunTime.DecimalPlaces = 1;
			this.numericUpDown_SampleRunTime.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.numericUpDown_SampleRunTime.Location = new System.Drawing.Point(232, 102);
			this.numericUpDown_SampleRunTime.Maximum = new decimal(200);
			this.numericUpDown_SampleRunTime.Name = "numericUpDown_SampleRunTime";
			this.numericUpDown_SampleRunTime.Size = new System.Drawing.Size(120, 27);
			this.numericUpDown_SampleRunTime.TabIndex = 5;
			this.numericUpDown_SampleRunTime.Value = new decimal(15);
			// 
			// button_OK
			// 
			this.button_OK.Location = new System.Drawing.Point(88, 152);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(112, 32);
			this.button_OK.TabIndex = 6;
			this.button_OK.Text = "OK";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_Cancel
			// 
			this.button_Cancel.Location = new System.Drawing.Point(232, 152);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(112, 32);
			this.button_Cancel.TabIndex = 7;
			this.button_Cancel.Text = "Cancel";
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// SetNewSequenceForm
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
			this.CancelButton = this.button_Cancel;
			this.ClientSize = new System.Drawing.Size(384, 204);
			this.ControlBox = false;
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.numericUpDown_SampleRunTime);
			this.Controls.Add(this.label_SampleRunTime);
			this.Controls.Add(this.numericUpDown_SampleRunCount);
			this.Controls.Add(this.label_SampleRunCount);
			this.Controls.Add(this.numericUpDown_SampleCount);
			this.Controls.Add(this.label_SampleCount);
			this.Name = "SetNewSequenceForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "新增批次序列";
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SampleCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SampleRunCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SampleRunTime)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The spin boxes already keep the counts at 1 or more and the volume within 0..200 mL.
		/// </summary>
		private void button_OK_Click(object sender, System.EventArgs e)
		{
			// The count boxes show no decimal places, so these casts lose nothing.
			this.sampleCount = (int)this.numericUpDown_SampleCount.Value;
			this.sampleRunCount = (int)this.numericUpDown_SampleRunCount.Value;
			// The volume has one decimal place; for example, 12.3 becomes the nearest float, about
			// 12.3.
			this.sampleRunTime = (float)this.numericUpDown_SampleRunTime.Value;
			// Setting DialogResult ends a ShowDialog call with this result.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void button_Cancel_Click(object sender, System.EventArgs e)
		{
			// The fields keep their defaults, so a caller must check the result before reading
			// them.
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}
	}
}
