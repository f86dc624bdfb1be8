/*
 * Loads each analysis setting from the registry through Settings into its control when
 * constructed, and writes them all back when OK is clicked; Cancel writes nothing. The key names
 * in the constructor and in buttonOK_Click must match. The check defaults here equal ProxyItem's
 * field defaults. radioButtonTestAnonymous is public, so the caller can read the chosen check mode
 * from the dialog.
 */
namespace ProxyAnalyzer {
	using System;
	using System.Windows.Forms;

	using LiteLib;

	/// <summary>
	/// Options > Settings: every analysis setting, filled from Settings and written back on OK.
	/// </summary>
	public class ProxyAnalysisSettingsForm: System.Windows.Forms.Form {
		private System.Windows.Forms.RadioButton radioButtonTestAddress;
		public System.Windows.Forms.RadioButton radioButtonTestAnonymous;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxCheckAddress;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown numericCheckPort;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown numericAnonymousPort;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown numericSendTimeOut;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.NumericUpDown numericReceiveTimeOut;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox textBoxExportFile;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox textBoxSuccessOnceFile;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.NumericUpDown numericThreadsCount;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.NumericUpDown numericUpdateMinuteCount;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.NumericUpDown numericAnalyzeMinuteCount;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.NumericUpDown numericUpdateProxyCount;
		private System.Windows.Forms.CheckBox checkBoxReanalyze;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public ProxyAnalysisSettingsForm() {
			InitializeComponent();
			// Values are set after InitializeComponent, so each NumericUpDown already has its
			// Minimum and Maximum. A stored number outside those limits makes setting Value throw
			// ArgumentOutOfRangeException.
			radioButtonTestAnonymous.Checked = Settings.GetValue("Local address and port", false);
			// Both radio buttons are set explicitly, so exactly one is checked from the start.
			radioButtonTestAddress.Checked = !radioButtonTestAnonymous.Checked;
			textBoxCheckAddress.Text = Settings.GetValue("Check proxy address", "www.microsoft.com");
			numericCheckPort.Value = Settings.GetValue("Check proxy port", 80);
			numericAnonymousPort.Value = Settings.GetValue("Check Anonymous Port", 8888);
			numericSendTimeOut.Value = Settings.GetValue("Proxy send time out", 20);
			numericReceiveTimeOut.Value = Settings.GetValue("Proxy receive time out", 20);
			textBoxExportFile.Text = Settings.GetValue("Export file", "RunningProxies.xml");
			textBoxSuccessOnceFile.Text = Settings.GetValue("Success once file", "SuccessOnceProxies.xml");
			numericThreadsCount.Value = Settings.GetValue("Threads count", 20);
			// The keys Update minute count and Update proxy count back the fields labelled Export
			// every and Export proxy count.
			numericUpdateMinuteCount.Value = Settings.GetValue("Update minute count", 20);
			numericAnalyzeMinuteCount.Value = Settings.GetValue("Analyze minute count", 20);
			numericUpdateProxyCount.Value = Settings.GetValue("Update proxy count", 20);
			checkBoxReanalyze.Checked = Settings.GetValue("Reanalyze", false);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Layout only; the control values are filled in by the constructor after this runs.
		/// </summary>
		private void InitializeComponent() {
			this.radioButtonTestAnonymous = new System.Windows.Forms.RadioButton();
			this.radioButtonTestAddress = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxCheckAddress = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.numericCheckPort = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.numericAnonymousPort = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.numericSendTimeOut = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.numericReceiveTimeOut = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.textBoxExportFile = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.textBoxSuccessOnceFile = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.numericThreadsCount = new System.Windows.Forms.NumericUpDown();
			this.label9 = new System.Windows.Forms.Label();
			this.numericUpdateMinuteCount = new System.Windows.Forms.NumericUpDown();
			this.label10 = new System.Windows.Forms.Label();
			this.numericAnalyzeMinuteCount = new System.Windows.Forms.NumericUpDown();
			this.label11 = new System.Windows.Forms.Label();
			this.numericUpdateProxyCount = new System.Windows.Forms.NumericUpDown();
			this.checkBoxReanalyze = new System.Windows.Forms.CheckBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numericCheckPort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericAnonymousPort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericSendTimeOut)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericReceiveTimeOut)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericThreadsCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpdateMinuteCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericAnalyzeMinuteCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpdateProxyCount)).BeginInit();
			this.SuspendLayout();
			// 
			// radioButtonTestAnonymous
			// 
			this.radioButtonTestAnonymous.Location = new System.Drawing.Point(8, 8);
			this.radioButtonTestAnonymous.Name = "radioButtonTestAnonymous";
			this.radioButtonTestAnonymous.Size = new System.Drawing.Size(380, 20);
			this.radioButtonTestAnonymous.TabIndex = 0;
			this.radioButtonTestAnonymous.Text = "Test through this machine's address and the anonymous port";
			// 
			// radioButtonTestAddress
			// 
			this.radioButtonTestAddress.Location = new System.Drawing.Point(8, 32);
			this.radioButtonTestAddress.Name = "radioButtonTestAddress";
			this.radioButtonTestAddress.Size = new System.Drawing.Size(380, 20);
			this.radioButtonTestAddress.TabIndex = 1;
			this.radioButtonTestAddress.Text = "Test through the check proxy address and port";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 63);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(180, 16);
			this.label1.Text = "Check proxy address:";
			// 
			// textBoxCheckAddress
			// 
			this.textBoxCheckAddress.Location = new System.Drawing.Point(192, 60);
			this.textBoxCheckAddress.Name = "textBoxCheckAddress";
			this.textBoxCheckAddress.Size = new System.Drawing.Size(196, 20);
			this.textBoxCheckAddress.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 89);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(180, 16);
			this.label2.Text = "Check proxy port:";
			// 
			// numericCheckPort
			// 
			this.numericCheckPort.Location = new System.Drawing.Point(192, 86);
			this.numericCheckPort.Maximum = new decimal(new int[] {65535, 0, 0, 0});
			this.numericCheckPort.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericCheckPort.Name = "numericCheckPort";
			this.numericCheckPort.Size = new System.Drawing.Size(80, 20);
			this.numericCheckPort.TabIndex = 5;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 115);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(180, 16);
			this.label3.Text = "Check anonymous port:";
			// 
			// numericAnonymousPort
			// 
			this.numericAnonymousPort.Location = new System.Drawing.Point(192, 112);
			this.numericAnonymousPort.Maximum = new decimal(new int[] {65535, 0, 0, 0});
			this.numericAnonymousPort.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericAnonymousPort.Name = "numericAnonymousPort";
			this.numericAnonymousPort.Size = new System.Drawing.Size(80, 20);
			this.numericAnonymousPort.TabIndex = 7;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 141);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(180, 16);
			this.label4.Text = "Proxy send time out (s):";
			// 
			// numericSendTimeOut
			// 
			this.numericSendTimeOut.Location = new System.Drawing.Point(192, 138);
			this.numericSendTimeOut.Maximum = new decimal(new int[] {600, 0, 0, 0});
			this.numericSendTimeOut.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericSendTimeOut.Name = "numericSendTimeOut";
			this.numericSendTimeOut.Size = new System.Drawing.Size(80, 20);
			this.numericSendTimeOut.TabIndex = 9;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 167);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(180, 16);
			this.label5.Text = "Proxy receive time out (s):";
			// 
			// numericReceiveTimeOut
			// 
			this.numericReceiveTimeOut.Location = new System.Drawing.Point(192, 164);
			this.numericReceiveTimeOut.Maximum = new decimal(new int[] {600, 0, 0, 0});
			this.numericReceiveTimeOut.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericReceiveTimeOut.Name = "numericReceiveTimeOut";
			this.numericReceiveTimeOut.Size = new System.Drawing.Size(80, 20);
			this.numericReceiveTimeOut.TabIndex = 11;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 193);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(180, 16);
			this.label6.Text = "Export file:";
			// 
			// textBoxExportFile
			// 
			this.textBoxExportFile.Location = new System.Drawing.Point(192, 190);
			this.textBoxExportFile.Name = "textBoxExportFile";
			this.textBoxExportFile.Size = new System.Drawing.Size(196, 20);
			this.textBoxExportFile.TabIndex = 13;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 219);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(180, 16);
			this.label7.Text = "Success once file:";
			// 
			// textBoxSuccessOnceFile
			// 
			this.textBoxSuccessOnceFile.Location = new System.Drawing.Point(192, 216);
			this.textBoxSuccessOnceFile.Name = "textBoxSuccessOnceFile";
			this.textBoxSuccessOnceFile.Size = new System.Drawing.Size(196, 20);
			this.textBoxSuccessOnceFile.TabIndex = 15;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 245);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(180, 16);
			this.label8.Text = "Threads count:";
			// 
			// numericThreadsCount
			// 
			this.numericThreadsCount.Location = new System.Drawing.Point(192, 242);
			this.numericThreadsCount.Maximum = new decimal(new int[] {100, 0, 0, 0});
			this.numericThreadsCount.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericThreadsCount.Name = "numericThreadsCount";
			this.numericThreadsCount.Size = new System.Drawing.Size(80, 20);
			this.numericThreadsCount.TabIndex = 17;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(8, 271);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(180, 16);
			this.label9.Text = "Export every (minutes):";
			// 
			// numericUpdateMinuteCount
			// 
			this.numericUpdateMinuteCount.Location = new System.Drawing.Point(192, 268);
			this.numericUpdateMinuteCount.Maximum = new decimal(new int[] {10000, 0, 0, 0});
			this.numericUpdateMinuteCount.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericUpdateMinuteCount.Name = "numericUpdateMinuteCount";
			this.numericUpdateMinuteCount.Size = new System.Drawing.Size(80, 20);
			this.numericUpdateMinuteCount.TabIndex = 19;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(8, 297);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(180, 16);
			this.label10.Text = "Reanalyze every (minutes):";
			// 
			// numericAnalyzeMinuteCount
			// 
			this.numericAnalyzeMinuteCount.Location = new System.Drawing.Point(192, 294);
			this.numericAnalyzeMinuteCount.Maximum = new decimal(new int[] {10000, 0, 0, 0});
			this.numericAnalyzeMinuteCount.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericAnalyzeMinuteCount.Name = "numericAnalyzeMinuteCount";
			this.numericAnalyzeMinuteCount.Size = new System.Drawing.Size(80, 20);
			this.numericAnalyzeMinuteCount.TabIndex = 21;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(8, 323);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(180, 16);
			this.label11.Text = "Export proxy count:";
			// 
			// numericUpdateProxyCount
			// 
			this.numericUpdateProxyCount.Location = new System.Drawing.Point(192, 320);
			this.numericUpdateProxyCount.Maximum = new decimal(new int[] {100000, 0, 0, 0});
			this.numericUpdateProxyCount.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericUpdateProxyCount.Name = "numericUpdateProxyCount";
			this.numericUpdateProxyCount.Size = new System.Drawing.Size(80, 20);
			this.numericUpdateProxyCount.TabIndex = 23;
			// 
			// checkBoxReanalyze
			// 
			this.checkBoxReanalyze.Location = new System.Drawing.Point(8, 346);
			this.checkBoxReanalyze.Name = "checkBoxReanalyze";
			this.checkBoxReanalyze.Size = new System.Drawing.Size(300, 20);
			this.checkBoxReanalyze.TabIndex = 24;
			this.checkBoxReanalyze.Text = "Reanalyze the list every few minutes";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(232, 378);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 25;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(312, 378);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 26;
			this.buttonCancel.Text = "Cancel";
			// 
			// ProxyAnalysisSettingsForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(396, 412);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																				this.radioButtonTestAnonymous,
																				this.radioButtonTestAddress,
																				this.label1,
																				this.textBoxCheckAddress,
																				this.label2,
																				this.numericCheckPort,
																				this.label3,
																				this.numericAnonymousPort,
																				this.label4,
																				this.numericSendTimeOut,
																				this.label5,
																				this.numericReceiveTimeOut,
																				this.label6,
																				this.textBoxExportFile,
																				this.label7,
																				this.textBoxSuccessOnceFile,
																				this.label8,
																				this.numericThreadsCount,
																				this.label9,
																				this.numericUpdateMinuteCount,
																				this.label10,
																				this.numericAnalyzeMinuteCount,
																				this.label11,
																				this.numericUpdateProxyCount,
																				this.checkBoxReanalyze,
																				this.buttonOK,
																				this.buttonCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProxyAnalysisSettingsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Settings";
			((System.ComponentModel.ISupportInitialize)(this.numericCheckPort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericAnonymousPort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericSendTimeOut)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericReceiveTimeOut)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericThreadsCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpdateMinuteCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericAnalyzeMinuteCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpdateProxyCount)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Click runs before the OK button's DialogResult closes the dialog, so every value is
		/// stored by the time the dialog returns.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e) {
			// Stored as True or False, which bool.Parse in Settings.GetValue reads back.
			Settings.SetValue("Local address and port", radioButtonTestAnonymous.Checked);
			Settings.SetValue("Check proxy address", textBoxCheckAddress.Text);
			Settings.SetValue("Check proxy port", (int)numericCheckPort.Value);
			Settings.SetValue("Check Anonymous Port", (int)numericAnonymousPort.Value);
			Settings.SetValue("Proxy send time out", (int)numericSendTimeOut.Value);
			Settings.SetValue("Proxy receive time out", (int)numericReceiveTimeOut.Value);
			Settings.SetValue("Export file", textBoxExportFile.Text);
			Settings.SetValue("Success once file", textBoxSuccessOnceFile.Text);
			Settings.SetValue("Threads count", (int)numericThreadsCount.Value);
			Settings.SetValue("Update minute count", (int)numericUpdateMinuteCount.Value);
			Settings.SetValue("Analyze minute count", (int)numericAnalyzeMinuteCount.Value);
			Settings.SetValue("Update proxy count", (int)numericUpdateProxyCount.Value);
			Settings.SetValue("Reanalyze", checkBoxReanalyze.Checked);
		}
	}
}
