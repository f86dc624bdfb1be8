/*
 * Shows the product name, the version from Application.ProductVersion, and whether the copy is
 * trial or registered according to the constructor's flag. OK both accepts and cancels.
 */
namespace ProxyAnalyzer {
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Help > About: the product name and version, and whether this copy runs as a trial.
	/// </summary>
	public class About: System.Windows.Forms.Form {
		private System.Windows.Forms.Label labelProduct;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Label labelLicense;
		private System.Windows.Forms.Button buttonOK;

		public About(bool bTrial) {
			InitializeComponent();
			// Set after InitializeComponent, which creates the labels.
			labelVersion.Text = "Version " + Application.ProductVersion;
			labelLicense.Text = bTrial ? "Trial version" : "Registered version";
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.labelProduct = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelLicense = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelProduct
			// 
			this.labelProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.labelProduct.Location = new System.Drawing.Point(12, 12);
			this.labelProduct.Name = "labelProduct";
			this.labelProduct.Size = new System.Drawing.Size(240, 24);
			this.labelProduct.Text = "ProxyWizard";
			// 
			// labelVersion
			// 
			this.labelVersion.Location = new System.Drawing.Point(12, 40);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(240, 16);
			// 
			// labelLicense
			// 
			this.labelLicense.Location = new System.Drawing.Point(12, 60);
			this.labelLicense.Name = "labelLicense";
			this.labelLicense.Size = new System.Drawing.Size(240, 16);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(176, 88);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			// 
			// About
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(264, 122);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.labelProduct,
																																	this.labelVersion,
																																	this.labelLicense,
																																	this.buttonOK});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About ProxyWizard";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
