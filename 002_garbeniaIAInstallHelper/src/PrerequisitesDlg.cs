/*
 * Shows a dialog of four prerequisite links (Windows Installer, PowerShell, IIS, MSMQ), each
 * opening a download or instructions page, and tracks which prerequisites are present. The
 * constructor attaches a target to each link, choosing the IIS page by the OS version from
 * OSVersionName. It also starts a repeating five-second timer that renames Cancel to Done once all
 * four detection methods report true. Clicking a link marks it visited, opens its target with
 * Process.Start and starts another timer that disables the link once its prerequisite is detected.
 * Timer events arrive on pool threads, so UI changes go through Invoke, and every timer is
 * disposed when the form closes.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace garbenia.IA.InstallHelper
{
	public class PrerequisitesDlg : Form
	{
		[DllImport("kernel32", SetLastError = true)]
		static extern IntPtr LoadLibrary(string lpFileName);
		[DllImport("kernel32", SetLastError = true)]
		static extern bool FreeLibrary(IntPtr hModule);

		private System.ComponentModel.IContainer components;
		private Panel panelTop;
		private Panel panelBottom;
		private Panel panelMiddle;
		private PictureBox pictureBoxLogo;
		private Label label1;
		private TextBox textBox1;
		private Panel panel1;
		private LinkLabel linkPowershell;
		private LinkLabel linkWindowsInstaller;
		private LinkLabel linkIIS;
		private LinkLabel linkMSMQ;
		private Button btnCancel;
		private TextBox textBox2;
		private TextBox textBox3;
		private Label label3;
		private Label label2;
		/// <summary>
		/// Each LinkLabel gets one link spanning its whole text, with the target kept as LinkData;
		/// the click handlers read it back from Links[0].
		/// </summary>
		public PrerequisitesDlg() {
			InitializeComponent();

			String linkdata = "http://www.microsoft.com/downloads/details.aspx?FamilyId=5A58B56F-60B6-4412-95B9-54D056D6F9F4&displaylang=en";
			linkWindowsInstaller.Links.Add(0, linkWindowsInstaller.Text.Length,linkdata);

			linkdata = "http://www.microsoft.com/windowsserver2003/technologies/management/powershell/download.mspx";
			linkPowershell.Links.Add(0, linkPowershell.Text.Length, linkdata);

			// Each Version read queries the OS again. The checks run in order and a later match
			// replaces an earlier one. Any version not listed, such as XP or Unknown, keeps the
			// default page set here.
			OSVersionName vn = new OSVersionName();
			linkdata = "http://www.microsoft.com/resources/documentation/windows/xp/all/proddocs/en-us/iiiisin2.mspx?mfr=true";
			if (vn.Version == OSVersionName.OSVersion.Server2003) {
				linkdata = "https://learn.microsoft.com/en-us/previous-versions/tn-archive/aa998483(v=exchg.65)?redirectedfrom=MSDN";
			}
			if (vn.Version == OSVersionName.OSVersion.WindowsVista || vn.Version == OSVersionName.OSVersion.Windows7) {
				linkdata = "https://learn.microsoft.com/en-us/iis/install/installing-iis-7/installing-iis-on-windows-vista-and-windows-7";
			}
			if (vn.Version == OSVersionName.OSVersion.Server2008) {
				linkdata = "https://learn.microsoft.com/en-us/iis/install/installing-iis-7/installing-iis-7-and-above-on-windows-server-2008-or-windows-server-2008-r2";
			}
			if (vn.Version == OSVersionName.OSVersion.Windows8 || vn.Version == OSVersionName.OSVersion.Windows81) {
				linkdata = "https://learn.microsoft.com/en-us/previous-versions/ms181052(v=vs.80)?redirectedfrom=MSDN";
			}
			if (vn.Version == OSVersionName.OSVersion.Server2012) {
				linkdata = "https://learn.microsoft.com/en-us/iis/get-started/whats-new-in-iis-8/installing-iis-8-on-windows-server-2012";
			}
			if (vn.Version == OSVersionName.OSVersion.Server2012R2) {
				linkdata = "https://learn.microsoft.com/en-us/iis/install/installing-iis-85/installing-iis-85-on-windows-server-2012-r2";
			}
			linkIIS.Links.Add(0, linkIIS.Text.Length, linkdata);

			linkdata = "https://learn.microsoft.com/en-us/dotnet/framework/wcf/samples/installing-message-queuing-msmq?redirectedfrom=MSDN";
			linkMSMQ.Links.Add(0, linkMSMQ.Text.Length, linkdata);

			// System.Timers.Timer repeats by default, so this check runs every five seconds until
			// the form closes, and later ticks keep setting the text to Done.
			System.Timers.Timer doneButtonTimer = new System.Timers.Timer(5000);
			doneButtonTimer.Enabled = true;
			doneButtonTimer.Elapsed += new System.Timers.ElapsedEventHandler (doneButtonTimer_Elapsed);
			// The anonymous handler captures the local timer so it can be disposed even though no
			// field keeps a reference to it.
			FormClosed += delegate { doneButtonTimer.Dispose(); };
		}

		/// <summary>
		/// The &amp;&amp; chain stops at the first missing prerequisite, so the remaining checks
		/// are skipped on that tick.
		/// </summary>
		void doneButtonTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
			bool isDone = (IsWindowsInstaller45Installed() && IsMSMQInstalled() && 
				IsPowershellInstalled() && IsIISInstalled());
			if (isDone) {
				try {
					// Elapsed runs on a thread-pool thread, so the button text is changed through
					// Invoke on the UI thread.
					this.Invoke(new MethodInvoker (delegate() {
						this.btnCancel.Text = "Done";
					}));
				}
				catch {
					// if the form is closed, we get an exception
				}
			}
		}

		/// <summary>
		/// Each click adds another repeating timer and another FormClosed handler, so repeated
		/// clicks run parallel checks until the form closes.
		/// </summary>
		private void linkWindowsInstaller_LinkClicked (object sender, LinkLabelLinkClickedEventArgs e) {
			linkWindowsInstaller.LinkVisited = true;
			Process.Start (linkWindowsInstaller.Links[0].LinkData.ToString());

			System.Timers.Timer windowsInstallerInitialTimer = new System.Timers.Timer (5000);
			windowsInstallerInitialTimer.Enabled = true;
			windowsInstallerInitialTimer.Elapsed += new System.Timers.ElapsedEventHandler (windowsInstallerTimer_Elapsed);
			FormClosed += delegate { windowsInstallerInitialTimer.Dispose(); };
		}

		/// <summary>
		/// Disables the link once msi.dll reports version 4.5 or later; the timer keeps ticking
		/// after that.
		/// </summary>
		void windowsInstallerTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
			if (IsWindowsInstaller45Installed()) {
				try {
					this.Invoke(new MethodInvoker (delegate() {
						linkWindowsInstaller.Enabled = false;
					}));
				}
				catch {
					// if the form is closed, we get an exception
				}
			}
		}

		private void linkPowershell_LinkClicked (object sender, LinkLabelLinkClickedEventArgs e) {
			linkPowershell.LinkVisited = true;
			Process.Start (linkPowershell.Links[0].LinkData.ToString());

			System.Timers.Timer powershellInitialTimer = new System.Timers.Timer (5000);
			powershellInitialTimer.Enabled = true;
			powershellInitialTimer.Elapsed += new System.Timers.ElapsedEventHandler (powershellTimer_Elapsed);
			FormClosed += delegate { powershellInitialTimer.Dispose(); };
		}

		void powershellTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
			if (IsPowershellInstalled()) {
				try {
					this.Invoke(new MethodInvoker (delegate() {
						linkPowershell.Enabled = false;
					}));
				}
				catch {
					// if the form is closed, we get an exception
				}
			}
		}
		private void linkIIS_LinkClicked (object sender, LinkLabelLinkClickedEventArgs e) {
			linkIIS.LinkVisited = true;
			Process.Start (linkIIS.Links[0].LinkData.ToString());

			System.Timers.Timer initialTimer = new System.Timers.Timer (5000);
			initialTimer.Enabled = true;
			initialTimer.Elapsed += new System.Timers.ElapsedEventHandler (iisTimer_Elapsed);
			FormClosed += delegate { initialTimer.Dispose(); };
		}

		void iisTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
			if (IsIISInstalled()) {
				try {
					this.Invoke(new MethodInvoker (delegate() {
						linkIIS.Enabled = false;
					}));
				}
				catch {
					// if the form is closed, we get an exception
				}
			}
		}

		private void linkMSMQ_LinkClicked (object sender, LinkLabelLinkClickedEventArgs e) {
			linkMSMQ.LinkVisited = true;
			Process.Start (linkMSMQ.Links[0].LinkData.ToString());

			System.Timers.Timer initialTimer = new System.Timers.Timer (5000);
			initialTimer.Enabled = true;
			initialTimer.Elapsed += new System.Timers.ElapsedEventHandler (msmqTimer_Elapsed);
			FormClosed += delegate { initialTimer.Dispose(); };
		}

		void msmqTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
			if (IsMSMQInstalled()) {
				this.Invoke(new MethodInvoker (delegate() {
					linkMSMQ.Enabled = false;
				}));
			}
		}

		/// <summary>
		/// These read-only accessors hand out the link controls themselves, so callers can change
		/// their state directly.
		/// </summary>
		public LinkLabel WindowsInstallerLink {
			get { return linkWindowsInstaller; }
		}
		public LinkLabel PowershellLink {
			get { return linkPowershell; }
		}
		public LinkLabel IISLink {
			get { return linkIIS; }
		}
		public LinkLabel MSMQLink {
			get { return linkMSMQ; }
		}
		/// <summary>
		/// Reads the product version of msi.dll in the system directory. A major of 5 or more
		/// passes; major 4 passes only with minor 5 or more, so 4.5 passes while 4.0 and 3.1 fail.
		/// A missing file or other error is written to the console and yields false.
		/// </summary>
		public bool IsWindowsInstaller45Installed () {
			try {
				FileVersionInfo fvi = FileVersionInfo.GetVersionInfo (
					Path.Combine (Environment.SystemDirectory, "msi.dll"));
				if ((fvi.ProductMajorPart >= 4 && fvi.ProductMinorPart >= 5) ||
					(fvi.ProductMajorPart >= 5))
					return true;
			}
			catch (Exception exc) {
				System.Console.WriteLine (exc.Message);
			}
			return false;
		}

		/// <summary>
		/// Counts as present when the HKLM PowerShell engine key exists and has a non-empty
		/// PowerShellVersion value. A missing key or value gives an empty string and false. A
		/// non-string value makes the cast throw, which also ends in false.
		/// </summary>
		public bool IsPowershellInstalled () {
			try {
				string keyValue = String.Empty;
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey ("Software\\Microsoft\\PowerShell\\1\\PowerShellEngine")) {
					if (key != null) keyValue= (string) key.GetValue("PowerShellVersion", "");
				}
				return (keyValue.Length > 0);
			}
			catch (Exception exc)
			{
				System.Console.WriteLine (exc.Message);
			}
			return false;
		}

		/// <summary>
		/// Uses the same pattern as the PowerShell check: IIS counts as installed when the InetStp
		/// key has a non-empty PathWWWRoot value.
		/// </summary>
		public bool IsIISInstalled () {
			try {
				string keyValue = String.Empty;
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey ("Software\\Microsoft\\InetStp")) {
					if (key != null) keyValue= (string) key.GetValue("PathWWWRoot", "");
				}
				return (keyValue.Length > 0);
			}
			catch (Exception exc)
			{
				System.Console.WriteLine (exc.Message);
			}
			return false;
		}

		/// <summary>
		/// Detects MSMQ by loading mqrt.dll from the system directory; a non-zero handle means the
		/// library exists and loads.
		/// </summary>
		public bool IsMSMQInstalled () {
			IntPtr hModule;
			try {
				hModule = LoadLibrary(Path.Combine (Environment.SystemDirectory, "mqrt.dll"));
			}
			catch (FileNotFoundException) { 
				return false;
			}
			catch (Exception) {
				return false;
			}
			
			// The module is released at once so the check leaves nothing loaded, and the result
			// comes from the saved handle value.
			if (hModule != IntPtr.Zero)
				FreeLibrary(hModule);
			return hModule != IntPtr.Zero;
		}

		/// <summary>
		/// The user must confirm only while the button still reads Cancel; once a timer has renamed
		/// it Done, a click exits the application directly.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e) {
			DialogResult ans = DialogResult.Yes;
			if (btnCancel.Text == "Cancel")
				ans = MessageBox.Show ("If you cancel this dialog box before installing all of the prerequisites, the garbenia installation is not guaranteed to succeed. Are you sure you wish to cancel?", "Cancel Prerequisite Installation", MessageBoxButtons.YesNo);
			if (ans == DialogResult.Yes)
				System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// The timers are not in the component container; they are disposed through the FormClosed
		/// handlers instead.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}

			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code

		/// <summary>
		/// Builds a header panel, a middle panel with the four numbered links and their
		/// descriptions, and a bottom panel whose button is wired to btnCancel_Click.
		/// </summary>
		private void InitializeComponent() {
			this.panelTop = new System.Windows.Forms.Panel();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.panelMiddle = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.linkMSMQ = new System.Windows.Forms.LinkLabel();
			this.linkIIS = new System.Windows.Forms.LinkLabel();
			this.linkPowershell = new System.Windows.Forms.LinkLabel();
			this.linkWindowsInstaller = new System.Windows.Forms.LinkLabel();
			this.panelTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
			this.panelBottom.SuspendLayout();
			this.panelMiddle.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelTop
			// 
			this.panelTop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelTop.Controls.Add(this.textBox1);
			this.panelTop.Controls.Add(this.label1);
			this.panelTop.Controls.Add(this.pictureBoxLogo);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(579, 72);
			this.panelTop.TabIndex = 0;
			// 
			// textBox1
			// 
			this.textBox1.BackColor = System.Drawing.SystemColors.Control;
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.Location = new System.Drawing.Point(24, 27);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(366, 39);
			this.textBox1.TabIndex = 2;
			this.textBox1.TabStop = false;
			this.textBox1.Text = "The following prerequisites must be installed before you continue with the Intelli" +
    "-M Access Installation.  The hyperlink is grayed out if the product is already i" +
    "nstalled.";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(10, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(148, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Final Prerequsites Check";
			// 
			// pictureBoxLogo
			// 
			this.pictureBoxLogo.Image = garbenia.IA.InstallHelper.Properties.Resources.IntelliMAccess;
			this.pictureBoxLogo.Location = new System.Drawing.Point(492, 12);
			this.pictureBoxLogo.Name = "pictureBoxLogo";
			this.pictureBoxLogo.Size = new System.Drawing.Size(56, 50);
			this.pictureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBoxLogo.TabIndex = 0;
			this.pictureBoxLogo.TabStop = false;
			// 
			// panelBottom
			// 
			this.panelBottom.Controls.Add(this.btnCancel);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point(0, 310);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(579, 66);
			this.panelBottom.TabIndex = 1;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(474, 22);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// panelMiddle
			// 
			this.panelMiddle.Controls.Add(this.panel1);
			this.panelMiddle.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMiddle.Location = new System.Drawing.Point(0, 72);
			this.panelMiddle.Name = "panelMiddle";
			this.panelMiddle.Size = new System.Drawing.Size(579, 238);
			this.panelMiddle.TabIndex = 2;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Window;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.textBox3);
			this.panel1.Controls.Add(this.textBox2);
			this.panel1.Controls.Add(this.linkMSMQ);
			this.panel1.Controls.Add(this.linkIIS);
			this.panel1.Controls.Add(this.linkPowershell);
			this.panel1.Controls.Add(this.linkWindowsInstaller);
			this.panel1.Location = new System.Drawing.Point(12, 9);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(555, 223);
			this.panel1.TabIndex = 0;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(16, 27);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(452, 13);
			this.label3.TabIndex = 8;
			this.label3.Text = "Click the Windows Installer 4.5 link to download and install Windows Installer on" +
    " this computer.";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16, 71);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(435, 13);
			this.label2.TabIndex = 7;
			this.label2.Text = "Click the Windows Powershell 1.0 link to download and install Powershell on this" +
    " computer.";
			// 
			// textBox3
			// 
			this.textBox3.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox3.Location = new System.Drawing.Point(19, 118);
			this.textBox3.Multiline = true;
			this.textBox3.Name = "textBox3";
			this.textBox3.Size = new System.Drawing.Size(445, 38);
			this.textBox3.TabIndex = 6;
			this.textBox3.TabStop = false;
			this.textBox3.Text = "Click the Internet Information Systems (IIS) link to open a web browser that cont" +
    "ains instructions on how to enable IIS on this computer.";
			// 
			// textBox2
			// 
			this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox2.Location = new System.Drawing.Point(19, 183);
			this.textBox2.Multiline = true;
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(445, 38);
			this.textBox2.TabIndex = 5;
			this.textBox2.TabStop = false;
			this.textBox2.Text = "Click the Microsoft Message Queuing link to open a web browser that contains inst" +
    "ructions on how to enable MSMQ on this computer.";
			// 
			// linkMSMQ
			// 
			this.linkMSMQ.AutoSize = true;
			this.linkMSMQ.Location = new System.Drawing.Point(8, 167);
			this.linkMSMQ.Name = "linkMSMQ";
			this.linkMSMQ.Size = new System.Drawing.Size(151, 13);
			this.linkMSMQ.TabIndex = 4;
			this.linkMSMQ.TabStop = true;
			this.linkMSMQ.Text = "4. Microsoft Message Queuing";
			this.linkMSMQ.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMSMQ_LinkClicked);
			// 
			// linkIIS
			// 
			this.linkIIS.AutoSize = true;
			this.linkIIS.Location = new System.Drawing.Point(8, 102);
			this.linkIIS.Name = "linkIIS";
			this.linkIIS.Size = new System.Drawing.Size(174, 13);
			this.linkIIS.TabIndex = 3;
			this.linkIIS.TabStop = true;
			this.linkIIS.Text = "3. Internet Information Systems (IIS)";
			this.linkIIS.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkIIS_LinkClicked);
			// 
			// linkPowershell
			// 
			this.linkPowershell.AutoSize = true;
			this.linkPowershell.Location = new System.Drawing.Point(8, 52);
			this.linkPowershell.Name = "linkPowershell";
			this.linkPowershell.Size = new System.Drawing.Size(135, 13);
			this.linkPowershell.TabIndex = 2;
			this.linkPowershell.TabStop = true;
			this.linkPowershell.Text = "2. Windows Powershell 1.0";
			this.linkPowershell.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkPowershell_LinkClicked);
			// 
			// linkWindowsInstaller
			// 
			this.linkWindowsInstaller.AutoSize = true;
			this.linkWindowsInstaller.Location = new System.Drawing.Point(8, 7);
			this.linkWindowsInstaller.Name = "linkWindowsInstaller";
			this.linkWindowsInstaller.Size = new System.Drawing.Size(120, 13);
			this.linkWindowsInstaller.TabIndex = 1;
			this.linkWindowsInstaller.TabStop = true;
			this.linkWindowsInstaller.Text = "1. Windows Installer 4.5";
			this.linkWindowsInstaller.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkWindowsInstaller_LinkClicked);
			// 
			// PrerequisitesDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(579, 376);
			this.Controls.Add(this.panelMiddle);
			this.Controls.Add(this.panelBottom);
			this.Controls.Add(this.panelTop);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PrerequisitesDlg";
			this.Text = "garbenia - Prerequisites";
			this.panelTop.ResumeLayout(false);
			this.panelTop.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
			this.panelBottom.ResumeLayout(false);
			this.panelMiddle.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
