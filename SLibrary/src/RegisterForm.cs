/*
 * Modal dialog that collects a license key and returns it through static fields rather than the
 * form instance, so callers read RegisterForm.regKey and RegisterForm.OK after ShowDialog returns.
 * The Register button accepts only non-blank text exactly 32 characters long; Cancel just closes
 * the form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SLibrary
{
    /// <summary>
    /// Summary description for RegisterForm.
    /// </summary>
    public partial class RegisterForm : System.Windows.Forms.Form
    {

        /// <summary>
        /// Static, so once it is set true it stays true for later dialogs in the same process.
        /// </summary>
        public static bool OK=false;
        /// <summary>
        /// Shared with TrialForm, which writes "Trial" here; Authenticate reads it after either
        /// dialog closes.
        /// </summary>
        public static string regKey;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox LicenseTxt;
        private System.Windows.Forms.Button RegisterBttn;
        private System.Windows.Forms.Button CancelBttn;
        private System.Windows.Forms.ImageList imageListSettings;
        private System.Windows.Forms.Label label2;
    
        private System.ComponentModel.IContainer components;

        public RegisterForm()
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

        private void RegisterForm_Load(object sender, System.EventArgs e)
        {
        }




        private void RegisterBttn_Click(object sender, System.EventArgs e)
        {
            // The emptiness test trims the text, while the length test counts the text as typed.
            if (LicenseTxt.Text.Trim() == "")
                MessageBox.Show("Can not accept empty space ", "Error Key", MessageBoxButtons.OK, MessageBoxIcon.Error);
            else if (LicenseTxt.Text.Length!=32)
                MessageBox.Show("License Must be 32 Characters", "Error Key", MessageBoxButtons.OK, MessageBoxIcon.Error);

            else
            {
                OK = true;
                // The key is stored trimmed, and this is the value CheckLicense later writes to
                // the registry.
                regKey = LicenseTxt.Text.Trim();
                this.Close();
            }
        }

        /// <summary>
        /// Closing this way leaves OK and regKey unchanged.
        /// </summary>
        private void CancelBttn_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void label2_Click(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// label2 is shown only while the text is exactly 32 characters long.
        /// </summary>
        private void LicenseTxt_TextChanged(object sender, System.EventArgs e)
        {
            if (LicenseTxt.Text.Length != 32)
                label2.Visible = false;
            else
                label2.Visible = true;
        }


    }
}
