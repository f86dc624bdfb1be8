/*
 * Traces the route to a typed host. The name is resolved through DnsCache, then ICMP echoes with
 * TTL 1, 2, and so on up to MaxHops go to the first address. Each reply adds a row with the hop
 * number, the address that answered and the elapsed time, and the loop stops at the first echo the
 * host itself answers.
 */
namespace ProxyAnalyzer {
	using System;
	using System.Net;
	using System.Net.NetworkInformation;
	using System.Windows.Forms;

	using LiteHost;

	/// <summary>
	/// Tools > Traceroute: the route to HostName by ICMP echo with a growing TTL.
	/// </summary>
	public class TraceRouteForm: System.Windows.Forms.Form {
		private System.Windows.Forms.Label labelHost;
		private System.Windows.Forms.TextBox textBoxHost;
		private System.Windows.Forms.Button buttonTrace;
		private System.Windows.Forms.ListView listViewHops;
		private System.Windows.Forms.ColumnHeader columnHeaderHop;
		private System.Windows.Forms.ColumnHeader columnHeaderAddress;
		private System.Windows.Forms.ColumnHeader columnHeaderTime;

		/// <summary>
		/// Upper bound on the TTL; a host further away is never reached, and the list then ends at
		/// 30 rows.
		/// </summary>
		const int MaxHops = 30;

		public TraceRouteForm() {
			InitializeComponent();
		}

		public string HostName {
			get { return textBoxHost.Text; }
			set { textBoxHost.Text = value; }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.labelHost = new System.Windows.Forms.Label();
			this.textBoxHost = new System.Windows.Forms.TextBox();
			this.buttonTrace = new System.Windows.Forms.Button();
			this.listViewHops = new System.Windows.Forms.ListView();
			this.columnHeaderHop = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderAddress = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderTime = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// labelHost
			// 
			this.labelHost.Location = new System.Drawing.Point(8, 12);
			this.labelHost.Name = "labelHost";
			this.labelHost.Size = new System.Drawing.Size(40, 16);
			this.labelHost.Text = "Host:";
			// 
			// textBoxHost
			// 
			this.textBoxHost.Location = new System.Drawing.Point(52, 8);
			this.textBoxHost.Name = "textBoxHost";
			this.textBoxHost.Size = new System.Drawing.Size(200, 20);
			this.textBoxHost.TabIndex = 0;
			// 
			// buttonTrace
			// 
			this.buttonTrace.Location = new System.Drawing.Point(264, 7);
			this.buttonTrace.Name = "buttonTrace";
			this.buttonTrace.TabIndex = 1;
			this.buttonTrace.Text = "Trace";
			this.buttonTrace.Click += new System.EventHandler(this.buttonTrace_Click);
			// 
			// listViewHops
			// 
			this.listViewHops.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewHops.BackColor = System.Drawing.Color.WhiteSmoke;
			this.listViewHops.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																									 this.columnHeaderHop,
																																									 this.columnHeaderAddress,
																																									 this.columnHeaderTime});
			this.listViewHops.FullRowSelect = true;
			this.listViewHops.GridLines = true;
			this.listViewHops.Location = new System.Drawing.Point(8, 40);
			this.listViewHops.Name = "listViewHops";
			this.listViewHops.Size = new System.Drawing.Size(376, 260);
			this.listViewHops.TabIndex = 2;
			this.listViewHops.View = System.Windows.Forms.View.Details;
			// 
			// columnHeaderHop
			// 
			this.columnHeaderHop.Text = "Hop";
			this.columnHeaderHop.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeaderHop.Width = 40;
			// 
			// columnHeaderAddress
			// 
			this.columnHeaderAddress.Text = "Address";
			this.columnHeaderAddress.Width = 220;
			// 
			// columnHeaderTime
			// 
			this.columnHeaderTime.Text = "Time";
			this.columnHeaderTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeaderTime.Width = 80;
			// 
			// TraceRouteForm
			// 
			this.AcceptButton = this.buttonTrace;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(392, 308);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.labelHost,
																																	this.textBoxHost,
																																	this.buttonTrace,
																																	this.listViewHops});
			this.Name = "TraceRouteForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Traceroute";
			this.ResumeLayout(false);
		}
		#endregion

		private void buttonTrace_Click(object sender, System.EventArgs e) {
			listViewHops.Items.Clear();
			IPAddress[] addresses = DnsCache.Resolve(HostName).AddressList;
			// An unresolvable name yields an empty address list rather than an exception, so this
			// is the only check before pinging.
			if (addresses.Length == 0) {
				MessageBox.Show("Unable to resolve host " + HostName, this.Text,
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			Ping ping = new Ping();
			byte[] buffer = new byte[32];
			// Each echo goes one hop further; the router where the TTL runs out answers with its
			// own address, until the host itself answers.
			for (int nHop = 1; nHop <= MaxHops; ++nHop) {
				DateTime start = DateTime.Now;
				// Waits up to 3000 ms per hop; the second PingOptions argument forbids
				// fragmentation, and the 32 zero bytes are the echo payload.
				PingReply reply = ping.Send(addresses[0], 3000, buffer, new PingOptions(nHop, true));
				ListViewItem item = listViewHops.Items.Add(nHop.ToString());
				if (reply.Status == IPStatus.Success || reply.Status == IPStatus.TtlExpired) {
					item.SubItems.Add(reply.Address.ToString());
					item.SubItems.Add((int)(DateTime.Now - start).TotalMilliseconds + " ms");
				}
				else {
					item.SubItems.Add("*");
					item.SubItems.Add(reply.Status.ToString());
				}
				// Lets the list repaint between hops, since the whole loop runs on the UI thread
				// and each Send blocks it.
				Application.DoEvents();
				if (reply.Status == IPStatus.Success) {
					break;
				}
			}
		}
	}
}
