namespace SLibrary
{
    public partial class RegisterForm
    {
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.LicenseTxt = new System.Windows.Forms.TextBox();
            this.RegisterBttn = new System.Windows.Forms.Button();
            this.CancelBttn = new System.Windows.Forms.Button();
            this.imageListSettings = new System.Windows.Forms.ImageList(this.components);
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(300, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Enter your 32 character license key:";
            // 
            // LicenseTxt
            // 
            this.LicenseTxt.Location = new System.Drawing.Point(12, 32);
            this.LicenseTxt.MaxLength = 64;
            this.LicenseTxt.Name = "LicenseTxt";
            this.LicenseTxt.Size = new System.Drawing.Size(260, 20);
            this.LicenseTxt.TabIndex = 1;
            this.LicenseTxt.TextChanged += new System.EventHandler(this.LicenseTxt_TextChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(278, 35);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(30, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "OK";
            this.label2.Visible = false;
            this.label2.Click += new System.EventHandler(this.label2_Click);
            // 
            // RegisterBttn
            // 
            this.RegisterBttn.Location = new System.Drawing.Point(116, 64);
            this.RegisterBttn.Name = "RegisterBttn";
            this.RegisterBttn.Size = new System.Drawing.Size(90, 23);
            this.RegisterBttn.TabIndex = 3;
            this.RegisterBttn.Text = "Register";
            this.RegisterBttn.Click += new System.EventHandler(this.RegisterBttn_Click);
            // 
            // CancelBttn
            // 
            this.CancelBttn.Location = new System.Drawing.Point(216, 64);
            this.CancelBttn.Name = "CancelBttn";
            this.CancelBttn.Size = new System.Drawing.Size(90, 23);
            this.CancelBttn.TabIndex = 4;
            this.CancelBttn.Text = "Cancel";
            this.CancelBttn.Click += new System.EventHandler(this.CancelBttn_Click);
            // 
            // imageListSettings
            // 
            this.imageListSettings.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // RegisterForm
            // 
            this.AcceptButton = this.RegisterBttn;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.CancelBttn;
            this.ClientSize = new System.Drawing.Size(320, 100);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.label1,
                this.LicenseTxt,
                this.label2,
                this.RegisterBttn,
                this.CancelBttn});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisterForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Registration";
            this.Load += new System.EventHandler(this.RegisterForm_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
