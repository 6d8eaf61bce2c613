/*
 * Hosts a .NET Remoting server inside a normally minimized Windows Forms window and relays text
 * commands from remote clients to the owning NsViewer form. The constructor reads the debug
 * setting and port from configuration. Server_Load registers the TCP channel and singleton
 * service, then starts a background thread that polls the remote object every 100 ms, answers each
 * message and logs both sides into two text boxes by marshaling onto the UI thread. threadFlag is
 * the shared run flag: Load sets it, Dispose clears it, and WndProc reads it to decide how to
 * treat close requests. KeyEvent is a separate borderless form that reacts to the Escape key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	/// <summary>
	/// フォームイベント取得用フォーム
	/// </summary>
	public class KeyEvent : Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public KeyEvent()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// プロセス停止
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // Components are disposed only on an explicit Dispose, not on the finalizer path,
            // where managed objects may already be gone.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.BackColor = System.Drawing.SystemColors.Desktop;
            this.ClientSize = new System.Drawing.Size(100, 100);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "KeyEvent";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "KeyEvent";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.KeyEvent_KeyDown);

		}
		#endregion

		/// <summary>
		/// exitメソッド
		/// </summary>

		void exitNextScreen(){
		}


        /// <summary>
        /// KeyDownイベント
        /// </summary>
        private void KeyEvent_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            int key;
            // KeyCode excludes modifier flags, so Shift+Escape or Ctrl+Escape also compare equal
            // to Escape below.
            key = (int)e.KeyCode;

            if (key == (int)System.Windows.Forms.Keys.Escape) // ESC番号:Escape
            {
                exitNextScreen();

            }
        }
	}


	/// <summary>
	/// サーバフォームクラス
	/// </summary>
	public class Server : System.Windows.Forms.Form
	{

		//delegate宣言(スレッドからの呼び出しはdelegateにしなければならない)
		private delegate void AddTextTotextBoxServerMessageCallback(string text);
		/// <summary>
		/// Each delegate matches the signature of the method that passes itself to Invoke, so that
		/// method re-enters itself on the UI thread.
		/// </summary>
		private delegate void AddTextTotextBoxClientMessageCallback(string text);
		private delegate void DoRefreshTextBoxServerMessageCallback();
		private delegate void DoRefreshTextBoxClientMessageCallback();

		#region フォームコントロール系

		private System.Windows.Forms.TextBox textBoxServerMessage;
		private System.Windows.Forms.TextBox textBoxClientMessage;
		private System.Windows.Forms.Label labelServer;
		private System.Windows.Forms.Label labelClient;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set once in the constructor; when true, the window opens in Normal state and the timer
		/// keeps bringing it to the front.
		/// </summary>
		private bool debug;

		public Server()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//
			//-----------Sockitミドルウェアクラス---------------------------
			Ralvanex.NextScreen.Config sockitConfig = new Ralvanex.NextScreen.Config();
			sockitConfig.GetConfigAll();
			//
			//debug mode
			//
			debug = sockitConfig.BasicSpec.Debug;
			//
			//-------Sockitミドルウェア指定 -----------
			//
			if (debug == true) this.WindowState = FormWindowState.Normal;
			//
			//---------------通信ポートセット---------------
			//
			int p = sockitConfig.BasicSpec.Port;
			//1以上65534以下の場合に通信ポートを設定する
			if ((p > 0) && (p < 65535))
			{
				// A configured 0 or 70000 skips this assignment, so port keeps DEFAULT_PORT,
				// 11929; 65535 is rejected as well.
				port = p;
			}
			//
		}

		/// <summary>
		/// プロセス停止
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Clearing the flag ends the polling loop at its next check and lets WndProc pass
			// WM_CLOSE through again.
			threadFlag = false;
			// Waits for the polling thread to end, unless it is the one disposing (quitNextScreen).
			// DoEvents lets through the Invoke calls that it may be waiting on.
			while (threadHandle != System.Threading.Thread.CurrentThread && threadHandle.IsAlive)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(500);
			}


			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Enabled only in debug mode; every 5000 ms its Tick calls ShowWindow.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Server));
            this.textBoxServerMessage = new System.Windows.Forms.TextBox();
            this.textBoxClientMessage = new System.Windows.Forms.TextBox();
            this.labelServer = new System.Windows.Forms.Label();
            this.labelClient = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // textBoxServerMessage
            // 
            this.textBoxServerMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxServerMessage.Location = new System.Drawing.Point(8, 32);
            this.textBoxServerMessage.Multiline = true;
            this.textBoxServerMessage.Name = "textBoxServerMessage";
            this.textBoxServerMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxServerMessage.Size = new System.Drawing.Size(272, 184);
            this.textBoxServerMessage.TabIndex = 0;
            this.textBoxServerMessage.Text = "";
            // 
            // textBoxClientMessage
            // 
            this.textBoxClientMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxClientMessage.Location = new System.Drawing.Point(304, 32);
            this.textBoxClientMessage.Multiline = true;
            this.textBoxClientMessage.Name = "textBoxClientMessage";
            this.textBoxClientMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxClientMessage.Size = new System.Drawing.Size(264, 184);
            this.textBoxClientMessage.TabIndex = 1;
            this.textBoxClientMessage.Text = "";
            // 
            // labelServer
            // 
            this.labelServer.Location = new System.Drawing.Point(8, 16);
            this.labelServer.Name = "labelServer";
            this.labelServer.Size = new System.Drawing.Size(56, 16);
            this.labelServer.TabIndex = 2;
            this.labelServer.Text = "Server";
            // 
            // labelClient
            // 
            this.labelClient.Location = new System.Drawing.Point(304, 16);
            this.labelClient.Name = "labelClient";
            this.labelClient.Size = new System.Drawing.Size(56, 16);
            this.labelClient.TabIndex = 3;
            this.labelClient.Text = "Client";
            // 
            // timer1
            // 
            this.timer1.Interval = 5000;
            this.timer1.Tick += new System.EventHandler(this.ShowWindow);
            // 
            // Server
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(576, 229);
            this.Controls.Add(this.labelClient);
            this.Controls.Add(this.labelServer);
            this.Controls.Add(this.textBoxClientMessage);
            this.Controls.Add(this.textBoxServerMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Server";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Server";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.Server_Load);
            this.MouseEnter += new System.EventHandler(this.Server_MouseEnter);
            this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#region イベントハンドラー

		private void Server_Load(object sender, System.EventArgs e)
		{
			if (debug)
			{
				timer1.Enabled = true;
				timer1.Start();
				this.TopMost = true;
			}
			else
			{
				timer1.Enabled = false;
			}
			// The channel and service must exist before the thread starts, because RunServerThread
			// uses remoteObj straight away.
			SetupServer();
			// Set before Start so the loop's first check passes; from here on WndProc turns close
			// requests into minimizing.
			threadFlag = true;
			ThreadStart threadMethod = new ThreadStart(RunServerThread);
			threadHandle = new System.Threading.Thread(threadMethod);
			// A background thread does not keep the process alive after the foreground threads
			// end.
			threadHandle.IsBackground = true;
			threadHandle.Start();
		}

        /// <summary>
        /// 一番前に持ってくる
        /// 
        /// </summary>
        private void ShowWindow(object sender, System.EventArgs e)
        {
            // Runs on every timer tick, so in debug mode the window comes back even after the user
            // minimizes it.
            this.WindowState = FormWindowState.Normal;
            this.TopMost = true;
            this.Show();
        }

		//
		//サーバ稼働中は閉じる要求で終了せず最小化する
		//
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 16)    //WM_CLOSE
			{
				// Once Dispose has cleared threadFlag, the close goes through the default
				// handling.
				if (!threadFlag)
				{
					base.WndProc(ref m);
				}
				else
				{
					//戻り値にゼロをセット
					//ゼロをセットしないときちんと終了しないこともある
					m.Result = IntPtr.Zero;
					this.TopMost=false;
					this.WindowState = FormWindowState.Minimized;
				}
			}
			else
			{
				base.WndProc(ref m);
			}
		}

		private void Server_MouseEnter(object sender, System.EventArgs e)
		{
			// Cursor.Show and Cursor.Hide are counted calls, so each mouse entry adds one to the
			// show count.
			System.Windows.Forms.Cursor.Show();
		}


		#endregion

		#region リモートオブジェクト系

		/// <summary>
		/// Proxy to the singleton registered in SetupServer; the polling thread reaches the service
		/// through it just as a remote client would.
		/// </summary>
		Ralvanex.NextScreen.ServerRemoting remoteObj;
		System.Threading.Thread threadHandle;
		internal bool threadFlag;
		int port = DEFAULT_PORT;

		const int DEFAULT_PORT = 11929;

		/// <summary>
		/// リモーティングサーバ設定
		/// </summary>
		private void SetupServer()
		{
			TcpChannel channel = new TcpChannel(port);
			ChannelServices.RegisterChannel(channel);

			// Singleton mode makes every client and the local proxy share one ServerRemoting
			// instance, so a message set by one side can be read by the other.
			RemotingConfiguration.RegisterWellKnownServiceType
					(typeof(Ralvanex.NextScreen.ServerRemoting), "NextScreen", WellKnownObjectMode.Singleton);
			//
			remoteObj = (Ralvanex.NextScreen.ServerRemoting)System.Activator.GetObject(typeof(Ralvanex.NextScreen.ServerRemoting), "tcp://localhost:" + port + "/NextScreen");
			//
		}

		/// <summary>
		/// RemoteObj　Method
		/// </summary>
		private void RunServerThread()
		{
			AddTextTotextBoxServerMessage("ServerStart...Port:" + port + "\r\n");
			string client = "";
			string ret = "";			
			remoteObj.SetServerMessage("Welcome to NextScreen Server");
			bool isConnection = false;

			while (threadFlag)
			{
				//
				//Remote View
				//
				client = remoteObj.GetClientMessage();

				// "!EMPTY!" marks that no new client message is waiting; nothing is answered or
				// logged for it.
				if (client != "!EMPTY!")
				{
					// Only "hello", "connect", "status" and "quit" are fixed; for example, "abc"
					// sent before "connect" gets "Not Connect.", and after "connect" it goes to
					// DoCommand.
					switch (client)
					{
					case "hello":
						ret = "Welcome to NextScreen Server";
						break;
					case "connect":
						ret = "OK. Ready.";
						// isConnection lives across loop iterations and is reset only by "quit".
						isConnection = true;
						break;
					case "status":
						// Requires Owner to be an NsViewer; any other owner type makes the cast
						// throw.
						ret = ((NsViewer)Owner).Status;
						break;
					case "quit":
						ret = "Bye";
						isConnection = false;
						break;
					default:
						if (isConnection)
						{
							ret = ((NsViewer)Owner).DoCommand(client);
						}
						else
						{
							ret = "Not Connect.";
						}
						break;
					}
					// The reply is stored on the shared remote object for the client to fetch.
					remoteObj.SetServerMessage(ret);
					// The reply is logged in the left box and the client's request in the right
					// box.
					AddTextTotextBoxServerMessage(ret + "\r\n");
					DoRefreshTextBoxServerMessage();
					AddTextTotextBoxClientMessage(client + "\r\n");
					DoRefreshTextBoxClientMessage();
				}
				Application.DoEvents();
				// The 100 ms sleep sets the poll rate and also bounds how long the loop keeps
				// running after threadFlag is cleared.
				System.Threading.Thread.Sleep(100);
			}

		}
		
		/// <summary>
		/// テキストボックス追加列
		/// </summary>
		internal void AddTextTotextBoxServerMessage(string text)
		{
			//InvokeRequiredがtrueだったら、別のスレッドから呼ばれたと判断
			if (textBoxServerMessage.InvokeRequired)
			{
				AddTextTotextBoxServerMessageCallback d =
					new AddTextTotextBoxServerMessageCallback(AddTextTotextBoxServerMessage);
				// Invoke is synchronous: the worker waits until the UI thread has appended the
				// text, so log order matches processing order.
				this.Invoke(d, new object[] { text });
			}
			else
			{
				textBoxServerMessage.AppendText(text);
				// Scrolling to the caret keeps the newest appended line in view.
				textBoxServerMessage.ScrollToCaret();
			}
		}
		internal void AddTextTotextBoxClientMessage(string text)
		{
			//InvokeRequiredがtrueだったら、別のスレッドから呼ばれたと判断
			if (textBoxClientMessage.InvokeRequired)
			{
				AddTextTotextBoxClientMessageCallback d =
					new AddTextTotextBoxClientMessageCallback(AddTextTotextBoxClientMessage);
				this.Invoke(d, new object[] { text });
			}
			else
			{
				textBoxClientMessage.AppendText(text);
				textBoxClientMessage.ScrollToCaret();
			}
		}

		/// <summary>
		/// Refresh
		/// </summary>
		internal void DoRefreshTextBoxServerMessage()
		{
			//InvokeRequiredがtrueだったら、別のスレッドから呼ばれたと判断
			if (textBoxServerMessage.InvokeRequired)
			{
				DoRefreshTextBoxServerMessageCallback d =
					new DoRefreshTextBoxServerMessageCallback(DoRefreshTextBoxServerMessage);
				// An empty argument array is passed because the callback takes no parameters.
				this.Invoke(d, new object[] { });
			}
			else
			{
				// Refresh repaints the box at once instead of waiting for the next paint cycle.
				textBoxServerMessage.Refresh();
			}
		}
		internal void DoRefreshTextBoxClientMessage()
		{
			//InvokeRequiredがtrueだったら、別のスレッドから呼ばれたと判断
			if (textBoxClientMessage.InvokeRequired)
			{
				DoRefreshTextBoxClientMessageCallback d =
					new DoRefreshTextBoxClientMessageCallback(DoRefreshTextBoxClientMessage);
				this.Invoke(d, new object[] { });
			}
			else
			{
				textBoxClientMessage.Refresh();
			}
		}
		#endregion

	}
}
