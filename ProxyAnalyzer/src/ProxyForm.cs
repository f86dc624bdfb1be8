/*
 * A fixed-size dialog for one proxy's address, port and type; callers read the public controls
 * after ShowDialog, whose result the OK and Cancel buttons set.
 */
namespace ProxyAnalyzer {
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Adds or edits one proxy: address, port and type.
	/// </summary>
	public class ProxyForm: System.Windows.Forms.Form {
		private System.Windows.Forms.Label labelAddress;
		private System.Windows.Forms.Label labelPort;
		private System.Windows.Forms.Label labelType;
		public System.Windows.Forms.TextBox textBoxAddress;
		public System.Windows.Forms.ComboBox comboBoxPort;
		public System.Windows.Forms.ComboBox comboBoxType;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public ProxyForm() {
			InitializeComponent();
			// Preselects Undefined, since a DropDownList otherwise starts with nothing chosen.
			comboBoxType.SelectedIndex = 0;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.labelAddress = new System.Windows.Forms.Label();
			this.labelPort = new System.Windows.Forms.Label();
			this.labelType = new System.Windows.Forms.Label();
			this.textBoxAddress = new System.Windows.Forms.TextBox();
			this.comboBoxPort = new System.Windows.Forms.ComboBox();
			this.comboBoxType = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelAddress
			// 
			this.labelAddress.Location = new System.Drawing.Point(8, 12);
			this.labelAddress.Name = "labelAddress";
			this.labelAddress.Size = new System.Drawing.Size(60, 16);
			this.labelAddress.Text = "Address:";
			// 
			// textBoxAddress
			// 
			this.textBoxAddress.Location = new System.Drawing.Point(72, 8);
			this.textBoxAddress.Name = "textBoxAddress";
			this.textBoxAddress.Size = new System.Drawing.Size(200, 20);
			this.textBoxAddress.TabIndex = 0;
			this.textBoxAddress.Text = "";
			// 
			// labelPort
			// 
			this.labelPort.Location = new System.Drawing.Point(8, 40);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new System.Drawing.Size(60, 16);
			this.labelPort.Text = "Port:";
			// 
			// comboBoxPort
			// 
			this.comboBoxPort.Items.AddRange(new object[] {
																											"80",
																											"1080",
																											"3128",
																											"8080"});
			this.comboBoxPort.Location = new System.Drawing.Point(72, 36);
			this.comboBoxPort.Name = "comboBoxPort";
			this.comboBoxPort.Size = new System.Drawing.Size(100, 21);
			this.comboBoxPort.TabIndex = 1;
			this.comboBoxPort.Text = "80";
			// 
			// labelType
			// 
			this.labelType.Location = new System.Drawing.Point(8, 68);
			this.labelType.Name = "labelType";
			this.labelType.Size = new System.Drawing.Size(60, 16);
			this.labelType.Text = "Type:";
			// 
			// comboBoxType
			// 
			this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxType.Items.AddRange(new object[] {
																											"Undefined",
																											"HTTP",
																											"SOCKS4",
																											"SOCKS5"});
			this.comboBoxType.Location = new System.Drawing.Point(72, 64);
			this.comboBoxType.Name = "comboBoxType";
			this.comboBoxType.Size = new System.Drawing.Size(100, 21);
			this.comboBoxType.TabIndex = 2;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(116, 100);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(196, 100);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			// 
			// ProxyForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(282, 134);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.labelAddress,
																																	this.textBoxAddress,
																																	this.labelPort,
																																	this.comboBoxPort,
																																	this.labelType,
																																	this.comboBoxType,
																																	this.buttonOK,
																																	this.buttonCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProxyForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Proxy";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
