using System;
using System.Windows.Forms;

namespace TR131_mc
{
	/// <summary>
	/// Script 2 form: waits while the RF devices are searched, or while the physical effect runs
	/// (HomeForm.iSubScreen says which); its Stop button closes it.
	/// </summary>
	public class Scr2Form : Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lbl1Scr2;
		private System.Windows.Forms.Button btnStopScr2;
		private RFMediaCoupler rfmc = new RFMediaCoupler();

		/// <summary>
		/// Constructor
		/// </summary>
		public Scr2Form()
		{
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
			this.lbl1Scr2 = new System.Windows.Forms.Label();
			this.btnStopScr2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbl1Scr2
			// 
			this.lbl1Scr2.Location = new System.Drawing.Point(12, 12);
			this.lbl1Scr2.Name = "lbl1Scr2";
			this.lbl1Scr2.Size = new System.Drawing.Size(300, 40);
			this.lbl1Scr2.TabIndex = 0;
			this.lbl1Scr2.Text = "label1";
			// 
			// btnStopScr2
			// 
			this.btnStopScr2.Location = new System.Drawing.Point(237, 60);
			this.btnStopScr2.Name = "btnStopScr2";
			this.btnStopScr2.Size = new System.Drawing.Size(75, 23);
			this.btnStopScr2.TabIndex = 1;
			this.btnStopScr2.Text = "Stop";
			this.btnStopScr2.UseVisualStyleBackColor = true;
			this.btnStopScr2.Click += new System.EventHandler(this.btnStopScr2_Click);
			// 
			// Scr2Form
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(324, 95);
			this.ControlBox = false;
			this.Controls.Add(this.btnStopScr2);
			this.Controls.Add(this.lbl1Scr2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Scr2Form";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Scr2Form";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Load event handler: title and message of the running job
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void OnLoad(object sender, EventArgs e)
		{
			if (HomeForm.iSubScreen == Globals.TypeScreen.BIDIR_PHY_EFFECT)
			{
				this.Text = rfmc.GetTextFromLabel("Title_effect");
				lbl1Scr2.Text = rfmc.GetTextFromLabel("Msg_effect");
			}
			else
			{
				this.Text = rfmc.GetTextFromLabel("Title_wop");
				lbl1Scr2.Text = rfmc.GetTextFromLabel("Msg_wop");
			}
			btnStopScr2.Text = rfmc.GetTextFromLabel("Btn_stop");
		}

		/// <summary>
		/// Stop click event hook
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void btnStopScr2_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
