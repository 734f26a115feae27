/*
 * Shows a fixed information dialog of labels and a hyperlink editor. The control box is hidden, so
 * the OK button, which closes the form, is the on-screen way to dismiss it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraEditors.Repository;

using System.Timers;


namespace ProTitration {
	/// <summary>
	/// Summary description for AboutProTitration.
	/// </summary>
	public class AboutProTitration : System.Windows.Forms.Form {
		private DevExpress.XtraEditors.SimpleButton simpleButton_OK;
		private System.Windows.Forms.Label label_1;
		private System.Windows.Forms.Label label_2;
		private System.Windows.Forms.Label label_3;
		private System.Windows.Forms.Label label_4;
		/// <summary>
		/// Holds a fixed EditValue set in InitializeComponent; nothing else in this class reads or
		/// changes it.
		/// </summary>
		private DevExpress.XtraEditors.HyperLinkEdit hyperLinkEdit1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private void InitializeComponent() {
            this.label_1 = new System.Windows.Forms.Label();
            this.label_2 = new System.Windows.Forms.Label();
            this.label_3 = new System.Windows.Forms.Label();
            this.label_4 = new System.Windows.Forms.Label();
            this.simpleButton_OK = new DevExpress.XtraEditors.SimpleButton();
            this.hyperLinkEdit1 = new DevExpress.XtraEditors.HyperLinkEdit();
            ((System.ComponentModel.ISupportInitialize)(this.hyperLinkEdit1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // label_1
            // 
            this.label_1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.749999F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_1.Location = new System.Drawing.Point(37, 30);
            this.label_1.Name = "label_1";
            this.label_1.Size = new System.Drawing.Size(251, 20);
            this.label_1.TabIndex = 0;
            this.label_1.Text = "                      ProTitration (1.0)";
            // 
            // label_2
            // 
            this.label_2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.749999F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_2.Location = new System.Drawing.Point(37, 70);
            this.label_2.Name = "label_2";
            this.label_2.Size = new System.Drawing.Size(251, 20);
            this.label_2.TabIndex = 1;
            this.label_2.Text = "                   (C) 2009 - 2020";
            // 
            // label_3
            // 
            this.label_3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.749999F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_3.Location = new System.Drawing.Point(37, 110);
            this.label_3.Name = "label_3";
            this.label_3.Size = new System.Drawing.Size(251, 20);
            this.label_3.TabIndex = 2;
            this.label_3.Text = "                       作者:  Jan Example";
            // 
            // label_4
            // 
            this.label_4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.749999F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label_4.Location = new System.Drawing.Point(120, 150);
            this.label_4.Name = "label_4";
            this.label_4.Size = new System.Drawing.Size(251, 20);
            this.label_4.TabIndex = 3;
            this.label_4.Text = "示範儀器科技公司   版權所有";
            // 
            // simpleButton_OK
            // 
            this.simpleButton_OK.Location = new System.Drawing.Point(240, 288);
            this.simpleButton_OK.Name = "simpleButton_OK";
            this.simpleButton_OK.Size = new System.Drawing.Size(66, 20);
            this.simpleButton_OK.TabIndex = 7;
            this.simpleButton_OK.Text = "OK";
            this.simpleButton_OK.Click += new System.EventHandler(this.simpleButton_OK_Click);
            // 
            // hyperLinkEdit1
            // 
            this.hyperLinkEdit1.EditValue = "                 http://www.titration-lab.example";
            this.hyperLinkEdit1.Location = new System.Drawing.Point(40, 200);
            this.hyperLinkEdit1.Name = "hyperLinkEdit1";
            this.hyperLinkEdit1.Size = new System.Drawing.Size(232, 21);
            this.hyperLinkEdit1.TabIndex = 10;
            // 
            // AboutProTitration
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
            this.ClientSize = new System.Drawing.Size(512, 342);
            this.ControlBox = false;
            this.Controls.Add(this.hyperLinkEdit1);
            this.Controls.Add(this.simpleButton_OK);
            this.Controls.Add(this.label_4);
            this.Controls.Add(this.label_3);
            this.Controls.Add(this.label_2);
            this.Controls.Add(this.label_1);
            this.Name = "AboutProTitration";
            this.Text = "關於 ProTitration";
            this.Load += new System.EventHandler(this.AboutProTitration_Load);
            ((System.ComponentModel.ISupportInitialize)(this.hyperLinkEdit1.Properties)).EndInit();
            this.ResumeLayout(false);

		} // InitializeComponent()

		public AboutProTitration() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		} // AboutProTitration()

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		} // Dispose()

		/// <summary>
		/// Attached to Load in InitializeComponent but has an empty body, so loading the form does
		/// nothing beyond the designer setup.
		/// </summary>
		private void AboutProTitration_Load(object sender, System.EventArgs e) {
		} // method

		/// <summary>
		/// Close is used here rather than setting DialogResult, so a caller using ShowDialog gets
		/// the Cancel result that a modal form returns when it is closed.
		/// </summary>
		private void simpleButton_OK_Click(object sender, System.EventArgs e) {
			this.Close();
		} // method
	} // class
} // namespace
