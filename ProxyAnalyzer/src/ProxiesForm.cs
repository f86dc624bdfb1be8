/*
 * A desktop form that keeps a list of proxies in a list view, checks each one on pools of worker
 * threads, and periodically writes the working ones to files. FillProxyList links every ProxyItem
 * to its row through the Tag of each, both ways. Continue calls Analyze, which marks rows as
 * queued and fills NamingQueue and VerifyQueue; setting ThreadCount then starts or resumes the
 * Naming and VerifyProxyList workers. Workers take items from the queues under each queue's
 * monitor and post row updates to the form's thread with BeginInvoke. Pause, Stop, the export
 * timer, sorting and the workers all share the listViewProxies monitor, and a listener thread
 * answers the anonymity checks.
 */
namespace ProxyAnalyzer {
	using System;
	using System.Threading;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Reflection;

	using LiteHost;
	using LiteLib;
	using SLibrary;


	public class ProxiesForm: System.Windows.Forms.Form {
		/// <summary>
		/// Worker slots for host-name lookups; a worker's Name is its slot index, and it keeps
		/// looping only while that index is below ThreadCount.
		/// </summary>
		Thread[] threadNaming;
		/// <summary>
		/// Rows whose host-name cell is empty, queued by Analyze for Naming.
		/// </summary>
		Queue NamingQueue;
		/// <summary>
		/// Every ProxyItem here has its ListViewItem in Tag once FillProxyList or Add has run.
		/// </summary>
		public ProxyList ProxyList;
		/// <summary>
		/// Proxies seen working at any export; timerExport_Tick adds to it only after Find returns
		/// -1, so it holds no duplicates added that way.
		/// </summary>
		public ProxyList ProxyListSuccessOnce;
		Thread[] threadsRun;
		/// <summary>
		/// Holds ProxyItems (each row's Tag), not rows; a worker may put an item back after its
		/// check.
		/// </summary>
		Queue VerifyQueue;
		string strSuccessOnceFile;
		/// <summary>
		/// Read by every worker at the top of its loop; Continue clears it and Stop sets it.
		/// </summary>
		bool StopThreads;
		int nUpdateMinuteCount;
		int nThreadCount;
		/// <summary>
		/// Backing fields for SuccessCount and FailCount; write through the properties so the
		/// status bar stays current.
		/// </summary>
		int nSuccessCount;
		int nFailCount;
		private System.Windows.Forms.ImageList imageListSettings;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.MenuItem menuItemOpen;
		private System.Windows.Forms.MenuItem menuItemSaveAs;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItemSettings;
		private System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.ToolBar toolBarMain;
		private System.Windows.Forms.ToolBarButton toolBarButtonListOpen;
		private System.Windows.Forms.ToolBarButton toolBarButtonListSave;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton toolBarButtonContinue;
		private System.Windows.Forms.ToolBarButton toolBarButtonPause;
		private System.Windows.Forms.ToolBarButton toolBarButtonStop;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButtonDeleteAll;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton toolBarButtonSettings;
		private System.Windows.Forms.ToolBarButton toolBarButton5;
		private System.Windows.Forms.ToolBarButton toolBarButtonWhoIs;
		private System.Windows.Forms.ToolBarButton toolBarButtonTraceroute;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItemEditEdit;
		private System.Windows.Forms.MenuItem menuItemEditAdd;
		private System.Windows.Forms.MenuItem menuItemEditDelete;
		private System.Windows.Forms.MenuItem menuItemWhoIs;
		private System.Windows.Forms.MenuItem menuItemTraceroute;
		private System.Windows.Forms.StatusBarPanel statusBarPanelRunning;
		private System.Windows.Forms.StatusBarPanel statusBarPanelOff;
		private System.Windows.Forms.StatusBarPanel statusBarPanelInProgress;
		private System.Windows.Forms.StatusBarPanel statusBarPanelMemory;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.Timer timerMemory;
		private System.Windows.Forms.Timer timerAnalyze;
		private System.Windows.Forms.TextBox textBoxProxyStatus;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ListView listViewProxies;
		private System.Windows.Forms.ColumnHeader columnHeaderIP;
		private System.Windows.Forms.ColumnHeader columnHeaderDomain;
		private System.Windows.Forms.ColumnHeader columnHeaderPort;
		private System.Windows.Forms.ColumnHeader columnHeaderType;
		private System.Windows.Forms.ColumnHeader columnHeaderAnno;
		private System.Windows.Forms.ColumnHeader columnHeaderSpeed;
		private System.Windows.Forms.ColumnHeader columnHeaderLocation;
		private System.Windows.Forms.ColumnHeader columnHeaderSuccess;
		private System.Windows.Forms.ColumnHeader columnHeaderFail;
		private System.Windows.Forms.ColumnHeader columnHeaderError;
		private System.Windows.Forms.ColumnHeader columnHeaderStatus;
		private System.Windows.Forms.ColumnHeader columnHeaderRank;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItemCopyAsText;
		private System.Windows.Forms.MenuItem menuItemCopyAsXML;
		private System.Windows.Forms.Timer timerExport;
		/// <summary>
		/// Sort direction for the next column click; flipped after each click.
		/// </summary>
		public bool Ascending = true;

		/// <summary>
		/// The file is read only when the path differs from the current one, so the first
		/// assignment in ProxiesForm_Load always reads it (the field starts null). A path ending in
		/// .xml uses Load; any other extension uses Import. Trial and the current row count are
		/// passed along with the path.
		/// </summary>
		private string SuccessOnceFile {
			get { return strSuccessOnceFile; }
			set {
				if (strSuccessOnceFile != value) {
					if (Path.GetExtension(value).ToLower() == ".xml") {
						ProxyListSuccessOnce.Load(value, Trial, listViewProxies.Items.Count);
					}
					else {
						ProxyListSuccessOnce.Import(value, Trial, listViewProxies.Items.Count);
					}
				}
				strSuccessOnceFile = value;
			}
		}

		/// <summary>
		/// Converts minutes to milliseconds: 20 minutes gives 20 * 1000 * 60 = 1,200,000 ms. The
		/// timer is stopped and restarted only if it was running and the value changed, so the new
		/// interval starts counting at once. The product must stay a positive int, so the value
		/// must be between 1 and 35,791, or the Timer rejects the interval.
		/// </summary>
		private int AnalyzeMinuteCount {
			get { return nAnalyzeMinuteCount; }
			set {
				bool bStarted = (nAnalyzeMinuteCount != value) && timerAnalyze.Enabled;
				if (bStarted) {
					timerAnalyze.Stop();
				}
				nAnalyzeMinuteCount = value;
				timerAnalyze.Interval = nAnalyzeMinuteCount * 1000 * 60;
				if (bStarted) {
					timerAnalyze.Start();
				}
			}
		}
		/// <summary>
		/// Unlike AnalyzeMinuteCount, this setter starts or stops the analyze timer each time it is
		/// set, even if the value is the same.
		/// </summary>
		private bool Reanalyze {
			get { return bReanalyze; }
			set {
				bReanalyze = value;
				if (bReanalyze) {
					timerAnalyze.Start();
				}
				else {
					timerAnalyze.Stop();
				}
			}
		}
		/// <summary>
		/// Same stop, set and restart pattern as AnalyzeMinuteCount, applied to the export timer.
		/// </summary>
		private int UpdateMinuteCount {
			get { return nUpdateMinuteCount; }
			set {
				bool bStarted = (nUpdateMinuteCount != value) && timerExport.Enabled;
				if (bStarted) {
					timerExport.Stop();
				}

				nUpdateMinuteCount = value;
				timerExport.Interval = nUpdateMinuteCount * 1000 * 60;

				if (bStarted) {
					timerExport.Start();
				}
			}
		}

		/// <summary>
		/// How many rows, counted by index after the rank sort, the export may write; only working
		/// rows among them are written.
		/// </summary>
		private int UpdateProxyCount {
			get { return nUpdateProxyCount; }
			set { nUpdateProxyCount = value; }
		}

		/// <summary>
		/// The same count of naming and verify workers is started, both indexed from 0. Lowering
		/// the count lets workers whose index is now too high leave their loop at the next check.
		/// Slot arrays hold 100 threads, so a count above 100 throws past the last slot; the catch
		/// ends the loops there, with slots 0 to 99 already started.
		/// </summary>
		private int ThreadCount {
			get { return nThreadCount; }
			set {
				try {
					nThreadCount = value;
					for (int i = 0; i < nThreadCount; ++i) {
						// For each slot, a suspended worker, or one still asked to suspend, is
						// resumed. Otherwise a new worker is started in that slot.
						if ((threadNaming[i] == null) || ((threadNaming[i].ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) == 0)) {
							threadNaming[i] = new Thread(new ThreadStart(Naming));
							threadNaming[i].Name = i.ToString();
							threadNaming[i].Start();
						}
						else {
							threadNaming[i].Resume();
						}
					}
					for (int i = 0; i < nThreadCount; ++i) {
						if ((threadsRun[i] == null) || ((threadsRun[i].ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) == 0)) {
							threadsRun[i] = new Thread(new ThreadStart(VerifyProxyList));
							threadsRun[i].Name = i.ToString();
							threadsRun[i].Start();
						}
						else {
							threadsRun[i].Resume();
						}
					}
				}
				catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Changing either count also updates the in-progress panel, computed as list size minus
		/// both counts: 100 proxies with 30 working and 10 failed show 60.
		/// </summary>
		private int SuccessCount {
			get { return nSuccessCount; }
			set {
				nSuccessCount = value;
				statusBarPanelRunning.Text = Commas(nSuccessCount);
				statusBarPanelInProgress.Text = Commas(ProxyList.Count - SuccessCount - FailCount);
			}
		}

		private int FailCount {
			get { return nFailCount; }
			set {
				nFailCount = value;
				statusBarPanelOff.Text = Commas(nFailCount);
				statusBarPanelInProgress.Text = Commas(ProxyList.Count - SuccessCount - FailCount);
			}
		}

		/// <summary>
		/// Null when no listener thread has been started, or after StopListen; StartListen tests
		/// this.
		/// </summary>
		private System.Threading.Thread threadVerifyListen = null;
		private TcpListener listener = null;
		/// <summary>
		/// Auto-reset event that the listener thread sets once per start, on a successful bind or a
		/// failed one; StartListen waits on it.
		/// </summary>
		private AutoResetEvent listenerBound = new AutoResetEvent(false);
		/// <summary>
		/// Set in ProxiesForm_Load when authentication does not return status 1, then passed to
		/// list loading and to the About box.
		/// </summary>
		bool Trial = false;

		//
		// Settings
		//

		string CheckNonAnonymousAddress = 
			Settings.GetValue("Check proxy address", "www.microsoft.com");
		/// <summary>
		/// These settings are read when the form is built; ShowSettings reads them again after its
		/// dialog is confirmed.
		/// </summary>
		int CheckAnonymousPort = Settings.GetValue("Check Anonymous Port", 8888);
		int CheckNonAnonymousPort = Settings.GetValue("Check proxy port", 80);
		int CheckSendTimeOut = Settings.GetValue("Proxy send time out", 20);
		int CheckReceiveTimeOut = 
			Settings.GetValue("Proxy receive time out", 20);
		/// <summary>
		/// Chooses which check ResolveType runs, and whether the local listener thread must be
		/// running.
		/// </summary>
		bool TestAnonymous = Settings.GetValue("Local address and port", false);
		string ExportFile = Settings.GetValue("Export file", "RunningProxies.xml");
		int nAnalyzeMinuteCount = 
			Settings.GetValue("Analyze minute count", 1200000);
		bool bReanalyze = Settings.GetValue("Reanalyze", false);

		private int nUpdateProxyCount = 
			Settings.GetValue("Update proxy count", 20);

		/// <summary>
		/// The slot arrays are sized here; ThreadCount and the worker loops index into them.
		/// </summary>
		public ProxiesForm() {
			InitializeComponent();

			ProxyList = new ProxyList();
			ProxyListSuccessOnce = new ProxyList();
			VerifyQueue = new Queue();
			NamingQueue = new Queue();
			threadNaming = new Thread[100];
			threadsRun = new Thread[100];
		}

		protected override void Dispose( bool disposing ) {
			// Stop runs first so no worker changes the list while it is saved to the startup
			// folder and the settings are written.
			Stop();
			ProxyList.Save(Application.StartupPath + "\\ProxyList.xml");
			Settings.SetValue(this);

			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProxiesForm));
			this.imageListSettings = new System.Windows.Forms.ImageList(this.components);
			this.timerExport = new System.Windows.Forms.Timer(this.components);
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelRunning = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelOff = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelInProgress = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelMemory = new System.Windows.Forms.StatusBarPanel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemOpen = new System.Windows.Forms.MenuItem();
			this.menuItemSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemEditAdd = new System.Windows.Forms.MenuItem();
			this.menuItemEditEdit = new System.Windows.Forms.MenuItem();
			this.menuItemEditDelete = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItemSettings = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItemWhoIs = new System.Windows.Forms.MenuItem();
			this.menuItemTraceroute = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.toolBarMain = new System.Windows.Forms.ToolBar();
			this.toolBarButtonListOpen = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonListSave = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonContinue = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonPause = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonStop = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonDeleteAll = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSettings = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonWhoIs = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonTraceroute = new System.Windows.Forms.ToolBarButton();
			this.timerMemory = new System.Windows.Forms.Timer(this.components);
			this.timerAnalyze = new System.Windows.Forms.Timer(this.components);
			this.textBoxProxyStatus = new System.Windows.Forms.TextBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.listViewProxies = new System.Windows.Forms.ListView();
			this.columnHeaderIP = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDomain = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderPort = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderAnno = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderSpeed = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderLocation = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderSuccess = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderFail = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderRank = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderError = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderStatus = new System.Windows.Forms.ColumnHeader();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItemCopyAsText = new System.Windows.Forms.MenuItem();
			this.menuItemCopyAsXML = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelRunning)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelOff)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelInProgress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMemory)).BeginInit();
			this.SuspendLayout();
			// 
			// imageListSettings
			// 
			this.imageListSettings.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListSettings.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListSettings.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListSettings.ImageStream")));
			this.imageListSettings.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// timerExport
			// 
			this.timerExport.Tick += new System.EventHandler(this.timerExport_Tick);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 579);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																																									 this.statusBarPanel1,
																																									 this.statusBarPanelRunning,
																																									 this.statusBarPanelOff,
																																									 this.statusBarPanelInProgress,
																																									 this.statusBarPanelMemory});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(792, 22);
			this.statusBar1.TabIndex = 8;
			// 
			// statusBarPanel1
			// 
			this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanel1.Width = 583;
			// 
			// statusBarPanelRunning
			// 
			this.statusBarPanelRunning.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanelRunning.Icon = ((System.Drawing.Icon)(resources.GetObject("statusBarPanelRunning.Icon")));
			this.statusBarPanelRunning.Width = 31;
			// 
			// statusBarPanelOff
			// 
			this.statusBarPanelOff.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanelOff.Icon = ((System.Drawing.Icon)(resources.GetObject("statusBarPanelOff.Icon")));
			this.statusBarPanelOff.Width = 31;
			// 
			// statusBarPanelInProgress
			// 
			this.statusBarPanelInProgress.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanelInProgress.Icon = ((System.Drawing.Icon)(resources.GetObject("statusBarPanelInProgress.Icon")));
			this.statusBarPanelInProgress.Width = 31;
			// 
			// statusBarPanelMemory
			// 
			this.statusBarPanelMemory.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																							this.menuItem1,
																																							this.menuItem3,
																																							this.menuItem7,
																																							this.menuItem9,
																																							this.menuItem2});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																							this.menuItemOpen,
																																							this.menuItemSaveAs,
																																							this.menuItem8,
																																							this.menuItemExit});
			this.menuItem1.Text = "&File";
			// 
			// menuItemOpen
			// 
			this.menuItemOpen.Index = 0;
			this.menuItemOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuItemOpen.Text = "Open...";
			this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
			// 
			// menuItemSaveAs
			// 
			this.menuItemSaveAs.Index = 1;
			this.menuItemSaveAs.Text = "Save &As...";
			this.menuItemSaveAs.Click += new System.EventHandler(this.menuItemSaveAs_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 2;
			this.menuItem8.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 3;
			this.menuItemExit.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.menuItemExit.Text = "E&xit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																							this.menuItemEditAdd,
																																							this.menuItemEditEdit,
																																							this.menuItemEditDelete});
			this.menuItem3.Text = "&Edit";
			// 
			// menuItemEditAdd
			// 
			this.menuItemEditAdd.Index = 0;
			this.menuItemEditAdd.Text = "&Add...";
			this.menuItemEditAdd.Click += new System.EventHandler(this.menuItemEditAdd_Click);
			// 
			// menuItemEditEdit
			// 
			this.menuItemEditEdit.Index = 1;
			this.menuItemEditEdit.Text = "&Edit...";
			this.menuItemEditEdit.Click += new System.EventHandler(this.menuItemEditEdit_Click);
			// 
			// menuItemEditDelete
			// 
			this.menuItemEditDelete.Index = 2;
			this.menuItemEditDelete.Text = "&Delete...";
			this.menuItemEditDelete.Click += new System.EventHandler(this.menuItemEditDelete_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 2;
			this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																							this.menuItemSettings});
			this.menuItem7.Text = "&Options";
			// 
			// menuItemSettings
			// 
			this.menuItemSettings.Index = 0;
			this.menuItemSettings.Text = "&Settings...";
			this.menuItemSettings.Click += new System.EventHandler(this.menuItemSettings_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 3;
			this.menuItem9.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																							this.menuItemWhoIs,
																																							this.menuItemTraceroute});
			this.menuItem9.Text = "&Tools";
			// 
			// menuItemWhoIs
			// 
			this.menuItemWhoIs.Index = 0;
			this.menuItemWhoIs.Text = "WhoIs...";
			this.menuItemWhoIs.Click += new System.EventHandler(this.menuItemWhoIs_Click);
			// 
			// menuItemTraceroute
			// 
			this.menuItemTraceroute.Index = 1;
			this.menuItemTraceroute.Text = "Traceroute...";
			this.menuItemTraceroute.Click += new System.EventHandler(this.menuItemTraceroute_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 4;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																							this.menuItemAbout});
			this.menuItem2.Text = "&Help";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 0;
			this.menuItemAbout.Text = "&About...";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// imageList2
			// 
			this.imageList2.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// toolBarMain
			// 
			this.toolBarMain.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																																									this.toolBarButtonListOpen,
																																									this.toolBarButtonListSave,
																																									this.toolBarButton3,
																																									this.toolBarButtonContinue,
																																									this.toolBarButtonPause,
																																									this.toolBarButtonStop,
																																									this.toolBarButton1,
																																									this.toolBarButtonDeleteAll,
																																									this.toolBarButton2,
																																									this.toolBarButtonSettings,
																																									this.toolBarButton5,
																																									this.toolBarButtonWhoIs,
																																									this.toolBarButtonTraceroute});
			this.toolBarMain.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolBarMain.DropDownArrows = true;
			this.toolBarMain.ImageList = this.imageList2;
			this.toolBarMain.Name = "toolBarMain";
			this.toolBarMain.ShowToolTips = true;
			this.toolBarMain.Size = new System.Drawing.Size(792, 25);
			this.toolBarMain.TabIndex = 9;
			this.toolBarMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarMain_ButtonClick);
			// 
			// toolBarButtonListOpen
			// 
			this.toolBarButtonListOpen.ImageIndex = 0;
			this.toolBarButtonListOpen.ToolTipText = "Load proxies list";
			// 
			// toolBarButtonListSave
			// 
			this.toolBarButtonListSave.ImageIndex = 1;
			this.toolBarButtonListSave.ToolTipText = "Save proxies list";
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonContinue
			// 
			this.toolBarButtonContinue.ImageIndex = 2;
			this.toolBarButtonContinue.ToolTipText = "Run analysis process";
			// 
			// toolBarButtonPause
			// 
			this.toolBarButtonPause.Enabled = false;
			this.toolBarButtonPause.ImageIndex = 3;
			this.toolBarButtonPause.ToolTipText = "Pause analysis process";
			// 
			// toolBarButtonStop
			// 
			this.toolBarButtonStop.Enabled = false;
			this.toolBarButtonStop.ImageIndex = 4;
			this.toolBarButtonStop.ToolTipText = "Stop analysis process";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonDeleteAll
			// 
			this.toolBarButtonDeleteAll.ImageIndex = 5;
			this.toolBarButtonDeleteAll.ToolTipText = "Delete selected proxies";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonSettings
			// 
			this.toolBarButtonSettings.ImageIndex = 6;
			this.toolBarButtonSettings.ToolTipText = "Settings";
			// 
			// toolBarButton5
			// 
			this.toolBarButton5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonWhoIs
			// 
			this.toolBarButtonWhoIs.ImageIndex = 7;
			this.toolBarButtonWhoIs.ToolTipText = "WhoIs";
			// 
			// toolBarButtonTraceroute
			// 
			this.toolBarButtonTraceroute.ImageIndex = 8;
			this.toolBarButtonTraceroute.ToolTipText = "Traceroute";
			// 
			// timerMemory
			// 
			this.timerMemory.Enabled = true;
			this.timerMemory.Interval = 1000;
			this.timerMemory.Tick += new System.EventHandler(this.timerMemory_Tick);
			// 
			// timerAnalyze
			// 
			this.timerAnalyze.Tick += new System.EventHandler(this.timerAnalyze_Tick);
			// 
			// textBoxProxyStatus
			// 
			this.textBoxProxyStatus.BackColor = System.Drawing.Color.WhiteSmoke;
			this.textBoxProxyStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.textBoxProxyStatus.Location = new System.Drawing.Point(0, 467);
			this.textBoxProxyStatus.Multiline = true;
			this.textBoxProxyStatus.Name = "textBoxProxyStatus";
			this.textBoxProxyStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxProxyStatus.Size = new System.Drawing.Size(792, 112);
			this.textBoxProxyStatus.TabIndex = 13;
			this.textBoxProxyStatus.Text = "";
			this.textBoxProxyStatus.WordWrap = false;
			this.textBoxProxyStatus.TextChanged += new System.EventHandler(this.textBoxProxyStatus_TextChanged);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 464);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(792, 3);
			this.splitter1.TabIndex = 14;
			this.splitter1.TabStop = false;
			// 
			// listViewProxies
			// 
			this.listViewProxies.BackColor = System.Drawing.Color.WhiteSmoke;
			this.listViewProxies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																											 this.columnHeaderIP,
																																											 this.columnHeaderDomain,
																																											 this.columnHeaderPort,
																																											 this.columnHeaderType,
																																											 this.columnHeaderAnno,
																																											 this.columnHeaderSpeed,
																																											 this.columnHeaderLocation,
																																											 this.columnHeaderSuccess,
																																											 this.columnHeaderFail,
																																											 this.columnHeaderRank,
																																											 this.columnHeaderError,
																																											 this.columnHeaderStatus});
			this.listViewProxies.ContextMenu = this.contextMenu1;
			this.listViewProxies.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewProxies.FullRowSelect = true;
			this.listViewProxies.GridLines = true;
			this.listViewProxies.HideSelection = false;
			this.listViewProxies.Location = new System.Drawing.Point(0, 25);
			this.listViewProxies.Name = "listViewProxies";
			this.listViewProxies.Size = new System.Drawing.Size(792, 439);
			this.listViewProxies.SmallImageList = this.imageListSettings;
			this.listViewProxies.TabIndex = 15;
			this.listViewProxies.View = System.Windows.Forms.View.Details;
			this.listViewProxies.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewProxies_ColumnClick);
			this.listViewProxies.SelectedIndexChanged += new System.EventHandler(this.listViewProxies_SelectedIndexChanged);
			// 
			// columnHeaderIP
			// 
			this.columnHeaderIP.Text = "IP";
			this.columnHeaderIP.Width = 110;
			// 
			// columnHeaderDomain
			// 
			this.columnHeaderDomain.Text = "Host name";
			this.columnHeaderDomain.Width = 120;
			// 
			// columnHeaderPort
			// 
			this.columnHeaderPort.Text = "Port";
			this.columnHeaderPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeaderPort.Width = 43;
			// 
			// columnHeaderType
			// 
			this.columnHeaderType.Text = "Type";
			this.columnHeaderType.Width = 43;
			// 
			// columnHeaderAnno
			// 
			this.columnHeaderAnno.Text = "Annonymous";
			this.columnHeaderAnno.Width = 40;
			// 
			// columnHeaderSpeed
			// 
			this.columnHeaderSpeed.Text = "Speed";
			this.columnHeaderSpeed.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeaderSpeed.Width = 50;
			// 
			// columnHeaderLocation
			// 
			this.columnHeaderLocation.Text = "Location";
			this.columnHeaderLocation.Width = 100;
			// 
			// columnHeaderSuccess
			// 
			this.columnHeaderSuccess.Text = "Success count";
			this.columnHeaderSuccess.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// columnHeaderFail
			// 
			this.columnHeaderFail.Text = "Fail count";
			this.columnHeaderFail.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// columnHeaderRank
			// 
			this.columnHeaderRank.Text = "Rank";
			this.columnHeaderRank.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeaderRank.Width = 50;
			// 
			// columnHeaderError
			// 
			this.columnHeaderError.Text = "Error";
			this.columnHeaderError.Width = 300;
			// 
			// columnHeaderStatus
			// 
			this.columnHeaderStatus.Text = "Status";
			this.columnHeaderStatus.Width = 0;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																								 this.menuItemCopyAsText,
																																								 this.menuItemCopyAsXML});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// menuItemCopyAsText
			// 
			this.menuItemCopyAsText.Index = 0;
			this.menuItemCopyAsText.Text = "Copy as &text";
			this.menuItemCopyAsText.Click += new System.EventHandler(this.menuItemCopyAsText_Click);
			// 
			// menuItemCopyAsXML
			// 
			this.menuItemCopyAsXML.Index = 1;
			this.menuItemCopyAsXML.Text = "Copy as &XML";
			this.menuItemCopyAsXML.Click += new System.EventHandler(this.menuItemCopyAsXML_Click);
			// 
			// ProxiesForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 601);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.listViewProxies,
																																	this.splitter1,
																																	this.textBoxProxyStatus,
																																	this.toolBarMain,
																																	this.statusBar1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "ProxiesForm";
			this.Text = "ProxyWizard";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.ProxiesForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelRunning)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelOff)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelInProgress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMemory)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			// Runs the message loop with this form as the main window; closing it ends the
			// program.
			Application.Run(new ProxiesForm());
		}

		private void ProxiesForm_Load(object sender, System.EventArgs e) {

			SplashScreen ssForm = new SplashScreen();
			// The splash screen is modal, so authentication starts only after it closes.
			ssForm.ShowDialog();

			// The form stays disabled while authentication runs, so no command runs before Trial
			// is known.
			this.Enabled = false;

			Authenticate WitchCraft = new Authenticate("ProxyWizard");
			WitchCraft.AuthenticateUser();
			if (WitchCraft.status != 1) {
				Trial = true;
			}

			this.Enabled = true;

			// Settings are applied to the form before the list is loaded, since loading reads
			// Trial and the row count.
			Settings.GetValue(this);
			ProxyList.Load(
				Application.StartupPath + "\\ProxyList.xml", Trial, 
				listViewProxies.Items.Count);
			FillProxyList();
			// Assigning the property, not the field, makes the setter load the success-once list.
			SuccessOnceFile = Settings.GetValue("Success once file", "SuccessOnceProxies.xml");
			// The anonymity check chosen in Settings needs its listener from the start.
			if (TestAnonymous) {
				StartListen();
			}
		}

		private void Naming() {
			// Each worker runs until Stop, until its slot falls outside ThreadCount, or until the
			// queue is empty: Dequeue on an empty Queue throws InvalidOperationException, and the
			// catch releases the monitor before leaving.
			while (!StopThreads && 
				(int.Parse(Thread.CurrentThread.Name) < ThreadCount)) {

				Monitor.Enter(NamingQueue);
				ListViewItem itemNaming;
				try {
					itemNaming = (ListViewItem)NamingQueue.Dequeue();
				}
				catch (Exception) {
					Monitor.Exit(NamingQueue);
					break;
				}
				Monitor.Exit(NamingQueue);

				// The lookup runs outside both locks, so one slow resolution holds up no other
				// worker.
				IPHostEntry HostEntry = DnsCache.Resolve(itemNaming.Text);
					
				// Only the form's thread may change its controls, so the cells are handed to it.
				Monitor.Enter(listViewProxies);
				BeginInvoke((MethodInvoker)delegate {
					try {
						itemNaming.SubItems[1].Text =HostEntry.HostName;

						// The location comes from the last dot-separated label of the host name: a
						// name ending in ".de" gives "de", which Countries.GetCountry maps; any
						// exception here leaves both cells as they were.
						string strDomain = Path.GetExtension(HostEntry.HostName);
						string strCountry = strDomain.TrimStart('.');
						// Reset domain names first, as they occupy all country codes
						if (strCountry.ToLower() == "com") {
							itemNaming.SubItems[6].Text = "Commercial";
						}
						else if (strCountry.ToLower() == "net") {
							itemNaming.SubItems[6].Text = "Network";
						}
						else {
							itemNaming.SubItems[6].Text = Countries.GetCountry(strCountry);
						}
					}
					catch (Exception) {
					}
				});
				Monitor.Exit(listViewProxies);
			}
		}
		
		/// <summary>
		/// Same loop and exit rules as Naming, fed by VerifyQueue.
		/// </summary>
		private void VerifyProxyList() {
			while (!StopThreads && 
				(int.Parse(Thread.CurrentThread.Name) < ThreadCount)) {

				Monitor.Enter(VerifyQueue);
				ProxyItem item;
				try {
					item = (ProxyItem)VerifyQueue.Dequeue();
				}
				catch (Exception) {
					Monitor.Exit(VerifyQueue);
					break;
				}
				Monitor.Exit(VerifyQueue);

				// The current check settings are copied onto the item before each check, so a
				// change made in ShowSettings applies from the next item a worker takes.
				item.CheckAnonymousPort = CheckAnonymousPort;
				item.CheckNonAnonymousAddress = CheckNonAnonymousAddress;
				item.CheckNonAnonymousPort = CheckNonAnonymousPort;
				item.CheckSendTimeOut = CheckSendTimeOut;
				item.CheckReceiveTimeOut = CheckReceiveTimeOut;

				bool bStatus = false;
				string strLog = "";

				// Reanalyze
				try {
					// A proxy that had a type before its check and ends with Undefined gets that type
					// back and is queued again. A proxy with no type that fails ends failed.
					ProxyItem.ProxyType ptLastTime = item.Type;
					bStatus = item.ResolveType(TestAnonymous, ref strLog);
					if (item.Type == ProxyItem.ProxyType.Undefined && ptLastTime != ProxyItem.ProxyType.Undefined) {
						item.Type = ptLastTime;
						Monitor.Enter(VerifyQueue);
						try {
							VerifyQueue.Enqueue(item);
						}
						catch (Exception) {
							Monitor.Exit(VerifyQueue);
							break;
						}
						Monitor.Exit(VerifyQueue);
					}
				}
				catch (Exception ex) {
					Monitor.Enter(listViewProxies);
					// The exception's message goes to the Error column; the row is still updated
					// below with bStatus false.
					BeginInvoke((MethodInvoker)delegate { ((ListViewItem)item.Tag).SubItems[10].Text = ex.Message; });
					Monitor.Exit(listViewProxies);
				}

				// Row updates from all workers are handed, each in one piece, to the form's thread,
				// the only one that may change its controls. The handover runs under the
				// listViewProxies monitor, which Pause, the export timer and column sorting take too;
				// BeginInvoke does not wait, so no worker waits for the form while it holds the lock.
				Monitor.Enter(listViewProxies);
				try {
					BeginInvoke((MethodInvoker)delegate { ProxyListVerify((ListViewItem)item.Tag, item, bStatus, strLog); });
				}
				catch (Exception) {
					Monitor.Exit(listViewProxies);
					break;
				}
				Monitor.Exit(listViewProxies);
			}
			
			// When the queue has drained, the worker leaving the loop has the form's thread restore
			// the toolbar to its idle state.
			if (VerifyQueue.Count == 0) {
				BeginInvoke((MethodInvoker)delegate {
					toolBarButtonPause.Enabled = false;
					toolBarButtonStop.Enabled = false;
					toolBarButtonContinue.Enabled = true;
				});
			}
		}

		/// <summary>
		/// Runs on the form's thread, posted by VerifyProxyList. Working rows add to SuccessCount;
		/// failed rows add to FailCount unless the row already showed the failed image.
		/// </summary>
		public void ProxyListVerify(
			ListViewItem item,
			ProxyItem proxy,
			bool bStatus,
		  string strLog) {
			
			// ImageIndex encodes the row state: 0 means working, 1 means failed, 2 means queued
			// for checking. The branch on 1 leaves FailCount as it is for a row that was already
			// counted failed.
			if (bStatus) { 
				++SuccessCount;
			}
			else if (item.ImageIndex == 1) {
			}
			else {
				++FailCount;
			}
			item.ImageIndex = bStatus ? 0 : 1;

			item.SubItems[3].Text = proxy.TypeString;
			// The anonymous column shows "-" for a failed check, since no anonymity result exists
			// then.
			item.SubItems[4].Text = bStatus ? 
				(proxy.Anonymous ? "yes" : "no") : "-";
			item.SubItems[5].Text = proxy.Speed.ToString();
			item.SubItems[7].Text = proxy.SuccessCount.ToString();
			item.SubItems[8].Text = proxy.FailCount.ToString();
			int nRank = 0;
			// Rank is successes plus the success percentage, using integer division: 3 successes
			// and 1 failure give 3 + 300 / 4 = 78. With no checks yet the sum is 0, and the
			// division is skipped to avoid dividing by zero.
			if (proxy.SuccessCount + proxy.FailCount > 0) {
				nRank = proxy.SuccessCount + proxy.SuccessCount*100/
					(proxy.SuccessCount + proxy.FailCount);
			}
			item.SubItems[9].Text = nRank.ToString();
			// Column 11 holds the check log; selecting a row copies it to the status box.
			item.SubItems[11].Text = strLog;
		}

		private void VerifyListener() {

			// Prepare
			try {
				// Binds the configured port on every local address.
				listener = new TcpListener(CheckAnonymousPort);
				listener.Start();
			}
			catch (Exception e) {
				// The event is set before the message box opens, so StartListen is not held up by
				// the modal box.
				listenerBound.Set();
				MessageBox.Show(e.Message + "\r\n\r\nMay be another version of the application in the memory!",
					this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			listenerBound.Set();

			// Wait for incoming connections
			while (true) {
				// Each accepted connection gets the caller's IP address, sent back as ASCII text,
				// and is then closed. The anonymity test uses this reply to see which address a
				// proxy exposes. Once StopListen stops the listener, the wait ends with an
				// exception, and the thread ends.
				Socket socket;
				try {
					socket = listener.AcceptSocket();
				}
				catch (Exception) {
					return;
				}

				// Only the remote address is sent, with no port and no line ending; closing the
				// socket marks the end of the reply.
				string strAddress = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
				byte[] buff = Encoding.ASCII.GetBytes(strAddress);
				
				socket.Send(buff, 0, buff.Length, SocketFlags.None);
				socket.Close();
			}

		}

		private void FillProxyList() {
			// Sorting is turned off so the new rows are appended in list order.
			listViewProxies.Sorting = SortOrder.None;
			listViewProxies.ListViewItemSorter = null;
			foreach (ProxyItem item in ProxyList) {
				// A proxy that already has its row keeps it; only new proxies get one.
				if (item.Tag != null) continue;
				// Columns by index: 0 IP, 1 host name, 2 port, 3 type, 4 anonymous, 5 speed, 6
				// location, 7 successes, 8 failures, 9 rank, 10 error, 11 log. Image 0 is used for
				// a row not yet checked.
				ListViewItem itemNew = listViewProxies.Items.Add(item.IP, 0);
				itemNew.SubItems.Add("");
				itemNew.SubItems.Add(item.Port.ToString());
				itemNew.SubItems.Add(item.TypeString);
				itemNew.SubItems.Add(item.Anonymous ? "yes" : "no");
				itemNew.SubItems.Add(item.Speed.ToString());
				itemNew.SubItems.Add(""); // Location
				itemNew.SubItems.Add(item.SuccessCount.ToString());
				itemNew.SubItems.Add(item.FailCount.ToString());
				int nRank = 0;
				if (item.SuccessCount + item.FailCount > 0) {
					nRank = item.SuccessCount + item.SuccessCount*100/
						(item.SuccessCount + item.FailCount);
				}
				itemNew.SubItems.Add(nRank.ToString()); // Rank
				itemNew.SubItems.Add(""); // Error
				itemNew.SubItems.Add(""); // Status

				// The two-way link lets workers reach a row from its ProxyItem, and lets the UI
				// reach a ProxyItem from its row.
				itemNew.Tag = item;
				item.Tag = itemNew;
			}
		}

		//
		// Menu Commands
		//
		
		private void Edit() {
			// Only the first selected row is edited.
			if (listViewProxies.SelectedItems.Count == 0) return;

			ListViewItem item = listViewProxies.SelectedItems[0];
			ProxyForm dlg = new ProxyForm();
			dlg.textBoxAddress.Text = item.Text;
			dlg.comboBoxPort.Text = item.SubItems[2].Text;
			// Combo index and type text match one to one: index 0 is "-", 1 "H", 2 "S4", 3 "S5". A
			// type text not in the table leaves the combo's own default selection.
			string[] strType = { "-", "H", "S4", "S5" };
			for (int i = 0; i < strType.Length; ++i) {
				if (strType[i] == item.SubItems[3].Text) {
					dlg.comboBoxType.SelectedIndex = i;
					break;
				}
			}
			if (dlg.ShowDialog() == DialogResult.OK) {
				item.Text = dlg.textBoxAddress.Text;
				item.SubItems[2].Text = dlg.comboBoxPort.Text;
				item.SubItems[3].Text = strType[dlg.comboBoxType.SelectedIndex];
				ProxyItem proxy = (ProxyItem)item.Tag;
				proxy.IP = item.Text;             // Change IP
				// The port must parse as an int; int.Parse throws on other text, after the row's
				// cells have already been changed.
				proxy.Port = int.Parse(dlg.comboBoxPort.Text);
				proxy.TypeString = strType[dlg.comboBoxType.SelectedIndex];
			}
		}

		private void Add() {
			ProxyForm dlg = new ProxyForm();
			if (dlg.ShowDialog() == DialogResult.OK) {
				// Add builds the same twelve-column row layout as FillProxyList: speed, counts and
				// rank read 0, as for a new proxy, and the other unknown fields are left empty.
				listViewProxies.ListViewItemSorter = null;
				ListViewItem item = listViewProxies.Items.Add(dlg.textBoxAddress.Text, 0);
				item.SubItems.Add("");
				item.SubItems.Add(dlg.comboBoxPort.Text);
				string[] strType = { "-", "H", "S4", "S5" };
				item.SubItems.Add(strType[dlg.comboBoxType.SelectedIndex]);
				item.SubItems.Add("");
				item.SubItems.Add("0"); // Speed
				item.SubItems.Add("");
				item.SubItems.Add("0"); // Success count
				item.SubItems.Add("0"); // Fail count
				item.SubItems.Add("0"); // Rank
				item.SubItems.Add("");
				item.SubItems.Add("");
				// A new ProxyItem joins ProxyList and is linked to its row the same way as in
				// FillProxyList.
				ProxyItem proxy = new ProxyItem();    // New proxy
				proxy.IP = item.Text;
				proxy.Port = int.Parse(dlg.comboBoxPort.Text);
				proxy.TypeString = strType[dlg.comboBoxType.SelectedIndex];
				ProxyList.Add(proxy);
				item.Tag = proxy;
				proxy.Tag = item;
			}
		}
		
		private void Continue() {
			StopThreads = false;
			// Analyze fills the queues first; setting ThreadCount then starts or resumes the naming
			// and verify workers, which end once their queue is empty.
			// Stop ends the anonymity listener, so Run starts it again.
			if (TestAnonymous) {
				StartListen();
			}
			Analyze();
			ThreadCount = Settings.GetValue("Threads count", 20);
			// The suspended workers are resumed before the lock that Pause kept is released; they
			// wait on that lock, if they need it, until this call.
			ReleasePause();
			UpdateMinuteCount = Settings.GetValue("Update minute count", 20);
			AnalyzeMinuteCount = Settings.GetValue("Analyze minute count", 20);
			Reanalyze = Settings.GetValue("Reanalyze", false);

			// Export starts whenever Run or the analyze timer runs, not only the first time.
			timerExport.Start();
		}

		private void Pause() {
			timerAnalyze.Stop();
			timerExport.Stop();
			// A worker stops at its next safe point after Suspend, which may come after it has
			// taken the list's lock. Pause keeps that lock until Run or Stop, so no worker holds it
			// while suspended.
			Monitor.Enter(listViewProxies);
			for (int i = 0; i < ThreadCount; ++i) {
				// Only workers in exactly the Running state are suspended; one waiting on a lock
				// or on DNS is left running.
				if ((threadNaming[i] == null) || (threadNaming[i].ThreadState == ThreadState.Running)) {
					try {
						threadNaming[i].Suspend();
					}
					catch (ThreadStateException) {
						// The worker ended after its state was read.
					}
				}
			}
			for (int i = 0; i < ThreadCount; ++i) {
				if ((threadsRun[i] == null) || (threadsRun[i].ThreadState == ThreadState.Running)) {
					try {
						threadsRun[i].Suspend();
					}
					catch (ThreadStateException) {
						// The worker ended after its state was read.
					}
				}
			}
			toolBarButtonPause.Enabled = false;
			toolBarButtonStop.Enabled = false;
			toolBarButtonContinue.Enabled = true;
		}

		private void Stop() {
			StopThreads = true;
			// The lock is released first, so no worker stays blocked on it while the form waits
			// for the threads to end.
			ReleasePause();
			timerAnalyze.Stop();
			timerExport.Stop();
			// Emptying both queues makes any worker that is not aborted leave its loop at its next
			// Dequeue.
			VerifyQueue.Clear();	// Flush queue
			NamingQueue.Clear();
			if (threadsRun != null) {
				foreach (Thread thread in threadsRun) {
					if ((thread != null) && thread.IsAlive) {
						thread.Abort();
					}
				}
			}
			// The listener is stopped between the two abort passes; Continue starts it again if
			// the anonymity test is on.
			StopListen();
			if (threadNaming != null) {
				foreach (Thread thread in threadNaming) {
					if ((thread != null) && thread.IsAlive) {
						thread.Abort();
					}
				}
			}
			// Rows still marked queued (image 2) are in no queue now; they get the image of an
			// unchecked row again, so that the next Run queues them.
			foreach (ListViewItem item in listViewProxies.Items) {
				if (item.ImageIndex == 2) {
					item.ImageIndex = 0;
				}
			}
			// The toolbar is set to its idle state directly, as a worker would when the queue
			// drains.
			toolBarButtonStop.Enabled = false;
			toolBarButtonPause.Enabled = false;
			toolBarButtonContinue.Enabled = true;
		}

		private void ReleasePause() {
			// The list's lock that Pause kept is given back once the workers go on or end.
			if (Monitor.IsEntered(listViewProxies)) {
				Monitor.Exit(listViewProxies);
			}
		}

		private void StartListen() {
			// At most one listener thread is started. Turning the anonymity test off stops it.
			// StartListen returns once the listener is bound or its bind has failed, so no check
			// reaches the port before it listens.
			if (threadVerifyListen == null) {
				threadVerifyListen = new Thread(new ThreadStart(VerifyListener));
				threadVerifyListen.Start();
				listenerBound.WaitOne();
			}
		}

		private void StopListen() {
			if ((threadVerifyListen != null) && (threadVerifyListen.IsAlive)) {
				threadVerifyListen.Abort();
				// Abort does not always end a waiting AcceptSocket; stopping the listener does,
				// and releases its port, so the Join returns.
				listener.Stop();
				threadVerifyListen.Join();
			}
			// The field is cleared even if the thread had already ended, so the next StartListen
			// starts a fresh listener.
			threadVerifyListen = null;
		}


		/// <summary>
		/// Shown when a reflected save or copy call fails.
		/// </summary>
		public void ErrorMessage() {

			MessageBox.Show("This is a Trial Version", this.Text,
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		
		private void Open() {
		
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Text files (*.txt)|*.txt|Xml files (*.xml)|*.xml|All files (*.*)|*.*";
			// Cancel leaves the list unchanged.
			if (dlg.ShowDialog() == DialogResult.Cancel) {
				return;
			}

			// With a non-empty list, No replaces it: checks are stopped and both the list and the
			// rows are cleared. Yes, or an empty list, appends.
			if ((ProxyList.Count > 0) && MessageBox.Show("Do you want to add to current list", 
				this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
				Stop();
				ProxyList.Clear();
				listViewProxies.Items.Clear();
			}

			// The file is imported as text whatever its extension; FillProxyList then adds rows
			// only for proxies without a row.
			ProxyList.Import(dlg.FileName, Trial, listViewProxies.Items.Count);
			FillProxyList();
		}

		private void SaveAs() {
		
			// The save method is found by a name taken from Authenticate.FunctionList and called
			// with no arguments. GetMethod(string) looks only at public methods, and any failure,
			// including an exception thrown inside the method, shows the trial message.
			try {
				MethodInfo mInfo = GetType().GetMethod(
					Authenticate.FunctionList[1].ToString());	
				mInfo.Invoke(this, null);
				return;
			}
			catch (Exception) {
				ErrorMessage();
			}
		}
		
		public void SAVESECURE() {

			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "Text files (*.txt)|*.txt|Xml files (*.xml)|*.xml|All files (*.*)|*.*";
			if (dlg.ShowDialog() == DialogResult.OK) {
				// An .xml name writes the full list with Save; any other name writes text with
				// Export.
				if (Path.GetExtension(dlg.FileName).ToLower() == ".xml") {
					ProxyList.Save(dlg.FileName);
				}
				else {
					ProxyList.Export(dlg.FileName);
				}
			}
		}

		private void Delete() {
			if (listViewProxies.SelectedItems.Count == 0) {
				MessageBox.Show("No items selected", this.Text,
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			// The confirmation is asked only when ProxyList has items.
			if ((ProxyList.Count > 0) && MessageBox.Show("Are you sure you want to delete selected items", 
				this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
				return;
			}

			foreach (ListViewItem item in listViewProxies.SelectedItems) {
				ProxyItem proxy = (ProxyItem)item.Tag;
				// Each selected proxy leaves both ProxyList and the view, so neither is left with
				// a half of the link.
				ProxyList.Remove(proxy);
				item.Remove();
			}
		}

		private void ShowSettings() {

			ProxyAnalysisSettingsForm dlg = new ProxyAnalysisSettingsForm();
			// Cancel keeps every current value.
			if (dlg.ShowDialog() == DialogResult.Cancel) {
				return;
			}
			// Turning the anonymity test on starts the listener at once; turning it off stops it.
			TestAnonymous = dlg.radioButtonTestAnonymous.Checked;
			if (TestAnonymous) {
				CheckAnonymousPort = Settings.GetValue("Check Anonymous Port", 8888);
				StartListen();
			}
			else {
				CheckNonAnonymousAddress = 
					Settings.GetValue("Check proxy address", "www.microsoft.com");
				CheckNonAnonymousPort = Settings.GetValue("Check proxy port", 80);
				StopListen();
			}
			CheckSendTimeOut = Settings.GetValue("Proxy send time out", 20);
			CheckReceiveTimeOut = Settings.GetValue("Proxy receive time out", 20);
			ExportFile = Settings.GetValue("Export file", "RunningProxies.txt");
			// Assigning a new path loads that file through the SuccessOnceFile setter.
			SuccessOnceFile = Settings.GetValue("Success once file", "SuccessOnceProxies.txt");
			// Setting ThreadCount here also starts workers; with empty queues each ends at its
			// first Dequeue.
			ThreadCount = Settings.GetValue("Threads count", 20);
			UpdateMinuteCount = Settings.GetValue("Update minute count", 20);
			AnalyzeMinuteCount = Settings.GetValue("Analyze minute count", 20);
			UpdateProxyCount = Settings.GetValue("Update proxy count", 20);
			Reanalyze = Settings.GetValue("Reanalyze", false);
		}

		//
		// Event handlers
		//

		private void timerExport_Tick(object sender, System.EventArgs e) {
			// Held for the whole export, so no worker posts row updates while rows are resorted
			// and read.
			Monitor.Enter(listViewProxies);
			int nSuccessCount = 0; 
			int nFailCount = 0;
			string strError = null;

			try {
				// Assigning the sorter sorts the list at once, by rank (column 9) descending, so
				// rows with a low index hold the highest ranks.
				HeaderCompare hcSorter = new HeaderCompare();
				hcSorter.Ascending = false;
				hcSorter.SortColIndex = 9;
				listViewProxies.ListViewItemSorter = hcSorter;

				// The file is closed even when writing fails.
				using (FileStream fs = File.Open(
					ExportFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
				using (StreamWriter writer = new StreamWriter(fs)) {
					for (int i = 0; i < listViewProxies.Items.Count; ++i) {
						ListViewItem item = listViewProxies.Items[i];
						if (item.ImageIndex == 0) {
							ProxyItem proxy = (ProxyItem)item.Tag;
							// Only working rows among the first UpdateProxyCount are written: with
							// a count of 20 and 5 failed rows in the top 20, 15 lines are written.
							if (i < UpdateProxyCount) {
								writer.WriteLine(proxy.ToString());
							}
							// Every working row, not only the written ones, joins the success-once
							// list.
							if (ProxyListSuccessOnce.Find(proxy) == -1) {
								ProxyListSuccessOnce.Add(proxy);
							}
							++nSuccessCount;
						}
						else if (item.ImageIndex == 1) {
							++nFailCount;
						}
					}
				}
				if (Path.GetExtension(SuccessOnceFile).ToLower() == ".xml") {
					ProxyListSuccessOnce.Save(SuccessOnceFile);
				}
				else {
					ProxyListSuccessOnce.Export(SuccessOnceFile);
				}
			}
			catch (Exception ex) {
				strError = ex.Message;
			}
			Monitor.Exit(listViewProxies);
			// A list that could not be written is reported once the lock is released.
			if (strError != null) {
				MessageBox.Show(strError, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			// The counts are rebuilt from row images, replacing the increments the workers made
			// since the last export.
			SuccessCount = nSuccessCount;
			FailCount = nFailCount;
		}

		private void listViewProxies_ColumnClick(
			object sender, System.Windows.Forms.ColumnClickEventArgs e) {


			// Sorting changes row order, so it takes the same lock the workers take when they hand
			// over row updates.
			Monitor.Enter(listViewProxies);
			try {
				HeaderCompare hcSorter = new HeaderCompare();
				// e.Column is the clicked column's index in the layout that FillProxyList builds.
				hcSorter.SortColIndex = e.Column;
				hcSorter.Ascending = Ascending;

				listViewProxies.ListViewItemSorter = hcSorter;
			}
			catch (Exception) {
			}
			Monitor.Exit(listViewProxies);
			// The flag flips on every click, whatever the column: clicking IP sorts ascending, and
			// a following click on Port sorts descending.
			Ascending = !Ascending;
		}

		private void menuItemOpen_Click(object sender, System.EventArgs e) {
			Open();
		}

		private void menuItemSaveAs_Click(object sender, System.EventArgs e) {
			SaveAs();
		}

		private void menuItemExit_Click(object sender, System.EventArgs e) {
			// Closing the main form leads to Dispose, which stops checks and saves the list.
			Close();
		}

		private void menuItemSettings_Click(object sender, System.EventArgs e) {
			ShowSettings();
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e) {
			About dlg = new About(Trial);
			dlg.ShowDialog();
		}

		private void menuItemEditAdd_Click(object sender, System.EventArgs e) {
			Add();
		}

		private void menuItemEditEdit_Click(object sender, System.EventArgs e) {
			Edit();
		}

		private void menuItemEditDelete_Click(object sender, System.EventArgs e) {
			Delete();
		}

		private void menuItemWhoIs_Click(object sender, System.EventArgs e) {
			WhoIs();
		}

		private void WhoIs() {
			WhoIsForm dlg = new WhoIsForm();
			if (listViewProxies.SelectedItems.Count > 0) {
				// The selected row's IP fills in the host to look up; with no selection the dialog
				// opens empty.
				dlg.HostName = listViewProxies.SelectedItems[0].Text;
			}
			dlg.ShowDialog(this);
		}

		private void menuItemTraceroute_Click(object sender, System.EventArgs e) {
			Traceroute();	
		}

		private void Traceroute() {
			TraceRouteForm dlg = new TraceRouteForm();
			if (listViewProxies.SelectedItems.Count > 0) {
				dlg.HostName = listViewProxies.SelectedItems[0].Text;
			}
			dlg.ShowDialog(this);
		}
		
		/// <summary>
		/// Buttons are matched by reference; separators and other buttons do nothing.
		/// </summary>
		private void toolBarMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
			if (e.Button == toolBarButtonContinue) {
				Continue();
			}
			else if (e.Button == toolBarButtonPause) {
				Pause();
			}
			else if (e.Button == toolBarButtonStop) {
				Stop();
			}
			else if (e.Button == toolBarButtonDeleteAll) {
				Delete();
			}
			else if (e.Button == toolBarButtonSettings) {
				ShowSettings();
			}
			else if (e.Button == toolBarButtonListOpen) {
				Open();
			}
			else if (e.Button == toolBarButtonListSave) {
				SaveAs();
			}
			else if (e.Button == toolBarButtonWhoIs) {
				WhoIs();
			}
			else if (e.Button == toolBarButtonTraceroute) {
				Traceroute();
			}
		}

		private void timerMemory_Tick(object sender, System.EventArgs e) {
			// The working set is shown in KB, rounded up by adding one: 52,428,800 bytes gives
			// 51,200 + 1 = 51,201 KB.
			statusBarPanelMemory.Text = 
				Commas(((int)Environment.WorkingSet)/1024 + 1) + " KB";
		}

		private string Commas(int nNum) {
			string strNum = nNum.ToString();
			// A comma is inserted every three digits from the right: "1234567" becomes "1234,567"
			// and then "1,234,567"; numbers with three or fewer digits are unchanged.
			for (int i = strNum.Length; i > 3; i -= 3) {
				strNum = strNum.Insert(i-3, ",");
			}
			return strNum;
		}

		private void timerAnalyze_Tick(object sender, System.EventArgs e) {
			// The timed pass fills the queues and starts workers the same way as Run.
			Continue();
		}

		private void Analyze() {
			toolBarButtonPause.Enabled = true;
			toolBarButtonStop.Enabled = true;
			toolBarButtonContinue.Enabled = false;

			// Both counts restart at zero for each pass; workers and the next export rebuild them.
			SuccessCount = FailCount = 0;
			Monitor.Enter(listViewProxies);
			try {
				foreach (ListViewItem item in listViewProxies.Items) {
					if (item.ImageIndex != 2) { // Do not re-run if still running
						item.ImageIndex = 2;
						// The error and log cells are cleared so stale results do not show while
						// the row is queued.
						item.SubItems[10].Text = "";
						item.SubItems[11].Text = "";
						// Only rows with no host name yet go to the naming queue; every marked row
						// goes to the verify queue.
						if (item.SubItems[1].Text.Length == 0) {
							NamingQueue.Enqueue(item);
						}
						VerifyQueue.Enqueue(item.Tag);
					}
				}
			}
			catch (Exception) {
			}
			Monitor.Exit(listViewProxies);
		}

		private void listViewProxies_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (listViewProxies.SelectedItems.Count == 0) {
				return;
			}
			ListViewItem item = listViewProxies.SelectedItems[0];
			// Only the first selected row's log is shown.
			textBoxProxyStatus.Text = item.SubItems[11].Text;
		}

		private void menuItemCopyAsText_Click(object sender, System.EventArgs e) {
			ToClipboard(true);
		}

		private void ToClipboard(bool bText) {

			try {
				// Same reflected dispatch as SaveAs, with the name taken from FunctionList[2] and
				// bText as the only argument.
				object[] aInvoke = { bText };
				MethodInfo mInfo = GetType().GetMethod(
					Authenticate.FunctionList[2].ToString());	
				mInfo.Invoke(this, aInvoke);
				return;
			}
			catch (Exception) {
				ErrorMessage();
			}
		}
		
		public void COPYSECURE(bool bText) {

			// With no selection the clipboard keeps its contents.
			if (listViewProxies.SelectedItems.Count == 0) return;
			string strText = "";
			Monitor.Enter(listViewProxies);
			try {
				foreach (ListViewItem item in listViewProxies.SelectedItems) {
					if (bText) {
						// One line per selected row: ToString for text, ToXML for XML.
						strText += ((ProxyItem)item.Tag).ToString() + "\r\n";
					}
					else {
						strText += ((ProxyItem)item.Tag).ToXML() + "\r\n";
					}
				}
			}
			catch (Exception) {
			}
			Monitor.Exit(listViewProxies);
			// Passing true keeps the text on the clipboard after the program exits.
			Clipboard.SetDataObject(strText, true);
		}

		private void menuItemCopyAsXML_Click(object sender, System.EventArgs e) {
			ToClipboard(false);
		}

		private void contextMenu1_Popup(object sender, System.EventArgs e) {
			
		}

		private void textBoxProxyStatus_TextChanged(object sender, System.EventArgs e) {
		
		}
	}
}
