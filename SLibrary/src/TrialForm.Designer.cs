namespace SLibrary
{
    public partial class TrialForm
    {
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.Trialbttn = new System.Windows.Forms.Button();
            this.RegistrationCode = new System.Windows.Forms.Button();
            this.BuyNow = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(72, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(260, 48);
            this.label1.TabIndex = 1;
            this.label1.Text = "This copy is not registered. Continue with the trial version, enter your registration code or buy a license.";
            // 
            // Trialbttn
            // 
            this.Trialbttn.Location = new System.Drawing.Point(12, 72);
            this.Trialbttn.Name = "Trialbttn";
            this.Trialbttn.Size = new System.Drawing.Size(100, 23);
            this.Trialbttn.TabIndex = 2;
            this.Trialbttn.Text = "Trial";
            this.Trialbttn.Click += new System.EventHandler(this.Trialbttn_Click);
            // 
            // RegistrationCode
            // 
            this.RegistrationCode.Location = new System.Drawing.Point(122, 72);
            this.RegistrationCode.Name = "RegistrationCode";
            this.RegistrationCode.Size = new System.Drawing.Size(110, 23);
            this.RegistrationCode.TabIndex = 3;
            this.RegistrationCode.Text = "Registration code";
            this.RegistrationCode.Click += new System.EventHandler(this.RegistrationCode_Click);
            // 
            // BuyNow
            // 
            this.BuyNow.Location = new System.Drawing.Point(242, 72);
            this.BuyNow.Name = "BuyNow";
            this.BuyNow.Size = new System.Drawing.Size(90, 23);
            this.BuyNow.TabIndex = 4;
            this.BuyNow.Text = "Buy now";
            this.BuyNow.Click += new System.EventHandler(this.BuyNow_Click);
            // 
            // TrialForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(344, 108);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.pictureBox1,
                this.label1,
                this.Trialbttn,
                this.RegistrationCode,
                this.BuyNow});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrialForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Trial Version";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
