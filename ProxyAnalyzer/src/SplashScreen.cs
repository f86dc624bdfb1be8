/*
 * A borderless window shows the product name centered on screen and closes itself on the first
 * tick of a timer that is already enabled when InitializeComponent finishes, so it closes about
 * 1.5 seconds after it is built.
 */
namespace ProxyAnalyzer {
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Shows the product name at start and closes itself after a moment.
	/// </summary>
	public class SplashScreen: System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelProduct;
		private System.Windows.Forms.Timer timerClose;

		public SplashScreen() {
			InitializeComponent();
		}

		/// <summary>
		/// Disposing components also disposes the timer, because the timer was created into that
		/// container.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.labelProduct = new System.Windows.Forms.Label();
			this.timerClose = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// labelProduct
			// 
			this.labelProduct.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold);
			this.labelProduct.Name = "labelProduct";
			this.labelProduct.Text = "ProxyWizard";
			this.labelProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// timerClose
			// 
			this.timerClose.Enabled = true;
			this.timerClose.Interval = 1500;
			this.timerClose.Tick += new System.EventHandler(this.timerClose_Tick);
			// 
			// SplashScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ClientSize = new System.Drawing.Size(360, 160);
			this.Controls.Add(this.labelProduct);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ProxyWizard";
			this.ResumeLayout(false);
		}
		#endregion

		private void timerClose_Tick(object sender, System.EventArgs e) {
			timerClose.Stop();
			Close();
		}
	}
}
