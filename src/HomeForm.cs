using System;
using System.Windows.Forms;

namespace TR131_mc
{
	/// <summary>
	/// Main window of the plug-in: the RF devices of the project, the tools on them, and the event
	/// panel.
	/// </summary>
	public class HomeForm : Form
	{
		/// <summary>
		/// The job that Scr1Form runs, read by Scr2Form for its texts.
		/// </summary>
		internal static Globals.TypeScreen iSubScreen;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripButton toolStripButton1;
		private System.Windows.Forms.ToolStripButton toolStripButton2;
		private System.Windows.Forms.ToolStripButton toolStripButton3;
		private System.Windows.Forms.ToolStripButton toolStripButton4;
		private System.Windows.Forms.ToolStripButton toolStripButton5;
		private System.Windows.Forms.ListView listDevices;
		private System.Windows.Forms.ListView listEvents;
		private RFMediaCoupler rfmc = new RFMediaCoupler();

		/// <summary>
		/// Constructor: the event list becomes TheDevice's event panel.
		/// </summary>
		public HomeForm()
		{
			InitializeComponent();
			TheDevice.Instance().EvtViewer = new InfoPanel(listEvents);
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
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
			this.listDevices = new System.Windows.Forms.ListView();
			this.listEvents = new System.Windows.Forms.ListView();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripButton3,
            this.toolStripButton4,
            this.toolStripButton5});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(600, 25);
			this.toolStrip.TabIndex = 0;
			this.toolStrip.Text = "toolStrip";
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Text = "toolStripButton1";
			this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Text = "toolStripButton2";
			this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
			// 
			// toolStripButton3
			// 
			this.toolStripButton3.Name = "toolStripButton3";
			this.toolStripButton3.Text = "toolStripButton3";
			this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
			// 
			// toolStripButton4
			// 
			this.toolStripButton4.Name = "toolStripButton4";
			this.toolStripButton4.Text = "toolStripButton4";
			this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
			// 
			// toolStripButton5
			// 
			this.toolStripButton5.Name = "toolStripButton5";
			this.toolStripButton5.Text = "toolStripButton5";
			this.toolStripButton5.Click += new System.EventHandler(this.toolStripButton5_Click);
			// 
			// listDevices
			// 
			this.listDevices.FullRowSelect = true;
			this.listDevices.GridLines = true;
			this.listDevices.Location = new System.Drawing.Point(12, 32);
			this.listDevices.MultiSelect = false;
			this.listDevices.Name = "listDevices";
			this.listDevices.Size = new System.Drawing.Size(576, 200);
			this.listDevices.TabIndex = 1;
			this.listDevices.UseCompatibleStateImageBehavior = false;
			this.listDevices.View = System.Windows.Forms.View.Details;
			// 
			// listEvents
			// 
			this.listEvents.Location = new System.Drawing.Point(12, 240);
			this.listEvents.Name = "listEvents";
			this.listEvents.Size = new System.Drawing.Size(576, 150);
			this.listEvents.TabIndex = 2;
			this.listEvents.UseCompatibleStateImageBehavior = false;
			// 
			// HomeForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(600, 402);
			this.Controls.Add(this.listEvents);
			this.Controls.Add(this.listDevices);
			this.Controls.Add(this.toolStrip);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "HomeForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "HomeForm";
			this.Load += new System.EventHandler(this.OnLoad);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Load event handler
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void OnLoad(object sender, EventArgs e)
		{
			this.Text = rfmc.GetTextFromLabel("Title_home");
			toolStripButton1.Text = rfmc.GetTextFromLabel("Btn_devlist_home");
			toolStripButton2.Text = rfmc.GetTextFromLabel("Btn_export_home");
			toolStripButton3.Text = rfmc.GetTextFromLabel("Btn_export_mc_home");
			toolStripButton4.Text = rfmc.GetTextFromLabel("Btn_import_home");
			toolStripButton5.Text = rfmc.GetTextFromLabel("Btn_savelog_home");
			listDevices.Columns.Add(rfmc.GetTextFromLabel("IndivAddr"), 100, HorizontalAlignment.Left);
			listDevices.Columns.Add(rfmc.GetTextFromLabel("OrderNum"), 100, HorizontalAlignment.Left);
			listDevices.Columns.Add(rfmc.GetTextFromLabel("Name"), 220, HorizontalAlignment.Left);
			listDevices.Columns.Add(rfmc.GetTextFromLabel("SerialNum"), 130, HorizontalAlignment.Left);
			UpdateLV();
			TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Started"), messageStyle.INFO);
		}

		/// <summary>
		/// Lists the RF devices of the project
		/// </summary>
		private void UpdateLV()
		{
			listDevices.Items.Clear();
			foreach (ETSDevice ed in ETSDevices.Instance().Devices.Values)
			{
				listDevices.Items.Add(new ListViewItem(new string[] { ed.IA, ed.Order, ed.Name, ed.SN }));
			}
		}

		/// <summary>
		/// Button1 click event hook: Scr1Form for the chosen device
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			if (listDevices.SelectedItems.Count == 0)
			{
				TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Select_device"), messageStyle.ERROR);
				return;
			}
			ETSDevice ed = ETSDevices.Instance().GetByIA(listDevices.SelectedItems[0].Text);
			Scr1Form.sDevRef = ed.Order;
			Scr1Form.sDevName = ed.Name;
			Scr1Form.sDevIA = ed.IA;
			Scr1Form.sDevAP = ed.APVer.ToString("X2");
			Scr1Form.sDevType = ed.DevType;
			Scr1Form.sDirType = ed.RFDirType;
			Scr1Form.sIO = ed.IO;
			TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Title_scr1") + " : " + ed.IA + " - " + ed.Order + ", " + ed.Name, messageStyle.INFO);
			using (Scr1Form dlgScr1 = new Scr1Form())
			{
				dlgScr1.ShowDialog(this);
			}
			UpdateLV();
		}

		/// <summary>
		/// Button2 click event hook: exports the project
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void toolStripButton2_Click(object sender, EventArgs e)
		{
			Export(false);
		}

		/// <summary>
		/// Button3 click event hook: exports the coupler
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void toolStripButton3_Click(object sender, EventArgs e)
		{
			Export(true);
		}

		/// <summary>
		/// Button4 click event hook: imports the coupler's values
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void toolStripButton4_Click(object sender, EventArgs e)
		{
			string sFile = AskFile(new OpenFileDialog(), "XML file (*.xml)|*.xml");
			if (sFile != null && Run("Import", delegate
				{
					using (DataImport di = new DataImport(sFile))
					{
						di.Import();
					}
				}))
			{
				TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Import_done") + " " + sFile, messageStyle.SUCCESS);
			}
		}

		/// <summary>
		/// Button5 click event hook: saves the event list
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void toolStripButton5_Click(object sender, EventArgs e)
		{
			string sFile = AskFile(new SaveFileDialog(), "Text file (*.txt)|*.txt");
			if (sFile != null && Run("Save events", delegate { TheDevice.Instance().EvtViewer.SaveInFile(sFile); }))
			{
				TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Log_saved") + " " + sFile, messageStyle.SUCCESS);
			}
		}

		private void Export(bool bOnlyCoupler)
		{
			string sFile = AskFile(new SaveFileDialog(), "XML file (*.xml)|*.xml");
			if (sFile != null && Run("Export", delegate
				{
					using (DataExport de = new DataExport(sFile))
					{
						de.Export(bOnlyCoupler);
					}
				}))
			{
				TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Export_done") + " " + sFile, messageStyle.SUCCESS);
			}
		}

		/// <summary>
		/// The file chosen in the dialog, null on Cancel
		/// </summary>
		private string AskFile(FileDialog dlgFile, string sFilter)
		{
			dlgFile.Filter = sFilter;
			string sFile = (dlgFile.ShowDialog(this) == DialogResult.OK) ? dlgFile.FileName : null;
			dlgFile.Dispose();
			return sFile;
		}

		/// <summary>
		/// Runs a file job; its error goes to the log
		/// </summary>
		private bool Run(string sName, MethodInvoker job)
		{
			try
			{
				job();
				return true;
			}
			catch (Exception ex)
			{
				TheDevice.Instance().LogFile.ErrorManagement(sName + " >>" + ex.Message);
				return false;
			}
		}
	}
}
