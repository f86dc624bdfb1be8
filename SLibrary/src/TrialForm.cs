/*
 * Modal start-up dialog that offers trial use, entry of a license key, or a purchase web page. Its
 * choice reaches Authenticate only through the static RegisterForm.regKey.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SLibrary
{
	/// <summary>
	/// Summary description for TrialForm.
	/// </summary>
	public partial class TrialForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button Trialbttn;
		private System.Windows.Forms.Button RegistrationCode;
		private System.Windows.Forms.Button BuyNow;
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TrialForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void Trialbttn_Click(object sender, System.EventArgs e)
		{
			// Authenticate treats this value as the trial marker and makes no service call.
			RegisterForm.regKey="Trial";
			this.Close();
		}

		private void RegistrationCode_Click(object sender, System.EventArgs e)
		{
			// This dialog closes only when RegisterForm.OK is true, which a successful Register
			// click sets.
			RegisterForm r=new RegisterForm();
			r.ShowDialog();
			if (RegisterForm.OK)
				this.Close();
		}

		private void BuyNow_Click(object sender, System.EventArgs e)
		{
			// Opens the page through the shell and leaves this dialog open.
			System.Diagnostics.Process.Start("http://www.lorvilia.example/");

		}

	}
}
