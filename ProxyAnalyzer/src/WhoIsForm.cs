/*
 * Sends one whois query for the typed host to the typed server on TCP port 43 and shows the whole
 * reply, or an exception's message, in a read-only text box.
 */
namespace ProxyAnalyzer {
	using System;
	using System.IO;
	using System.Net.Sockets;
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// Tools > WhoIs: asks a whois server (port 43) about HostName.
	/// </summary>
	public class WhoIsForm: System.Windows.Forms.Form {
		private System.Windows.Forms.Label labelServer;
		private System.Windows.Forms.TextBox textBoxServer;
		private System.Windows.Forms.Label labelHost;
		private System.Windows.Forms.TextBox textBoxHost;
		private System.Windows.Forms.Button buttonQuery;
		private System.Windows.Forms.TextBox textBoxReply;

		public WhoIsForm() {
			InitializeComponent();
		}

		public string HostName {
			get { return textBoxHost.Text; }
			set { textBoxHost.Text = value; }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.labelServer = new System.Windows.Forms.Label();
			this.textBoxServer = new System.Windows.Forms.TextBox();
			this.labelHost = new System.Windows.Forms.Label();
			this.textBoxHost = new System.Windows.Forms.TextBox();
			this.buttonQuery = new System.Windows.Forms.Button();
			this.textBoxReply = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// labelServer
			// 
			this.labelServer.Location = new System.Drawing.Point(8, 12);
			this.labelServer.Name = "labelServer";
			this.labelServer.Size = new System.Drawing.Size(80, 16);
			this.labelServer.Text = "WhoIs server:";
			// 
			// textBoxServer
			// 
			this.textBoxServer.Location = new System.Drawing.Point(92, 8);
			this.textBoxServer.Name = "textBoxServer";
			this.textBoxServer.Size = new System.Drawing.Size(160, 20);
			this.textBoxServer.TabIndex = 0;
			this.textBoxServer.Text = "whois.arin.net";
			// 
			// labelHost
			// 
			this.labelHost.Location = new System.Drawing.Point(8, 40);
			this.labelHost.Name = "labelHost";
			this.labelHost.Size = new System.Drawing.Size(80, 16);
			this.labelHost.Text = "Host:";
			// 
			// textBoxHost
			// 
			this.textBoxHost.Location = new System.Drawing.Point(92, 36);
			this.textBoxHost.Name = "textBoxHost";
			this.textBoxHost.Size = new System.Drawing.Size(160, 20);
			this.textBoxHost.TabIndex = 1;
			// 
			// buttonQuery
			// 
			this.buttonQuery.Location = new System.Drawing.Point(264, 35);
			this.buttonQuery.Name = "buttonQuery";
			this.buttonQuery.TabIndex = 2;
			this.buttonQuery.Text = "Query";
			this.buttonQuery.Click += new System.EventHandler(this.buttonQuery_Click);
			// 
			// textBoxReply
			// 
			this.textBoxReply.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxReply.BackColor = System.Drawing.Color.WhiteSmoke;
			this.textBoxReply.Location = new System.Drawing.Point(8, 68);
			this.textBoxReply.Multiline = true;
			this.textBoxReply.Name = "textBoxReply";
			this.textBoxReply.ReadOnly = true;
			this.textBoxReply.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxReply.Size = new System.Drawing.Size(456, 280);
			this.textBoxReply.TabIndex = 3;
			this.textBoxReply.WordWrap = false;
			// 
			// WhoIsForm
			// 
			this.AcceptButton = this.buttonQuery;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(472, 356);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.labelServer,
																																	this.textBoxServer,
																																	this.labelHost,
																																	this.textBoxHost,
																																	this.buttonQuery,
																																	this.textBoxReply});
			this.Name = "WhoIsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WhoIs";
			this.ResumeLayout(false);
		}
		#endregion

		private void buttonQuery_Click(object sender, System.EventArgs e) {
			try {
				// The whois protocol: the query and a line end, then the reply until the server
				// closes the connection.
				TcpClient client = new TcpClient(textBoxServer.Text, 43);
				// Reads wait at most 20 seconds; a slower server raises an exception, and the
				// catch shows its message as the reply.
				client.ReceiveTimeout = 20000;
				NetworkStream stream = client.GetStream();
				byte[] query = Encoding.ASCII.GetBytes(HostName + "\r\n");
				stream.Write(query, 0, query.Length);
				// ReadToEnd returns only when the server closes the connection, so the UI thread
				// is blocked until then.
				textBoxReply.Text = new StreamReader(stream, Encoding.ASCII).ReadToEnd();
				client.Close();
			}
			catch (Exception ex) {
				textBoxReply.Text = ex.Message;
			}
		}
	}
}
