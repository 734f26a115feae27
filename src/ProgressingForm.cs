using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProTitration
{
	/// <summary>
	/// Modeless count-down window ("請確認電極位置", "n 秒後開始滴定" ...). Its callers create, show,
	/// update and dispose it on worker threads that pump no messages, so every update repaints at
	/// once instead of waiting for a message loop.
	/// </summary>
	public class ProgressingForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar progressBar_Progressing;
		private System.Windows.Forms.Label label_Progressing;

		// Set after Show(), so it is read on every update.
		public int totalCount = 0;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ProgressingForm()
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
			this.progressBar_Progressing = new System.Windows.Forms.ProgressBar();
			this.label_Progressing = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progressBar_Progressing
			// 
			this.progressBar_Progressing.Location = new System.Drawing.Point(16, 16);
			this.progressBar_Progressing.Name = "progressBar_Progressing";
			this.progressBar_Progressing.Size = new System.Drawing.Size(368, 24);
			this.progressBar_Progressing.TabIndex = 0;
			// 
			// label_Progressing
			// 
			this.label_Progressing.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label_Progressing.Location = new System.Drawing.Point(16, 48);
			this.label_Progressing.Name = "label_Progressing";
			this.label_Progressing.Size = new System.Drawing.Size(368, 24);
			this.label_Progressing.TabIndex = 1;
			this.label_Progressing.Text = "0 / 0";
			this.label_Progressing.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ProgressingForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
			this.ClientSize = new System.Drawing.Size(400, 86);
			this.ControlBox = false;
			this.Controls.Add(this.label_Progressing);
			this.Controls.Add(this.progressBar_Progressing);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ProgressingForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "處理中";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows count of totalCount. Callers count past the total (10 s against a 0..60 s delay)
		/// and the total may be 0, so both are clamped. The window and any new Text are painted
		/// before returning, and the calling thread's pending window messages are handled, since
		/// the caller sleeps between updates without a message loop.
		/// </summary>
		public void UpdateProgressingControls(int count)
		{
			int total = Math.Max(totalCount, 0);
			int done = Math.Max(0, Math.Min(count, total));

			this.progressBar_Progressing.Maximum = Math.Max(total, 1);
			this.progressBar_Progressing.Value = done;
			this.label_Progressing.Text = done.ToString() + " / " + total.ToString();

			this.Refresh();
			Application.DoEvents();
		}
	}
}
