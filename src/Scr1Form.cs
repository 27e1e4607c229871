/*
 * Lists the RF devices found by a scan and lets the user bind one of them to the device described
 * by the static sDev* fields, sDirType and sIO. The scan button starts DoDialog on a second
 * thread, which shows a Scr2Form while the UI thread runs pa.DevicesInRF. RequestStopDialog then
 * closes that dialog, and UpdateLV rebuilds the list from RFDevices and ETSDevices. Selecting a
 * row runs EnableFeatureButtons, which enables the address and effect buttons. The address button
 * writes the address to the selected device, reads it back, updates the ETS parameters and closes
 * the form. The effect button repeats a physical effect until the dialog is closed.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Threading;

namespace TR131_mc
{
	/// <summary>
	/// Script 1 form ("Device list in the RF World")
	/// </summary>
	public class Scr1Form : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView listScr1;
		private System.Windows.Forms.Label lbl1Scr1;
		private System.Windows.Forms.CheckBox check1Scr1;
		private System.Windows.Forms.CheckBox check2Scr1;
		private System.Windows.Forms.Label lbl2Scr1;
		private System.Windows.Forms.Label lbl3Scr1;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripButton toolStripButton1;
		private System.Windows.Forms.ToolStripButton toolStripButton2;
		private System.Windows.Forms.ToolStripButton toolStripButton3;
		private System.Windows.Forms.ToolStripButton toolStripButton4;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
		private System.Windows.Forms.ToolStripButton toolStripButton5;
		/// <summary>
		/// Row colours also act as state. UpdateLV sets RED and ORANGE, EnableFeatureButtons reads
		/// them back, and GREEN marks the row bound by the address button.
		/// </summary>
		private static readonly Color GREEN = Color.Green;
		private static readonly Color ORANGE = Color.Orange;
		private static readonly Color RED = Color.Red;
		/// <summary>
		/// Static, so it is shared by every instance. DoDialog polls every 500 until it is zero and
		/// then takes it, so only one dialog thread runs its loop at a time.
		/// </summary>
		internal static int iThreadNumber = 0;
		/// <summary>
		/// Fills the order and name columns of an incompatible row when no ETS device has the same
		/// device type.
		/// </summary>
		private static readonly string QUESTION_MARK = "?";
		private Thread ThreadJobUpdateDialog;
		/// <summary>
		/// Volatile because the UI thread writes it while the dialog thread's loop reads it. The
		/// effect loop in toolStripButton4_Click also reads it.
		/// </summary>
		private volatile bool bStopDialog;
		/// <summary>
		/// In this class it is used only to look up display texts by label key.
		/// </summary>
		private RFMediaCoupler rfmc = new RFMediaCoupler();
		/// <summary>
		/// Performs the RF operations: scan, address and domain writes and reads, and physical
		/// effects.
		/// </summary>
		private PhysicAccesses pa = new PhysicAccesses();
		private ListViewColumnSorter lvwColumnSorter;
		/// <summary>
		/// Created on the dialog thread by ThreadedDialog, so it must be closed through Invoke from
		/// any other thread.
		/// </summary>
		private Scr2Form dlgScr2;
		/// <summary>
		/// The UI thread and the dialog thread both stop the dialog, so dlgScr2 is checked and
		/// cleared under this lock.
		/// </summary>
		private readonly object oDialogLock = new object();
		/// <summary>
		/// Count of compatible devices from the last UpdateLV. It is shown in the check1Scr1
		/// caption and gates toolStripButton5.
		/// </summary>
		private int iCompatible;
		/// <summary>
		/// Reference of the device being bound. EnableFeatureButtons compares it with a row's order
		/// column to allow the address write.
		/// </summary>
		internal static string sDevRef;
		internal static string sDevName;
		/// <summary>
		/// Address text of the device being bound. XYZsIAToInt converts it before the write, and it
		/// is the key for every ETS parameter update.
		/// </summary>
		internal static string sDevIA;
		/// <summary>
		/// Only its first character is compared with the first character of each RF device's
		/// DD2Version.
		/// </summary>
		internal static string sDevAP;
		internal static string sDevType;
		/// <summary>
		/// Chooses the sub-screen in toolStripButton2_Click, the write path in
		/// toolStripButton3_Click and whether the effect button is allowed.
		/// </summary>
		internal static string sDirType;
		internal static string sIO;

		/// <summary>
		/// Constructor
		/// </summary>
		public Scr1Form()
		{
			//
			// required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// to initialize sorter instance
			//
			lvwColumnSorter = new ListViewColumnSorter();
			// The sorter is attached before any items are added, so later additions and Sort()
			// both go through it.
			listScr1.ListViewItemSorter = lvwColumnSorter;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Scr1Form));
			this.listScr1 = new System.Windows.Forms.ListView();
			this.lbl1Scr1 = new System.Windows.Forms.Label();
			this.check1Scr1 = new System.Windows.Forms.CheckBox();
			this.check2Scr1 = new System.Windows.Forms.CheckBox();
			this.lbl2Scr1 = new System.Windows.Forms.Label();
			this.lbl3Scr1 = new System.Windows.Forms.Label();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// listScr1
			// 
			this.listScr1.Alignment = System.Windows.Forms.ListViewAlignment.Default;
			this.listScr1.FullRowSelect = true;
			this.listScr1.GridLines = true;
			this.listScr1.Location = new System.Drawing.Point(12, 49);
			this.listScr1.MultiSelect = false;
			this.listScr1.Name = "listScr1";
			this.listScr1.Size = new System.Drawing.Size(563, 292);
			this.listScr1.TabIndex = 2;
			this.listScr1.UseCompatibleStateImageBehavior = false;
			this.listScr1.View = System.Windows.Forms.View.Details;
			this.listScr1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnColumnClick);
			this.listScr1.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
			// 
			// lbl1Scr1
			// 
			this.lbl1Scr1.AutoSize = true;
			this.lbl1Scr1.Location = new System.Drawing.Point(12, 32);
			this.lbl1Scr1.Name = "lbl1Scr1";
			this.lbl1Scr1.Size = new System.Drawing.Size(35, 13);
			this.lbl1Scr1.TabIndex = 3;
			this.lbl1Scr1.Text = "label1";
			// 
			// check1Scr1
			// 
			this.check1Scr1.AutoSize = true;
			this.check1Scr1.Location = new System.Drawing.Point(138, 348);
			this.check1Scr1.Name = "check1Scr1";
			this.check1Scr1.Size = new System.Drawing.Size(84, 17);
			this.check1Scr1.TabIndex = 4;
			this.check1Scr1.Text = "check1Scr1";
			this.check1Scr1.UseVisualStyleBackColor = true;
			this.check1Scr1.CheckedChanged += new System.EventHandler(this.check1Scr1_CheckedChanged);
			// 
			// check2Scr1
			// 
			this.check2Scr1.AutoSize = true;
			this.check2Scr1.Location = new System.Drawing.Point(259, 348);
			this.check2Scr1.Name = "check2Scr1";
			this.check2Scr1.Size = new System.Drawing.Size(84, 17);
			this.check2Scr1.TabIndex = 5;
			this.check2Scr1.Text = "check2Scr1";
			this.check2Scr1.UseVisualStyleBackColor = true;
			this.check2Scr1.CheckedChanged += new System.EventHandler(this.check2Scr1_CheckedChanged);
			// 
			// lbl2Scr1
			// 
			this.lbl2Scr1.AutoSize = true;
			this.lbl2Scr1.Location = new System.Drawing.Point(12, 349);
			this.lbl2Scr1.Name = "lbl2Scr1";
			this.lbl2Scr1.Size = new System.Drawing.Size(35, 13);
			this.lbl2Scr1.TabIndex = 9;
			this.lbl2Scr1.Text = "label2";
			// 
			// lbl3Scr1
			// 
			this.lbl3Scr1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl3Scr1.Location = new System.Drawing.Point(138, 32);
			this.lbl3Scr1.Name = "lbl3Scr1";
			this.lbl3Scr1.Size = new System.Drawing.Size(329, 13);
			this.lbl3Scr1.TabIndex = 11;
			this.lbl3Scr1.Text = "label3";
			this.lbl3Scr1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// toolStrip
			// 
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator,
            this.toolStripButton3,
            this.toolStripButton4,
            this.toolStripButton5});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(586, 25);
			this.toolStrip.TabIndex = 12;
			this.toolStrip.Text = "toolStrip";
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.Image = global::TR131_mc.Properties.Resources.Cancel;
			this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new System.Drawing.Size(114, 22);
			this.toolStripButton1.Text = "toolStripButton1";
			this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.Image = global::TR131_mc.Properties.Resources.House;
			this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Size = new System.Drawing.Size(114, 22);
			this.toolStripButton2.Text = "toolStripButton2";
			this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
			// 
			// toolStripSeparator
			// 
			this.toolStripSeparator.ForeColor = System.Drawing.SystemColors.ControlText;
			this.toolStripSeparator.Name = "toolStripSeparator";
			this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButton3
			// 
			this.toolStripButton3.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton3.Image")));
			this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton3.Name = "toolStripButton3";
			this.toolStripButton3.Size = new System.Drawing.Size(114, 22);
			this.toolStripButton3.Text = "toolStripButton3";
			this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
			// 
			// toolStripButton4
			// 
			this.toolStripButton4.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton4.Image")));
			this.toolStripButton4.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton4.Name = "toolStripButton4";
			this.toolStripButton4.Size = new System.Drawing.Size(114, 22);
			this.toolStripButton4.Text = "toolStripButton4";
			this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
			// 
			// toolStripButton5
			// 
			this.toolStripButton5.Image = global::TR131_mc.Properties.Resources.Compass;
			this.toolStripButton5.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton5.Name = "toolStripButton5";
			this.toolStripButton5.Size = new System.Drawing.Size(114, 20);
			this.toolStripButton5.Text = "toolStripButton5";
			this.toolStripButton5.Visible = false;
			this.toolStripButton5.Click += new System.EventHandler(this.toolStripButton5_Click);
			// 
			// Scr1Form
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(586, 371);
			this.ControlBox = false;
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.lbl3Scr1);
			this.Controls.Add(this.lbl2Scr1);
			this.Controls.Add(this.check2Scr1);
			this.Controls.Add(this.check1Scr1);
			this.Controls.Add(this.lbl1Scr1);
			this.Controls.Add(this.listScr1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Scr1Form";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Scr1Form";
			this.Load += new System.EventHandler(this.OnLoad);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Asks ThreadedDialog to stop
		/// </summary>
		private void RequestStopDialog()
		{
			// The flag is set before the close, so the DoDialog loop will not open a new dialog
			// once ShowDialog returns.
			bStopDialog = true;
			try
			{
				// Clearing dlgScr2 makes a second call skip the close. Both the UI thread and
				// the dialog thread call this; the dialog is closed on its own thread, and once its
				// ShowDialog has returned it has no handle left to close.
				lock (oDialogLock)
				{
					if (dlgScr2 != null)
					{
						// Invoke runs Close on the thread that owns the dialog's handle. If no
						// handle exists yet, only the reference is cleared.
						if (dlgScr2.IsHandleCreated) dlgScr2.Invoke(new MethodInvoker(dlgScr2.Close));
						dlgScr2 = null;
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are logged and not rethrown, so the callers go on with their next step.
				TheDevice.Instance().LogFile.ErrorManagement("RequestStopDialog >>" + ex.ToString());
			}
		}

		/// <summary>
		/// Starts dialog in thread on ParentForm dispatcher
		/// </summary>
		private void DoDialog()
		{
			// The new thread gets the device culture, so Scr2Form's texts use the same language as
			// this form.
			Thread.CurrentThread.CurrentCulture = TheDevice.Instance().Culture;
			Thread.CurrentThread.CurrentUICulture = TheDevice.Instance().Culture;
			while (iThreadNumber > 0) Thread.Sleep(500);
			// The count is taken only after the previous dialog thread has released it.
			iThreadNumber++;
			// In the usual case the loop runs once. When ShowDialog returns, ThreadedDialog calls
			// RequestStopDialog, which sets bStopDialog. If a stop was already requested before
			// this point, no dialog is shown at all.
			while (!bStopDialog)
			{
				try
				{
					ThreadedDialog();
				}
				catch (System.InvalidOperationException)
				{
					// An InvalidOperationException is tolerated only after a stop was requested.
					// Otherwise it propagates and ends this thread.
					if (!bStopDialog)
					{
						// Must be from dispatcher, cleaning
						throw;
					}
				}
			}
			// The thread that took the count gives it back, also when the job ended before a
			// dialog was made.
			iThreadNumber--;
		}

		/// <summary>
		/// Sets the display text
		/// </summary>
		private void UpdateFormLang()
		{
			this.Text = rfmc.GetTextFromLabel("Title_scr1");
			lbl1Scr1.Text = rfmc.GetTextFromLabel("Lbl1_scr1");
			lbl2Scr1.Text = rfmc.GetTextFromLabel("Lbl2_scr1");
			lbl3Scr1.Text = rfmc.GetTextFromLabel("Lbl3_scr1");

			// list view columns setting
			listScr1.View = View.Details;
			// The column order sets the SubItems indexes used elsewhere: 1 is the order reference
			// and 3 is the serial number. toolStripButton3 and EnableFeatureButtons depend on this
			// order.
			listScr1.Columns.Add(rfmc.GetTextFromLabel("IndivAddr"), 50, HorizontalAlignment.Left);
			listScr1.Columns.Add(rfmc.GetTextFromLabel("OrderNum"), 60, HorizontalAlignment.Left);
			listScr1.Columns.Add(rfmc.GetTextFromLabel("Name"), 170, HorizontalAlignment.Left);
			listScr1.Columns.Add(rfmc.GetTextFromLabel("SerialNum"), 110, HorizontalAlignment.Left);
			listScr1.Columns.Add(rfmc.GetTextFromLabel("DD2Ver"), 40, HorizontalAlignment.Left);

			check1Scr1.Text = rfmc.GetTextFromLabel("Check1_scr1") + ", (" + iCompatible.ToString() + ")";
			check2Scr1.Text = rfmc.GetTextFromLabel("Check2_scr1") + ", (" + RFDevices.Instance().Devices.Count + ")";
			// CheckBox.Checked starts false, so setting it to true fires
			// check1Scr1_CheckedChanged. That handler fills the list for the first time. The next
			// line then changes nothing.
			check1Scr1.Checked = true;
			check2Scr1.Checked = false;
		}

		/// <summary>
		/// Load event handler
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void OnLoad(object sender, EventArgs e)
		{
			CenterToParent();
			UpdateFormLang();
			// Shows the device being bound as "IA - reference, name".
			lbl3Scr1.Text = sDevIA + " - " + sDevRef + ", " + sDevName;
			toolStripButton1.Text = rfmc.GetTextFromLabel("Btn_quit_scr1");
			toolStripButton2.Enabled = true;
			toolStripButton2.Text = rfmc.GetTextFromLabel("Btn_WOP_scr1");
			// The address, effect and localize buttons start disabled. Selection and UpdateLV
			// enable them later.
			toolStripButton3.Enabled = false;
			toolStripButton3.Text = rfmc.GetTextFromLabel("Btn_addr_scr1");
			toolStripButton4.Enabled = false;
			toolStripButton4.Text = rfmc.GetTextFromLabel("Btn_effect_scr1");
			toolStripButton5.Enabled = false;
			toolStripButton5.Text = rfmc.GetTextFromLabel("Localize");
		}

		/// <summary>
		/// CheckedChanged event for check1
		/// "Only compatible RF devices to RF connexion have been detected for this device"
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void check1Scr1_CheckedChanged(object sender, EventArgs e)
		{
			// The two boxes are kept opposite. Setting check2 fires its handler, which writes back
			// the value check1 already has, so the chain stops there. Both handlers clear and
			// rebuild the list, so one click rebuilds it twice.
			check2Scr1.Checked = !check1Scr1.Checked;
			if (check1Scr1.Checked && iCompatible != 0)
			{
				toolStripButton5.Enabled = true;
			}
			listScr1.Items.Clear();
			UpdateLV();
		}

		/// <summary>
		/// CheckedChanged event for check2
		/// "All RF devices detected"
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void check2Scr1_CheckedChanged(object sender, EventArgs e)
		{
			// This mirrors check1Scr1_CheckedChanged. Toggling either box leaves exactly one of
			// them checked.
			check1Scr1.Checked = !check2Scr1.Checked;
			if (check2Scr1.Checked && RFDevices.Instance().Devices.Count != 0)
			{
				toolStripButton5.Enabled = true;
			}
			listScr1.Items.Clear();
			UpdateLV();
		}

		/// <summary>
		/// Threaded dialog displayer
		/// </summary>
		private void ThreadedDialog()
		{
			// creation
			dlgScr2 = new Scr2Form();
			dlgScr2.ShowDialog();
			RequestStopDialog();
		}

		/// <summary>
		/// Updates ListView
		/// </summary>
		private void UpdateLV()
		{
			// bShowIt is reset after each device. bCompatible and bWrongVersion are changed only
			// inside the version block below.
			bool bShowIt = false;
			bool bCompatible = false;
			bool bWrongVersion = false;
			// The count is rebuilt from zero on each call, so it matches only the devices scanned
			// last.
			iCompatible = 0;
			if(RFDevices.Instance().Devices != null && RFDevices.Instance().Devices.Count != 0)
			{
				foreach(RFDevice rfDesc in RFDevices.Instance().Devices.Values)
				{
					// AP version bypass
					if(sDevAP != null && rfDesc.DD2Version != null)
					{
						// Only the first character of each version is compared. With sDevAP "21",
						// a device of the same type with DD2Version "23" is compatible and not
						// flagged, while "31" is compatible but marked as the wrong version. Any
						// other device type is incompatible.
						if(sDevType == rfDesc.DeviceType && sDevAP.Remove(1) == rfDesc.DD2Version.Remove(1))
						{
							bCompatible = true;
							bWrongVersion = false;
						}
						if(sDevType == rfDesc.DeviceType && sDevAP.Remove(1) != rfDesc.DD2Version.Remove(1))
						{
							bCompatible = true;
							bWrongVersion = true;
						}
						if(sDevType != rfDesc.DeviceType)
						{
							bCompatible = false;
							bWrongVersion = false;
						}
					}

					// Every compatible device is counted, even when it is later shown red because
					// its serial is already in ETS.
					if(bCompatible)
					{
						iCompatible++;
						bShowIt = true;
					}

					ListViewItem lvItem = new ListViewItem();

					// The first column shows the device's address with a "0x" prefix.
					lvItem.Text = "0x" + rfDesc.IA;

					ListViewItem.ListViewSubItem itemDevRef = new ListViewItem.ListViewSubItem();
					ListViewItem.ListViewSubItem itemDevName = new ListViewItem.ListViewSubItem();
					string SearchedOrder = QUESTION_MARK;
					string SearchedName = QUESTION_MARK;

					// A compatible row shows the target's reference and name. Otherwise the first
					// ETS device of the same type supplies them, or "?" if there is none.
					if(bCompatible)
					{
						itemDevRef.Text = sDevRef;
						itemDevName.Text = sDevName;
					}
					else
					{
						foreach(ETSDevice refETSDevice in ETSDevices.Instance().Devices.Values)
						{
							if(refETSDevice.DevType == rfDesc.DeviceType)
							{
								SearchedOrder = refETSDevice.Order;
								SearchedName = refETSDevice.Name;
								break;
							}
						}
						itemDevRef.Text = SearchedOrder;
						itemDevName.Text = SearchedName;
					}
					lvItem.SubItems.Add(itemDevRef);
					lvItem.SubItems.Add(itemDevName);

					ListViewItem.ListViewSubItem itemSN = new ListViewItem.ListViewSubItem();
					itemSN.Text = rfDesc.SN;
					lvItem.SubItems.Add(itemSN);

					ListViewItem.ListViewSubItem itemVer = new ListViewItem.ListViewSubItem();
					// A dot is inserted after the first character, so version "21" is shown as
					// "2.1".
					itemVer.Text = rfDesc.DD2Version.Insert(1, ".");
					lvItem.SubItems.Add(itemVer);

					listScr1.BeginUpdate();

					// A device whose serial number already belongs to an ETS device is shown red
					// and is always listed, whichever filter box is checked.
					if (ETSDevices.Instance().GetBySN(rfDesc.SN) != null)
					{
						lvItem.ForeColor = RED;
						listScr1.Items.Add(lvItem);
					}
					else
					{
						// Orange marks a matching type with a different major version. It is set
						// only when the serial is not already in ETS.
						if(bWrongVersion) lvItem.ForeColor = ORANGE;

						// only compatible devices
						if (check1Scr1.Checked)
						{
							// In compatible-only mode, a device that is not red appears only if it
							// passed the compatibility test.
							if (bShowIt) listScr1.Items.Add(lvItem);
						}
						else
						{
							// every devices
							listScr1.Items.Add(lvItem);
						}
					}

					// reset
					bShowIt = false;

					// A width of -2 makes each column size itself to fit its header and contents.
					// This is redone after each added device.
					foreach(ColumnHeader ch in listScr1.Columns) ch.Width = -2;
					listScr1.EndUpdate();
				}
			}
			// Items.Clear has removed the selection, so this normally disables the address and
			// effect buttons again.
			EnableFeatureButtons();
			check1Scr1.Text = rfmc.GetTextFromLabel("Check1_scr1") + ", (" + iCompatible.ToString() + ")";
			check2Scr1.Text = rfmc.GetTextFromLabel("Check2_scr1") + ", (" + RFDevices.Instance().Devices.Count + ")";

			// update even if uncheck
			// to alert about incompatible devices
			if (RFDevices.Instance().Devices.Count != 0) toolStripButton5.Enabled = true;
		}

		/// <summary>
		/// Column click handler
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void OnColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the sort column
			if (e.Column == lvwColumnSorter.SortColumn)
			{
				// Reverse the current sort direction.
				if (lvwColumnSorter.Order == SortOrder.Ascending)
					lvwColumnSorter.Order = SortOrder.Descending;
				else
					lvwColumnSorter.Order = SortOrder.Ascending;
			}
			else
			{
				// Set the column number to sort by.
				lvwColumnSorter.SortColumn = e.Column;
				// Set the default Order
				lvwColumnSorter.Order = SortOrder.Ascending;
			}

			// Perform the sort with these new sort options.
			listScr1.Sort();
		}

		/// <summary>
		/// Button1 quit click event hook, also close dialog
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			// The dialog thread is stopped first, so no Scr2Form stays open after this form
			// closes.
			RequestStopDialog();
			Close();
		}

		/// <summary>
		/// Button2 WOP click event hook
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void toolStripButton2_Click(object sender, EventArgs e)
		{
			// Values not listed here leave HomeForm.iSubScreen unchanged.
			switch (sDirType)
			{
				case "Bidir Always ConfProp":
				case "CodePin Bidir":
					HomeForm.iSubScreen = Globals.TypeScreen.BIDIR_WOP;
					break;
				case "Bidir Config ConfProp":
				case "BP Addr Unidir":
					// Bidir config ConfProp, and BP Addr Unidir AP without parameter card
					HomeForm.iSubScreen = Globals.TypeScreen.BIDIR_WOP_DURING_CONF;

					break;
			}

			// The flag must be cleared before the thread starts. Otherwise DoDialog's loop would
			// exit at once and no dialog would be shown.
			bStopDialog = false;
			ThreadJobUpdateDialog = new Thread(new ThreadStart(DoDialog));
			ThreadJobUpdateDialog.Start();
			try
			{
				// clean list
				listScr1.Items.Clear();
				toolStripButton5.Enabled = false;
				// ask refresh
				RFDevices.Instance().Devices.Clear();
				iCompatible = 0;
				check1Scr1.Text = rfmc.GetTextFromLabel("Check1_scr1") + ", (" + iCompatible.ToString() + ")";
				check2Scr1.Text = rfmc.GetTextFromLabel("Check2_scr1") + ", (0)";
				// Lets the cleared list and the zeroed captions repaint before the scan blocks the
				// UI thread.
				Application.DoEvents(); // for UI refresh
				// The scan runs on the UI thread and fills RFDevices. Meanwhile the dialog stays
				// responsive on its own thread.
				pa.DevicesInRF();
				// The dialog is closed before the list is rebuilt. The catch below closes it as
				// well, so a failed scan also ends the dialog.
				RequestStopDialog();
				UpdateLV();
				check1Scr1.Text = rfmc.GetTextFromLabel("Check1_scr1") + ", (" + iCompatible.ToString() + ")";
				check2Scr1.Text = rfmc.GetTextFromLabel("Check2_scr1") + ", (" + RFDevices.Instance().Devices.Count + ")";
			}
			catch (Exception ex)
			{
				RequestStopDialog();
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Button3 address change click event hook
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void toolStripButton3_Click(object sender, EventArgs e)
		{
			Calculations ma = new Calculations();
			string sItemDestSN = null;
			string sIAVerifyRead;
			bool isIAValid;

			// Exactly one row must be selected. Otherwise the click does nothing.
			if (listScr1.SelectedItems.Count != 1)
			{
				return;
			}

			// Useless, use to catch ListView SN item if one selected
			foreach (ListViewItem item in listScr1.Items)
			{
				if(item.Selected)
				{
					// Column 3 holds the serial number, as set by the column order in
					// UpdateFormLang.
					sItemDestSN = item.SubItems[3].Text; // SN column
				}
			}

			if(sItemDestSN != null)
			{
				// This is the ETS device that already owns the selected serial, if there is one. A
				// match leads to the overwrite question below.
				ETSDevice ed = ETSDevices.Instance().GetBySN(sItemDestSN);
				DialogResult result = DialogResult.None;

				// Acceptable because write in RF door so no influence on other connection
				if(sDirType == "CodePin Bidir" || sDirType == "Bidir Always ConfProp" || sDirType == "Bidir Config ConfProp")
				{
					if (ed != null)
					{
						result = MessageBox.Show(rfmc.GetTextFromLabel("Err_device_exist"), rfmc.GetTextFromLabel("Warn_title"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					}

					// If not in ETS or ETS but user wants to set it
					if (ed == null || result == DialogResult.Yes)
					{
						Cursor.Current = Cursors.WaitCursor;
						// The address is converted once. The integer is then used for the write,
						// the hex parameter and the read-back check.
						int iIANum=ma.XYZsIAToInt(sDevIA);
						TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Write_IA") + " " + sDevIA + " ...", messageStyle.INFO);

						// The address is stored in ETS only after the device accepts the write.
						// "X4" formats 4660 as "1234".
						if (pa.IAWriteBySN(sItemDestSN, (ushort)iIANum))
						{
							ParametersProc.Instance().ModifyETSParamByIA(sDevIA, "RFPhyAddr", iIANum.ToString("X4"));
							// Pauses between the write and the read-back. The same pause comes
							// before and after the domain write.
							Thread.Sleep(1000);

							TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Check_IA") + " " + sDevIA + " ...", messageStyle.INFO);
							isIAValid=pa.IAReadBySN(Globals.TypeBool.YES, sItemDestSN, out sIAVerifyRead);
							if(!isIAValid)
							{
								TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Check_IA") + " " + rfmc.GetTextFromLabel("Fail"), messageStyle.ERROR);
								Cursor.Current = Cursors.Default;
								return;
							}

							// The read-back is parsed as hexadecimal and must equal the written
							// integer. For example, "1234" parses to 4660.
							if(sIAVerifyRead != null && (iIANum == Int32.Parse(sIAVerifyRead, NumberStyles.HexNumber)))
							{
								Thread.Sleep(1000);
								TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Write_DoA") + " ...", messageStyle.INFO);

								// The domain address written here is the shared TheDevice value.
								// It must later read back unchanged.
								if(pa.DoAWriteBySN(sItemDestSN, TheDevice.Instance().sMCDoA))
								{
									ParametersProc.Instance().ModifyETSParamByIA(sDevIA, "RFDoA", TheDevice.Instance().sMCDoA);
								}
								else
								{
									TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Write_DoA") + " " + rfmc.GetTextFromLabel("Fail"), messageStyle.ERROR);
									Cursor.Current = Cursors.Default;
									return;
								}

								Thread.Sleep(1000);

								TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Check_DoA") + " ...", messageStyle.INFO);

								string doaReadBack = null;
								bool bConfigured;
							
								// All three conditions are needed to continue: the read succeeds,
								// the device reports itself configured, and the value read back
								// matches. Each failure only logs an error and resets the cursor.
								if(pa.DomainAddressReadBySN(sItemDestSN, out bConfigured, out doaReadBack))
								{
									if(bConfigured)
									{
										if(doaReadBack == TheDevice.Instance().sMCDoA)
										{
											// Set type of config to ETS
											pa.SetConfigType(sDevIA, TheDevice.Instance().sMCDoA, Globals.TypeConfigTool.CONFIG_ETS);
											
											// Storing the serial number is the gate for all the
											// ETS and RF updates that follow.
											if(ParametersProc.Instance().ModifyETSParamByIA(sDevIA, "RFSerialNumber", sItemDestSN))
											{
												ETSDevice edevice = ETSDevices.Instance().GetByIA(sDevIA);
												edevice.SN = sItemDestSN;

												RFDevice rfdevice = RFDevices.Instance().GetBySN(sItemDestSN);
												if(rfdevice != null)
												{
													// The DD2 text is rewritten by removing its first 9
													// characters and prefixing "0x" plus the new
													// address. Then " 0x" is inserted at index 4, so
													// address "1234" gives "0x12 0x34" followed by the
													// rest.
													rfdevice.IA = iIANum.ToString("X4"); // includes the same w.r.t the card
													string sDD2 = rfdevice.DD2;
													sDD2 = sDD2.Remove(0, 9); // remove device address from DD2
													sDD2 = sDD2.Insert(0, "0x" + rfdevice.IA);
													sDD2 = sDD2.Insert(4, " 0x");
													rfdevice.DD2 = sDD2;
													// The stored parameter form drops every "0x" and
													// space, then removes the first 20 characters of
													// what is left.
													string wDD2 = sDD2.Replace("0x", "");
													wDD2 = wDD2.Replace(" ", "");
													wDD2 = wDD2.Remove(0, 20);
													ParametersProc.Instance().ModifyETSParamByIA(sDevIA, "RFDD2", wDD2); // write

													edevice.DD2 = rfdevice.DD2;
													edevice.InRFWorld = true;

													// device type
													String sDT = rfdevice.DD2.Substring(60, 10);
													sDT = sDT.Replace("0x", "");
													sDT = sDT.Replace(" ", "");
													ParametersProc.Instance().ModifyETSParamByIA(sDevIA, "RFDeviceType", sDT); // write

													// Pin code
													ParametersProc.Instance().ModifyETSParamByIA(sDevIA, "RFPinCode", TheDevice.Instance().iPin.ToString("X4")); // write

													// Only the address column of the row with this
													// serial number is refreshed.
													foreach (ListViewItem item in listScr1.Items)
													{
														if(item.SubItems[3].Text == sItemDestSN)
														{
															// update listView by row, just IA column
															item.Text = "0x" + rfdevice.IA;
														}
													}
													
													// Existing links and parameters of the target
													// address are purged. The device is then removed
													// from RFDevices, so a later UpdateLV will not list
													// it.
													LinksProc.PurgeLinksByIA(sDevIA);
													ParametersProc.Instance().PurgeParamsByIA(sDevIA);
													RFDevices.Instance().Devices.Remove(rfdevice.SN);

													TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Got_device") + " : " + sDevRef + " - " + sDevName, messageStyle.SUCCESS);
													foreach(ListViewItem item in listScr1.Items)
													{
														if(item.Selected) item.ForeColor = GREEN;
													}

													// A successful bind closes the dialog and then the
													// form. Every failure path leaves the form open.
													RequestStopDialog();
													Close();
												}
												else
												{
													TheDevice.Instance().EvtViewer.writeLine("Unable to find RF device by S/N", messageStyle.ERROR);
												}
											} // end write ETS DB
											else
											{
												TheDevice.Instance().EvtViewer.writeLine("Unable to access VD file for parameters storage", messageStyle.ERROR);
											}
										}
										else
										{
											TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Check_DoA") + " " + rfmc.GetTextFromLabel("Fail"), messageStyle.ERROR);
											Cursor.Current = Cursors.Default;
										}
									}
									else
									{
										TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Check_DoA") + " " + rfmc.GetTextFromLabel("Fail"), messageStyle.ERROR);
										Cursor.Current = Cursors.Default;
									}
								}
								else
								{
									TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Check_DoA") + " " + rfmc.GetTextFromLabel("Fail"), messageStyle.ERROR);
									Cursor.Current = Cursors.Default;
								}
							} // end DoA control
							else
							{
								TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Check_IA") + " " + rfmc.GetTextFromLabel("Fail"), messageStyle.ERROR);
								Cursor.Current = Cursors.Default;
							}
						} // end IA write
						else
						{
							TheDevice.Instance().EvtViewer.writeLine("Unable to reach RF device", messageStyle.ERROR);
						}
					} // end try IA write if not in ETS
				} // end CodePIN / Config
				else if(sDirType == "BP Addr Unidir")
				{
					// No need of IA writing in RF world
					// For those AP, IA is a fake to follow the RF Connexion layer
					if(ParametersProc.Instance().ModifyETSParamByIA(sDevIA, "RFSerialNumber", sItemDestSN))
					{
						ETSDevice edevice = ETSDevices.Instance().GetByIA(sDevIA);
						edevice.SN = sItemDestSN;

						RFDevice rfdevice = RFDevices.Instance().GetBySN(sItemDestSN);
						if(rfdevice != null)
						{
							// This path writes no address to the device. It stores this fixed
							// address and uses the serial number as the domain address.
							rfdevice.IA = "05FF";
							ParametersProc.Instance().ModifyETSParamByIA(sDevIA, "RFPhyAddr", rfdevice.IA); // write
							string sDD2 = rfdevice.DD2;
							sDD2 = sDD2.Remove(0, 9); // remove device address from DD2
							sDD2 = sDD2.Insert(0, "0x" + rfdevice.IA);
							sDD2 = sDD2.Insert(4, " 0x");
							rfdevice.DD2 = sDD2;
							string wDD2 = sDD2.Replace("0x", "");
							wDD2 = wDD2.Replace(" ", "");
							wDD2 = wDD2.Remove(0, 20);
							ParametersProc.Instance().ModifyETSParamByIA(sDevIA, "RFDD2", wDD2); // write

							edevice.DD2 = rfdevice.DD2;
							edevice.InRFWorld = true;

							// device type
							string sDT = rfdevice.DD2.Substring(60, 10);
							sDT = sDT.Replace("0x", "");
							sDT = sDT.Replace(" ", "");
							ParametersProc.Instance().ModifyETSParamByIA(sDevIA, "RFDeviceType", sDT); // write

							ParametersProc.Instance().ModifyETSParamByIA(sDevIA, "RFPinCode", TheDevice.Instance().iPin.ToString("X4"));

							// addr domain
							ParametersProc.Instance().ModifyETSParamByIA(sDevIA, "RFDoA", sItemDestSN); // write

							// The same list, purge and close steps as the bidirectional path
							// follow.
							foreach (ListViewItem item in listScr1.Items)
							{
								if(item.SubItems[3].Text == sItemDestSN)
								{
									// update listView by row, just IA column
									item.Text = "0x" + rfdevice.IA;
								}
							}
							
							LinksProc.PurgeLinksByIA(sDevIA);
							ParametersProc.Instance().PurgeParamsByIA(sDevIA);
							RFDevices.Instance().Devices.Remove(rfdevice.SN);

							TheDevice.Instance().EvtViewer.writeLine(rfmc.GetTextFromLabel("Got_device") + " : " + sDevRef + " - " + sDevName, messageStyle.SUCCESS);
							foreach(ListViewItem item in listScr1.Items)
							{
								if(item.Selected) item.ForeColor = GREEN;
							}

							RequestStopDialog();
							Close();
						}
						else
						{
							TheDevice.Instance().EvtViewer.writeLine("Unable to find RF device by S/N", messageStyle.ERROR);
						}
					} // end write ETS DB
					else
					{
						TheDevice.Instance().EvtViewer.writeLine("Unable to access VD file for parameters storage", messageStyle.ERROR);
					}
				} // end no configuration capacities
				else
				{
					TheDevice.Instance().EvtViewer.writeLine("Unsupported device family type", messageStyle.ERROR);
				}
			}
			else
			{
				TheDevice.Instance().EvtViewer.writeLine("Unsupported device serial number", messageStyle.ERROR);
			}
		}

		/// <summary>
		/// Button4 effect click event hook
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void toolStripButton4_Click(object sender, EventArgs e)
		{
			// The sub-screen is set before any check, even when no row is selected.
			HomeForm.iSubScreen = Globals.TypeScreen.BIDIR_PHY_EFFECT;
			
			// The stop flag is cleared first. Both the dialog loop and the effect loop below run
			// until RequestStopDialog sets it again.
			bStopDialog=false;
			ListView.SelectedListViewItemCollection lvic = listScr1.SelectedItems;
			if(lvic.Count!=0)
			{
				// The dialog thread is started only when a row is selected.
				ThreadJobUpdateDialog = new Thread(new ThreadStart(DoDialog));
				ThreadJobUpdateDialog.Start();

				try
				{
					string sItemDestSN;
					bool bEffectOn;
					bool bEffectOk;

					// Useless, use to catch ListView SN item if one selected
					foreach (ListViewItem item in lvic)
					{
						foreach(RFDevice rfdevice in RFDevices.Instance().Devices.Values)
						{
							// With five columns, the second-last subitem is the serial number, the
							// same column as index 3.
							sItemDestSN = item.SubItems[item.SubItems.Count - 2].Text; // Penultimate col, SN

							if(rfdevice.SN == sItemDestSN)
							{
								bEffectOn = true;
								bEffectOk = true;
								
								// This runs on the UI thread until the Scr2Form is closed (which
								// sets bStopDialog) or an effect call fails. Each pass toggles
								// bEffectOn.
								while(!bStopDialog && bEffectOk)
								{
									// This loop blocks the UI thread, so it ends only when closing
									// the dialog sets bStopDialog or when a call returns false.
									bEffectOk = pa.SeveralPhysicalEffectByDD2(rfdevice.DD2, bEffectOn, false, 3000);
									bEffectOn = !bEffectOn;
								}
								// After the loop ends, one more call is made with the effect off
								// and the last flag set.
								pa.SeveralPhysicalEffectByDD2(rfdevice.DD2, false, true, 3000);
							}
						}
					}
				}
				catch (Exception ex)
				{
					TheDevice.Instance().EvtViewer.writeLine(ex.Message, messageStyle.ERROR);
				}

				// This runs after success or a logged error, so the dialog never stays open.
				RequestStopDialog();
			}
			else
			{
				// no row selected
				MessageBox.Show("Select row first");
			}
		}

		/// <summary>
		/// Button5 localize compatible device event hook
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void toolStripButton5_Click(object sender, EventArgs e)
		{
			// Only shows an information message. No device operation is performed.
			MessageBox.Show(rfmc.GetTextFromLabel("Loc_msg_box"), rfmc.GetTextFromLabel("Info_title"), MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// ListView selection changed event
		/// </summary>
		/// <param name="sender">not used</param>
		/// <param name="e">not used</param>
		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			// A warning box may appear here for every selection change to a red or orange row.
			EnableFeatureButtons();
		}

		/// <summary>
		/// Enables or disables all the buttons using the ListView data
		/// </summary>
		private void EnableFeatureButtons()
		{
			if (listScr1.SelectedItems.Count != 0)
			{
				// Red and orange rows only trigger a warning. The checks below can still enable
				// the buttons for them.
				if(listScr1.SelectedItems[0].ForeColor == RED)
				{
					MessageBox.Show(rfmc.GetTextFromLabel("Err_device_already_exist"), rfmc.GetTextFromLabel("Warn_title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else if(listScr1.SelectedItems[0].ForeColor == ORANGE)
				{
					MessageBox.Show(rfmc.GetTextFromLabel("AP_wrong_version"), rfmc.GetTextFromLabel("Warn_title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

				// Any row whose order column equals sDevRef passes. This includes compatible rows
				// and incompatible rows whose ETS lookup found the same reference.
				if (listScr1.SelectedItems[0].SubItems[1].Text == sDevRef)
				{
					toolStripButton3.Enabled = true;
          // The effect button is allowed for "CodePin Bidir", and for "Bidir Always ConfProp"
          // unless sIO is "input". The single & gives the same result as && here.
          toolStripButton4.Enabled = ((sDirType == "CodePin Bidir") 
                                    ||((sDirType == "Bidir Always ConfProp") & (sIO != "input")));
				}
				else
				{
					toolStripButton3.Enabled = false;
					toolStripButton4.Enabled = false;
				}
			}
			else
			{
				toolStripButton3.Enabled = false;
				toolStripButton4.Enabled = false;
			}
		}
	}
}
