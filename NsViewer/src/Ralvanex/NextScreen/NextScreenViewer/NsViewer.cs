/*
 * Runs a full-screen signage viewer that reads a per-day schedule from a channel file, starts the
 * stage XML it names, and swaps stages as the clock crosses schedule ranges. A stage starts
 * through InitializeScreen, ConfigStage and StartScreen, then SyncScreen on a worker thread, and
 * it stops through StopScreen. When UseNewMultiScreen is set, each of these steps hands off to an
 * external FdProcMon process instead of building screens itself. A one-second timer drives
 * NextScreenManager, which watches the engine processes, detects the day change and starts or
 * stops stages. DoCommand handles text commands, including an upload protocol tracked in
 * uploadStatus and a status file, after which UpdateStage copies uploaded content into the data
 * folder and restarts the schedule. Fields such as status, stageStatus and the current and next
 * schedule are read and written by the timer, by command calls and by the sync thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using System.Threading;
using System.Net.Sockets;
using System.IO;
using System.Text.RegularExpressions;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.LicenseKey;
using Ralvanex.Utilites;
using Ralvanex.Utilites.NsAssist;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	/// <summary>
	/// The form covers the virtual desktop and is the owner window at the bottom of every screen
	/// window chain.
	/// </summary>
	public class NsViewer : System.Windows.Forms.Form
	{
		internal const string DefaultBackGroundImageName = "background.png";
		/// <summary>
		/// Folder, relative to the startup path, holding the process that InitFdStage launches when
		/// UseNewMultiScreen is set.
		/// </summary>
		private const string FdseFolderName = @"Fdse\x86";
		private const string FdProcMonExecName = "FdProcMon.exe";
		/// <summary>
		/// Used to pull the viewer to the front at load and on every timer tick unless the config
		/// says otherwise.
		/// </summary>
		[DllImport("User32.dll")]
		private static extern int SetForegroundWindow(IntPtr hWnd);

		/// <summary>
		/// True unless the config turns the cover screen off or debug mode is on; decides whether
		/// the cover is shown while stages stop and restart.
		/// </summary>
		internal bool coverScreenFlag = true;
		/// <summary>
		/// First command-line argument. If a file of that name exists in the stage folder, the
		/// viewer runs in preview mode and plays only that stage.
		/// </summary>
		private string previewStageName = string.Empty;
		private string currentStageFile = @"";
		/// <summary>
		/// Held for the whole of each NextScreenManager tick.
		/// </summary>
		private object managerLock = new object();
		/// <summary>
		/// Tick count of the last forced collection; NextScreenManager forces another once more
		/// than GCInterval milliseconds, 600000 or ten minutes, have passed.
		/// </summary>
		private int lastGCTick = Environment.TickCount;
		private int GCInterval = 600000;
		private string logFile = string.Empty;

		private System.ComponentModel.IContainer components;
		private bool previewModeFlag = false;
		internal bool debugModeFlag = false;
		/// <summary>
		/// Stage origin taken from the stage file's x-position and y-position outside preview mode;
		/// the form and new screen windows are placed relative to it, and NsViewer_Move snaps the
		/// form back to it.
		/// </summary>
		internal int correctPositionX = 0;
		internal int correctPositionY = 0;
		internal DebugWindow sdebugWindow;

		private string dataDirectory;
		private string stageDirectory;
		/// <summary>
		/// Screens of the current stage, sorted by ascending z-index; index order also decides
		/// which window owns which.
		/// </summary>
		private Screen[] screen;
		public Server server;
		private Thread ThreadHandle;
		private string stageStatus = "stopped";
		/// <summary>
		/// Set while a timer tick is working; DoCommand checks it before restarting the timer.
		/// </summary>
		private bool NextScreenManagerFlag = false;
		/// <summary>
		/// True while the stage playing is the channel's default stage rather than a schedule
		/// entry.
		/// </summary>
		private bool defaultStageRun = false;
		private string defaultStageFile;
		private StageInfo stage;
		/// <summary>
		/// Schedule entry now playing, or null when none covered the time; nextSchedule is the
		/// entry NextScreenManager waits for.
		/// </summary>
		private ScheduleInfo currentSchedule;
		private ScheduleInfo nextSchedule;
		/// <summary>
		/// Time of the last schedule load; CheckChangedNextDay compares today's date against the
		/// day after it.
		/// </summary>
		private DateTime lastChangedDailyScheduleDateTime;
		private string channelFile;
		/// <summary>
		/// ScheduleInfo entries of today's date type, in the order the channel file gives them.
		/// </summary>
		private ArrayList dailySchedule;
		private System.Windows.Forms.Timer manageTimer;
		private string currentScheduleDateType;
		private CoverScreen coverScreen;
		private string status;
		private string command;
		private string returnCommand;
		/// <summary>
		/// True while DoCommand runs; a timer tick that sees it leaves without touching schedules.
		/// </summary>
		private bool commandProcFlag = false;
		private UploadStatus uploadStatus = UploadStatus.None;
		/// <summary>
		/// Set only around the UpdateStage call in the constructor; it keeps UpdateStage from
		/// stopping screens and from reloading the schedule.
		/// </summary>
		private bool copyContentsWhenStartUp = false;
		/// <summary>
		/// When true, CopyContents overwrites every file. It is set by an uploadendF status line or
		/// by the always-update-at-startup option.
		/// </summary>
		private bool uploadForceFlag = false;
		private AddOnInfo addon = null;
		/// <summary>
		/// Held in a field so the delegate passed to SetWindowsHookEx stays reachable by the
		/// garbage collector while the hook is installed.
		/// </summary>
		private WinUser.HookProc KeyPressHookDelegate;
		private IntPtr KeyHookId;
		private NsLog log;
		internal bool useOldDrawOnTelop = false;

		private object lockIsPosisionCorrect = new object();
		private bool isPositionCorrect = false;
		/// <summary>
		/// Guarded by its own lock. While it is false, NsViewer_Move leaves the window where it is,
		/// and ConfigStage relies on that while it moves the form itself.
		/// </summary>
		private bool IsPositionCorrect
		{
			get
			{
				lock (lockIsPosisionCorrect)
				{
					return isPositionCorrect;
				}
			}
			set
			{
				lock (lockIsPosisionCorrect)
				{
					isPositionCorrect = value;
				}
			}
		}
		/// <summary>
		/// Hex text of the tick count at InitFdStage, passed to FdProcMon after -u and handed to
		/// the window bridge in SyncFdScreen.
		/// </summary>
		private string _fdUid = string.Empty;
		private Process _FdProcMonProcess;

		internal Config config = null;
		/// <summary>
		/// Display refresh rate read at construction and given to each old-style multi screen.
		/// </summary>
		internal int vRefresh = 0;
		private object lockMoveEvent = new object();

		/// <summary>
		/// Builds the viewer in a fixed order: license check, configuration, log, cover screen,
		/// startup content copy, server form, components, keyboard hook and refresh rate.
		/// </summary>
		public NsViewer(AddOnInfo addon)
		{
			// Args[0] is the program path, so a stage name exists only with two or more entries.
			string[] Args = System.Environment.GetCommandLineArgs();
			if (Args.Length > 1)
			{
				previewStageName = Args[1];
			}

			CheckLicenseKey l = new CheckLicenseKey(NextScreenApp.NextScreenViewer, false);
			// On a failed license check the form is disposed, and Dispose ends the whole process.
			if (!l.Auth)
			{
				this.Dispose();
			}

			this.addon = addon;

			Config conf = new Config();
			conf.GetConfigAll();
			config = conf;

			// Preview mode needs the named stage file to exist; otherwise the argument is ignored
			// and the channel schedule is used.
			if (File.Exists(conf.DataDir + @"\stage\" + previewStageName))
			{
				previewModeFlag = true;
			}

			logFile = conf.DataDir + @"\Log\Viewer\ViewerLog.txt";
			try
			{
				// If the log cannot be opened, the form is disposed, which ends the process.
				log = new NsLog(logFile, 30);
			}
			catch
			{
				this.Dispose();
			}

			coverScreenFlag = !(conf.BasicSpec.NotUseCoverScreen);
			if (conf.BasicSpec.Debug)
			{
				coverScreenFlag = false;
			}

			debugModeFlag = conf.BasicSpec.Debug;
			useOldDrawOnTelop = conf.BasicSpec.UseOldDrawOnTelop;

			// The cover form is created in every case; coverScreenFlag only decides whether it is
			// shown now and at later stage stops.
			coverScreen = new CoverScreen("");
			coverScreen.Owner = this;
			if (coverScreenFlag)
			{
				this.ShowCoverScreen();
				this.RefreshCoverScreen();
			}

			//起動時コンテンツリフレッシュ（アップロードフォルダからデータフォルダへコピー）
			if (this.UploadCheck() || conf.BasicSpec.AllwaysUpdateWhenStartUp)
			{
				//フォルダ内容チェック
				if (this.UpdateCheck() || conf.BasicSpec.AllwaysUpdateWhenStartUp)
				{
					// With AllwaysUpdateWhenStartUp the copy is forced and the upload is treated
					// as ended, whatever the status file says.
					if (conf.BasicSpec.AllwaysUpdateWhenStartUp)
					{
						uploadForceFlag = true;
						copyContentsWhenStartUp = true;
						uploadStatus = UploadStatus.UploadEnd;
					}

					// copyContentsWhenStartUp is true only for this call, so UpdateStage skips
					// stopping screens that do not exist yet and returns before reloading the
					// schedule.
					copyContentsWhenStartUp = true;
					this.UpdateStage();
					copyContentsWhenStartUp = false;
				}
			}

			if (!previewModeFlag)
			{
				// The Server form exists only outside preview mode. Showing and hiding it once
				// creates its window handle while keeping it out of sight.
				this.server = new Server();
				this.AddOwnedForm(this.server);
				this.server.Show();
				this.server.Hide();
			}

			this.InitializeComponent();

			// A placeholder only: GetConfig replaces dataDirectory with the configured data folder
			// on the next line.
			this.dataDirectory = Directory.GetCurrentDirectory();
			this.GetConfig();

			// The taskbar stays visible in debug mode or with NotHideTaskBar; Dispose and
			// exitNextScreen show it again.
			if (!this.debugModeFlag && !conf.BasicSpec.NotHideTaskBar)
			{
				WinUser.HideTaskBar();
			}

			KeyPressHookDelegate = new WinUser.HookProc(KeyPressHookCallBackFunction);
			// A WH_KEYBOARD hook for this thread only, so ESC is caught whenever this thread's
			// windows get keyboard input; the id is released in Dispose and exitNextScreen.
			KeyHookId = WinUser.SetWindowsHookEx(WinUser.HookType.WH_KEYBOARD, KeyPressHookDelegate, IntPtr.Zero, (uint)AppDomain.GetCurrentThreadId());

			this.vRefresh = NsViewer.GetVRefresh();

		}

		/// <summary>
		/// Undoes the hook, taskbar and cursor changes, stops the timer and disposes components. It
		/// then kills the current process, so disposing this form always ends the program.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			WinUser.UnhookWindowsHookEx(KeyHookId);
			WinUser.ShowTaskBar();

			Cursor.Show();

			try
			{
				// manageTimer is still null when the constructor disposes the form before
				// InitializeComponent, so the stop is wrapped in try.
				this.manageTimer.Stop();
			}
			catch
			{
			}

			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);

			try
			{
				Process proc = Process.GetCurrentProcess();
				if (!proc.HasExited)
				{
					proc.Kill();
				}
			}
			catch
			{ }
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NsViewer));
			this.manageTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// NsViewer
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NsViewer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "NextScreen";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.NextScreen_Paint);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.NextScreen_Closing);
			this.Load += new System.EventHandler(this.NextScreen_Load);
			this.Move += new EventHandler(NsViewer_Move);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Validates configuration, may hand off to an external scheduler, runs startup checks,
		/// then runs the viewer form under a named mutex so only one instance plays.
		/// </summary>
		[STAThread]
		static void Main()
		{
			if (!CheckConfig())
			{
				return;
			}

			Config conf = new Config();
			conf.GetConfigAll();
			// With UseNewMultiScreen and the scheduler executable present, the scheduler is
			// started with the config file and Main returns without showing this form. If the
			// executable is missing, startup continues normally.
			if (conf.BasicSpec.UseNewMultiScreen)
			{
				//配信スケジューラの起動
				string Executable = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "Fdse");
				Executable = System.IO.Path.Combine(Executable, "x86");
				Executable = System.IO.Path.Combine(Executable, "FdScheduler.exe");
				if (File.Exists(Executable))
				{
					//起動
					try
					{
						System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(Executable);
						psi.Arguments = string.Format("-c \"{0}\"", conf.FileName);
						psi.UseShellExecute = false;

						System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi);
						// Waits until the scheduler's message loop is idle before Main returns.
						p.WaitForInputIdle();
					}
					catch { }
					return;
				}
			}

			StartUpCheck su = new StartUpCheck();
			if (!su.DoCheck(true)) return;

			//mutexの作成
			Mutex mt = new Mutex(false,"NextScreen");

			// WaitOne with a zero timeout tests the mutex without blocking; a second instance gets
			// false and shows the error instead.
			if (mt.WaitOne(0, false))
			{
				//起動処理
				AddOnInfo addon = new AddOnInfo();
				if (addon.EmgTelop)
				{
					string f = "NvEmgTelop.exe";
					if (File.Exists(f))
					{
						addon.EmgTelopProc = System.Diagnostics.Process.Start(f);
					}
				}

				//残っているスクリーンプロセスをkill
				string dataDir = Application.StartupPath;
				// Engine screen processes left over from an earlier run are ended before the new
				// form starts.
				FdseBridge.QuitFdseScreen(dataDir);

				Application.Run(new NsViewer(addon));
				// Application.Run returns only after the message loop ends, so the mutex is held
				// for the viewer's whole life.
				mt.ReleaseMutex();
			}
			else
			{
				string m = "NextScreen Viewerを複数起動することは出来ません。";
				MessageBox.Show(m, "NextScreen Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			mt.Close();
		}

		/// <summary>
		/// Adds the layered extended style to the window this form creates; ConfigStage and
		/// SetDefaultBackGround hand their bitmaps to LayeredWindow for that window.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= 0x00080000; // WS_EX_LAYERED
				return cp;
			}
		}

		/// <summary>
		/// Creates the config if needed and checks the data folder, the upload folder and the
		/// default channel file. Returns false at once when the config cannot be created or read.
		/// After that, each check reassigns status, so the result follows the last check, the
		/// channel file.
		/// </summary>
		private static bool CheckConfig()
		{
			bool status = false;

			Config confC = new Config();
			confC.ShowDialog = true;
			if (!confC.Create(false))
			{
				status = true;
				return !status;
			}

			if (!confC.GetConfigAll())
			{
				status = true;
				return !status;
			}

			if (confC.CheckDataDir(true))
			{
				status = false;
			}
			else
			{
				status = true;
			}

			Config confU = new Config();
			confU.GetConfigAll();
			// The data-folder check is reused for the upload folder by pointing DataDir at
			// UploadDir on a second Config.
			confU.DataDir = confU.UploadDir;
			if (confU.CheckDataDir(true))
			{
				status = false;
			}
			else
			{
				status = true;
			}

			string channelFile = confC.DataDir + @"\" + confC.ChannelDir + @"\channel.xml";
			if (Utilities.CreateDefaultChannelFile(channelFile, false))
			{
				status = false;
			}
			else
			{
				status = true;
			}

			return !status;
		}

		/// <summary>
		/// Covers the virtual screen, loads today's schedule, starts helper processes, starts the
		/// first stage if one applies, then starts the one-second manager timer.
		/// </summary>
		private void NextScreen_Load(object sender, System.EventArgs e)
		{
			// VirtualScreen spans all monitors, and its X and Y are negative when a monitor sits
			// left of or above the primary one.
			Rectangle VirtualScreen = SystemInformation.VirtualScreen;
			Location = new Point(VirtualScreen.X, VirtualScreen.Y);
			Size = new Size(VirtualScreen.Width, VirtualScreen.Height);

			this.SetDefaultBackGround();

			this.TopMost = config.BasicSpec.TopMost;

			status = "booting";

			Cursor.Hide();

			// GetDailySchedule returns false only after it has shown an error and called
			// Application.Exit, so nothing else is started.
			if (!this.GetDailySchedule()) return;
			log.Write(NsLog.Types.Information, "Viewerを起動しました。");
			log.Write(NsLog.Types.Information, "スケジュール '" + this.currentScheduleDateType + "' を開始しました。");

			//NsAssist監視
			string assistExec = Application.StartupPath + @"\NsAssist.exe";
			if (File.Exists(assistExec))
			{
				try
				{
					// NsAssist is started only when no process of that name is running.
					Process[] procs = Process.GetProcessesByName("NsAssist");
					if (procs.Length < 1)
					{
						Process.Start(assistExec);
					}
				}
				catch { }
			}

			// Both NvController and FdImport must exist. A missing file or a failed start becomes
			// an exception that the catch below only logs, so loading continues.
			if (!previewModeFlag && config.BasicSpec.UpdateViaRemovableMedia)
			{
				//リムーバブルメディアによるコンテンツ更新用モジュールを起動する。
				try
				{

					string exCon = Path.Combine(Application.StartupPath, "NvController.exe");
					if (File.Exists(exCon))
					{
						string exImp = Path.Combine(Application.StartupPath, @"Fdse\x86\FdImport.exe");
						if (File.Exists(exImp))
						{
							//すでに起動していないかチェック
							try
							{
								if (!IsMatchProcessPath(exCon))
								{
									Process procConsole = Process.Start(exCon);
									procConsole.WaitForInputIdle();
								}
								if (!IsMatchProcessPath(exImp))
								{
									// FdImport receives the data folder as its quoted argument.
									ProcessStartInfo psiFdima = new ProcessStartInfo(exImp, string.Format("\"{0}\"", config.DataDir));
									Process procFdima = Process.Start(psiFdima);
									procFdima.WaitForInputIdle();
								}
							}
							catch (Exception ex)
							{
								throw new Exception("リムーバブルメディアでのコンテンツ更新モジュールの起動に失敗しました。" + ex.Message);
							}
						}
						else
						{
							throw new Exception("リムーバブルメディアでのコンテンツ更新モジュールが見つかりません。");
						}
					}
					else
					{
						throw new Exception("リムーバブルメディアでのコンテンツ更新モジュールが見つかりません。");
					}
				}
				catch(Exception ex)
				{
					log.Write(NsLog.Types.Notice, ex.Message);
				}
			}

			// currentStageFile is empty when neither a schedule entry nor a default stage applies;
			// the form then shows only the default background until a tick starts a stage.
			if (currentStageFile != "")
			{
				InitializeScreen();
				ConfigStage();
				StartScreen();
				stageStatus = "running";
				// SyncScreen runs on its own worker thread and reaches the form through Invoke.
				ThreadStart ThreadCallBack = new ThreadStart(this.SyncScreen);
				ThreadHandle = new Thread(ThreadCallBack);
				ThreadHandle.Start();
				string m;
				if (defaultStageRun)
				{ m = "デフォルトのステージ '"; }
				else
				{ m = "ステージ '"; }
				FileInfo fInfo = new FileInfo(currentStageFile);
				log.Write(NsLog.Types.Information, m + fInfo.Name + "'を開始しました。");
			}

			lastChangedDailyScheduleDateTime = DateTime.Now;
			// The tick handler is attached after the first stage has started, so the first check
			// comes about a second after loading.
			manageTimer.Interval = 1000;
			manageTimer.Enabled = true;
			this.manageTimer.Tick += new EventHandler(this.NextScreenManager);
			manageTimer.Start();
			status = "running";

            SetForegroundWindow(this.Handle);    //前面へ

		}

		/// <summary>
		/// Returns true when a running process with the same file name has exactly this executable
		/// path, compared without case. MainModule can throw for processes it cannot inspect; those
		/// are skipped.
		/// </summary>
		private bool IsMatchProcessPath(string compPath)
		{
			string proc_name = Path.GetFileNameWithoutExtension(compPath);
			Process[] procs = Process.GetProcessesByName(proc_name);
			foreach (Process p in procs)
			{
				try
				{
					if (string.Compare(compPath, p.MainModule.FileName, true) == 0)
						return true;
				}
				catch { }
			}
			return false;
		}

		/// <summary>
		/// Applies the stage's size, position and background to the form. With UseNewMultiScreen
		/// the form is made fully transparent instead, and nothing else is set.
		/// </summary>
		private void ConfigStage()
		{
			this.BackgroundImage = null;

			if (config.BasicSpec.UseNewMultiScreen)
			{
				base.Opacity = 0;
				return;
			}
			try
			{
				// A colour string that FromHtml cannot read leaves the previous BackColor.
				this.BackColor = ColorTranslator.FromHtml(stage.BgColor);
			}
			catch
			{
			}
			// zoom-to-desktop stretches the form over all monitors; otherwise it takes the stage's
			// width and height.
			if (stage.ZoomToDesktop)
			{
				Rectangle VirtualScreen = SystemInformation.VirtualScreen;
				Size = new Size(VirtualScreen.Width, VirtualScreen.Height);
			}
			else
			{
				Size = new Size(stage.Width, stage.Height);
			}

			WindowState = FormWindowState.Normal;
			// IsPositionCorrect is cleared before the move so NsViewer_Move does not react to it,
			// then set from CorrectScreenPosition.
			this.IsPositionCorrect = false;
			Location = new Point(this.correctPositionX, this.correctPositionY);
			this.IsPositionCorrect = config.BasicSpec.CorrectScreenPosition;

			// The background bitmap is the stage image stretched to the form, or else a solid fill
			// of BgColor.
			Bitmap bitmapBG = new Bitmap(this.Width, this.Height);
			Graphics g = Graphics.FromImage(bitmapBG);

			if (stage.Image != null)
			{
				g.DrawImage(stage.Image, new Rectangle(0, 0, this.Width, this.Height));
			}
			else
			{
				Color bgColor = ColorTranslator.FromHtml(stage.BgColor);
				g.FillRectangle(new SolidBrush(bgColor), new Rectangle(0, 0, this.Width, this.Height));
			}

			LayeredWindow layeredWindow = new LayeredWindow(this, bitmapBG);
			layeredWindow.SelectBitmap();
			g.Dispose();
		}

		/// <summary>
		/// Starts every screen of the stage. Old-style multi, zanseki and web screens are shown on
		/// the UI thread and then started; telop screens get a Start command through an engine
		/// bridge.
		/// </summary>
		private void StartScreen()
		{
			if (config.BasicSpec.UseNewMultiScreen)
			{
				this.StartFdScreen();
				return;
			}

			for (int i = 0; i < screen.Length; i++)
			{
				if (screen[i].type == "multi")
				{
					if (!config.BasicSpec.UseNewMultiScreen)
					{
						// Marks this multi screen so that SyncScreen counts it while waiting for
						// paused screens.
						screen[i].NvHandle.sync = true;
						// Invoke runs the delegate synchronously, so the captured loop variable i
						// still holds the current index when it runs.
						this.Invoke(new Del(delegate() {
							screen[i].NvHandle.TopMost = config.BasicSpec.TopMost;
							screen[i].NvHandle.IsCorrectWindowPosition = config.BasicSpec.CorrectScreenPosition;
							screen[i].NvHandle.Show();
						}));
						screen[i].NvHandle.Start();
					}
					else
					{
						FdseBridge screenBridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Multi, screen[i].id);
						string output = null;
						screenBridge.SendCommandToScreen(FdseBridge.Commands.Start, ref output);
						screen[i].FdseStarted = false;
					}
				}
				else if (screen[i].type == "telop")
				{
					// Telop screens already marked as started are not sent a second Start.
					if (!screen[i].FdseStarted)
					{
						FdseBridge screenBridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Telop, screen[i].id);
						string output = null;
						screenBridge.SendCommandToScreen(FdseBridge.Commands.Start, ref output);
						screen[i].FdseStarted = false;
					}
				}
				else if (screen[i].type == "zanseki" || screen[i].type == "web")
				{
					this.Invoke(new Del(delegate() {
						screen[i].NvHandle.TopMost = config.BasicSpec.TopMost;
						screen[i].NvHandle.IsCorrectWindowPosition = config.BasicSpec.CorrectScreenPosition;
						screen[i].NvHandle.Show();
					}));
					screen[i].NvHandle.Start();
				}
			}
		}

		/// <summary>
		/// Runs on a worker thread after StartScreen. It waits until every old-style multi screen
		/// marked for sync reports paused, sends InitializeScreen and StartNotWait through one sync
		/// bridge, releases the multi screens, and hides the cover screen.
		/// </summary>
		private void SyncScreen()
		{
			if (config.BasicSpec.UseNewMultiScreen)
			{
				this.SyncFdScreen();
				return;
			}

			uint syncedScreen = 0;
			List<string> screenIds = new List<string>();

			status = "syncing";
			stageStatus = "syncing";

			for (int i = 0; i < screen.Length; i++)
			{
				if (screen[i].type == "multi")
				{
					if (!config.BasicSpec.UseNewMultiScreen)
					{
						syncedScreen = screen[i].NvHandle.sync ? syncedScreen + 1 : syncedScreen;
					}
					else
					{
						screenIds.Add(screen[i].id);
					}
				}
				else if (screen[i].type == "telop")
				{
					screenIds.Add(screen[i].id);
				}
			}

			if (!config.BasicSpec.UseNewMultiScreen)
			{
				uint NumberOfMultiScreen = syncedScreen;
				// Example: two synced multi screens give a count of 2. Each pass resets it to 2
				// and subtracts one per multi screen reporting paused, so the loop ends once both
				// are paused.
				while (syncedScreen > 0)
				{
					syncedScreen = NumberOfMultiScreen;
					for (int i = 0; i < screen.Length; i++)
					{
						if (screen[i].type == "multi")
							syncedScreen = screen[i].NvHandle.status == "paused" ? syncedScreen - 1 : syncedScreen;
					}
					Thread.Sleep(1);
				}
			}

			bool waitOnBeginStage = true;

			if (waitOnBeginStage)
			{
				// One bridge carries every collected screen id, so those screens receive
				// InitializeScreen and then StartNotWait together.
				FdseBridge syncBridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Sync, screenIds);
				string output = null;
				syncBridge.SendCommandToScreen(FdseBridge.Commands.InitializeScreen, ref output);
				syncBridge.SendCommandToScreen(FdseBridge.Commands.StartNotWait, ref output);
			}

			for (int i = 0; i < screen.Length; i++)
			{
				if (screen[i].type == "multi")
				{
					if (!config.BasicSpec.UseNewMultiScreen)
					{
						// Clears the sync mark and shows the multi screen window on the UI thread.
						screen[i].NvHandle.sync = false;
						this.Invoke(new Del(delegate() {
							screen[i].NvHandle.Show();
						}));
					}
					else
					{
						if (!screen[i].FdseStarted)
						{
							//マルチ
							if (!waitOnBeginStage)
							{
								//WAITしないケース
								FdseBridge bridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Multi, screen[i].id);
								bridge.SendCommandToScreenAsync(FdseBridge.Commands.InitializeScreen);
							}
							screen[i].FdseStarted = false;
							if (!waitOnBeginStage)
							{
								//WAITしないケース
								FdseBridge bridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Multi, screen[i].id);
								bridge.SendCommandToScreenAsync(FdseBridge.Commands.StartNotWait);
							}
						}
					}
				}
				else if (screen[i].type == "telop")
				{
					if (!screen[i].FdseStarted)
					{
						//テロップ
						if (!waitOnBeginStage)
						{
							//WAITしないケース
							FdseBridge bridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Telop, screen[i].id);
							bridge.SendCommandToScreenAsync(FdseBridge.Commands.InitializeScreen);
						}
						screen[i].FdseStarted = false;
						if (!waitOnBeginStage)
						{
							//WAITしないケース
							FdseBridge bridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Telop, screen[i].id);
							bridge.SendCommandToScreenAsync(FdseBridge.Commands.StartNotWait);
						}
					}
				}
			}

			this.HideCoverScreen();

			stageStatus = "running";
			status = "running";

		}

		/// <summary>
		/// Polls FdProcMon for the engine's window handle, makes that window the owner of this
		/// form, then hides the cover screen.
		/// </summary>
		private void SyncFdScreen()
		{
			status = "syncing";
			stageStatus = "syncing";

			FdseBridge bridgeWin = new FdseBridge(currentStageFile, FdseBridge.ScreenTypes.Window, -1, this._fdUid);
			string returnValue = null;
			string[] lineSplitChars = new string[] { "\r\n" };
			string strWnd = string.Empty;
			int totalTime = 0;
			// Asks for status every 20 ms for up to 5000 ms, 250 attempts, with
			// Application.DoEvents run between tries.
			for (totalTime = 0; totalTime < 5000; totalTime += 20)
			{
				if (bridgeWin.SendCommandToScreen(FdseBridge.Commands.GetStatus, ref returnValue))
				{
					string[] lines = returnValue.Split(lineSplitChars, StringSplitOptions.RemoveEmptyEntries);
					// A reply counts only if it has at least two lines and the last is 0. Its
					// first line must then start with [-1] and split on ':' into exactly two
					// parts, the second being the handle text.
					if (lines.Length > 1 && lines[lines.Length - 1] == "0")
					{
						//ステータスコマンドの送信が成功したとき
						string currStat = lines[0];
						if (currStat.StartsWith("[-1]"))
						{
							string[] tokens = currStat.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
							if (tokens.Length == 2)
							{
								strWnd = tokens[1];
								break;
							}
						}
					}
				}
				Application.DoEvents();
				Thread.Sleep(20);
			}

			// The handle arrives as hexadecimal text. For example, "1A2B" becomes 6699.
			// Without an answer in time there is no handle, and the window is not attached.
			if (strWnd != string.Empty)
			{
				Int64 winHandle = Convert.ToInt64(strWnd, 16);
				this.AttatchThisWindow(winHandle);
			}

			this.HideCoverScreen();

			stageStatus = "running";
			status = "running";

		}

		delegate void AttatchThisWindowDelegate(Int64 hWnd);
		/// <summary>
		/// Marshals to the UI thread, then uses SetWindowLongPtr with index -8, GWLP_HWNDPARENT, to
		/// make the given window this form's owner.
		/// </summary>
		private void AttatchThisWindow(Int64 hWnd)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new AttatchThisWindowDelegate(AttatchThisWindow), new object[] { hWnd });
				return;
			}
			var HandRef = new System.Runtime.InteropServices.HandleRef(this, this.Handle);
			WinUser.SetWindowLongPtr(HandRef, -8, new IntPtr(hWnd));
		}

		/// <summary>
		/// Parameterless delegate used for every Invoke call in this form.
		/// </summary>
		delegate void Del();

		/// <summary>
		/// The four cover-screen helpers share one pattern: with no cover form they do nothing, and
		/// calls from other threads go through Invoke so the form is used on its own thread.
		/// </summary>
		private void HideCoverScreen()
		{
			if (this.coverScreen == null)
			{
				return;
			}

			if (InvokeRequired)
			{
				Del del_HideCoverScreen = delegate()
				{
					this.coverScreen.Hide();
				};

				Invoke(del_HideCoverScreen);
			}
			else
			{
				this.coverScreen.Hide();
			}
		}

		private void ShowCoverScreen()
		{
			if (this.coverScreen == null)
			{
				return;
			}

			if (InvokeRequired)
			{
				Del del_ShowCoverScreen = delegate()
				{
					this.coverScreen.Show();
				};

				Invoke(del_ShowCoverScreen);
			}
			else
			{
				// TopMost is set only on the direct UI-thread path.
				this.coverScreen.TopMost = true;
				this.coverScreen.Show();
			}
		}

		private void CloseCoverScreen()
		{
			if (this.coverScreen == null)
			{
				return;
			}

			if (InvokeRequired)
			{
				Del del_CloseCoverScreen = delegate()
				{
					this.coverScreen.Close();
				};

				Invoke(del_CloseCoverScreen);
			}
			else
			{
				this.coverScreen.Close();
			}
		}

		private void RefreshCoverScreen()
		{
			if (this.coverScreen == null)
			{
				return;
			}

			if (InvokeRequired)
			{
				Del del_RefreshCoverScreen = delegate()
				{
					this.coverScreen.Refresh();
				};

				Invoke(del_RefreshCoverScreen);
			}
			else
			{
				this.coverScreen.Refresh();
			}
		}

		/// <summary>
		/// Wraps a single screen id in a list for the overload below.
		/// </summary>
		private FdseBridge CreateFdseBridge(FdseBridge.ScreenTypes screenType, string screenId)
		{
			System.Collections.Generic.List<string> screenIds = new List<string>();
			screenIds.Add(screenId);
			return CreateFdseBridge(screenType, screenIds);
		}

		/// <summary>
		/// Builds a bridge for the current stage file. OpenGL follows the per-type config for multi
		/// and telop screens and is off for other types; TopMost and position offsets come from the
		/// form.
		/// </summary>
		private FdseBridge CreateFdseBridge(FdseBridge.ScreenTypes screenType, System.Collections.Generic.List<string> screenIds)
		{
			bool useOpenGL = false;
			switch (screenType)
			{
				case FdseBridge.ScreenTypes.Multi:
					useOpenGL = config.BasicSpec.OpenGLEnabledOnMultiScreen;
					break;
				case FdseBridge.ScreenTypes.Telop:
					useOpenGL = config.BasicSpec.OpenGLEnabledOnTelopScreen;
					break;
			}

			List<int> intScreenIds = new List<int>();
			int intScreenId = -1;
			foreach (string _scrId in screenIds)
			{
				intScreenId = -1;
				// TryParse writes 0 on failure, so an id that is not a number is passed as 0, not
				// -1.
				int.TryParse(_scrId, out intScreenId);
				intScreenIds.Add(intScreenId);
			}

			FdseBridge bridge = new FdseBridge(currentStageFile, screenType, intScreenIds, this.TopMost, false, true, this.correctPositionX, this.correctPositionY, useOpenGL);

			return bridge;
		}

		/// <summary>
		/// Starts a telop engine process for screen num and records its window. Screen 0 is owned
		/// by this form and each later screen by the previous one, so windows stack in z-index
		/// order, since owned windows stay above their owner.
		/// </summary>
		private void CreateTelopScreen(int num)
		{
			FdseBridge bridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Telop, this.screen[num].id);
			screen[num].Hwnd = bridge.ExecuteScreen();
			screen[num].IsFdseScreen = true;

			HandleRef hrRef;
			if (0 >= num)
			{
				hrRef = new HandleRef(screen[num].NvHandle, screen[num].Hwnd);
				WinUser.SetWindowLongPtr(hrRef, -8, this.Handle);
			}
			else
			{
				hrRef = new HandleRef(screen[num].NvHandle, screen[num].Hwnd);
				IntPtr handle = screen[num - 1].Hwnd;
				WinUser.SetWindowLongPtr(hrRef, -8, handle);
			}


		}

		/// <summary>
		/// Creates screen num either as an in-process MultiScreen or as an engine process, then
		/// links it into the same ownership chain as telop screens. Old-style screens are placed at
		/// their x and y plus the stage offset.
		/// </summary>
		private void CreateMultiScreen(int num)
		{
			FdseBridge multiBridge = null;
			if (!config.BasicSpec.UseNewMultiScreen)
			{
				screen[num].NvHandle = new MultiScreen();
				screen[num].NvHandle.Contents = screen[num].contents;
				screen[num].NvHandle.SetScreenPosition(screen[num].x + this.correctPositionX, screen[num].y + this.correctPositionY);
				screen[num].NvHandle.SetScreenSize(screen[num].width, screen[num].height);
				screen[num].NvHandle.Log = this.log;
				screen[num].NvHandle.SetVRefresh(this.vRefresh);
				screen[num].Hwnd = screen[num].NvHandle.Handle;
				screen[num].IsFdseScreen = false;
			}
			else
			{
				screen[num].NvHandle = null;
				multiBridge = CreateFdseBridge(FdseBridge.ScreenTypes.Multi, screen[num].id);
				screen[num].Hwnd = multiBridge.ExecuteScreen();
				screen[num].IsFdseScreen = true;
			}

			// Ownership chain: screen 0 goes under this form, later screens go under the previous
			// screen's window.
			if (0 >= num)
				{
				HandleRef hrRef = new HandleRef(screen[num].NvHandle, screen[num].Hwnd);
					WinUser.SetWindowLongPtr(hrRef, -8, this.Handle);
			}
			else
				{
				HandleRef hrRef = new HandleRef(screen[num].NvHandle,screen[num].Hwnd);
					IntPtr handle = screen[num -1].Hwnd;
					WinUser.SetWindowLongPtr(hrRef, -8, handle);
			}

			//ゼロ初期化
			if (multiBridge != null)
			{
				// Only engine-backed multi screens get the asynchronous ZeroInitialize command.
				multiBridge.SendCommandToScreenAsync(FdseBridge.Commands.ZeroInitialize);
			}

		}

		private void CreateZansekiScreen(int num)
		{
		}

		/// <summary>
		/// Builds the same ownership chain with AddOwnedForm; the location is measured from this
		/// form's top-left corner.
		/// </summary>
		private void CreateWebScreen(int num)
		{
			screen[num].NvHandle = new WebScreen();
			if (0 >= num)
			{
				this.AddOwnedForm(screen[num].NvHandle);
			}
			else
			{
				screen[num - 1].NvHandle.AddOwnedForm(screen[num].NvHandle);
			}
			screen[num].NvHandle.Location = new Point(this.Left + screen[num].x, this.Top + screen[num].y);
			screen[num].NvHandle.Width = screen[num].width;
			screen[num].NvHandle.Height = screen[num].height;
			screen[num].NvHandle.Contents = screen[num].contents;
		}

		/// <summary>
		/// Reads the stage XML in three steps: the NextScreen root, the stage element for size,
		/// colour and offsets, and the layout element for screens. A missing step ends the method
		/// with no screens built. Screens are then sorted by z-index, given their contents and
		/// created by type.
		/// </summary>
		private void InitializeScreen()
		{
			if (config.BasicSpec.UseNewMultiScreen)
			{
				this.InitFdStage();
				return;
			}

			//残存しているFdseスクリーンプロセスがあれば終了させる。
			FdseBridge.QuitFdseScreen(Application.StartupPath);

			string doc = currentStageFile;
			XmlDocument nextScreenXML = new XmlDocument();
			nextScreenXML.Load(doc);
			XPathNavigator pathNavigator = nextScreenXML.CreateNavigator();
			//NextScreen
			bool nsNodeFlag = false;
			// Each search starts from the first child of the element found in the step before, so
			// the navigator goes one level deeper per step.
			pathNavigator.MoveToFirstChild();
			do
			{
				if (pathNavigator.Name == "NextScreen")
				{
					nsNodeFlag = true;
					break;
				}
			} while (pathNavigator.MoveToNext());

			if (!nsNodeFlag) return;

			//stage
			nsNodeFlag = false;
			pathNavigator.MoveToFirstChild();
			do
			{
				if (pathNavigator.Name == "stage")
				{
					stage = new StageInfo();
					stage.BgColor = pathNavigator.GetAttribute("bgcolor", "");
					stage.BgImage = pathNavigator.GetAttribute("bgimage", "");
					stage.ZoomToDesktop = pathNavigator.GetAttribute("zoom-to-desktop", "") == "true" ? true : false;
					// width and height are required, and int.Parse throws if they are missing or
					// not numbers; missing x-position and y-position fall back to 0.
					stage.Width = int.Parse(pathNavigator.GetAttribute("width", ""));
					stage.Height = int.Parse(pathNavigator.GetAttribute("height", ""));
					int _correctPositionX, _correctPositionY;
					if (int.TryParse(pathNavigator.GetAttribute("x-position", ""), out _correctPositionX))
					{
						stage.X = _correctPositionX;
					}
					else
					{
						stage.X = 0;
					}
					if (int.TryParse(pathNavigator.GetAttribute("y-position", ""), out _correctPositionY))
					{
						stage.Y = _correctPositionY;
					}
					else
					{
						stage.Y = 0;
					}
					nsNodeFlag = true;
					break;
				}
			} while (pathNavigator.MoveToNext());

			if (!nsNodeFlag) return;

			// In preview mode the existing offsets are kept and the stage's own position is
			// ignored.
			if (!previewModeFlag)
			{
				this.correctPositionX = stage.X;
				this.correctPositionY = stage.Y;
			}

			//layout
			nsNodeFlag = false;
			pathNavigator.MoveToFirstChild();
			do
			{
				if (pathNavigator.Name == "layout")
				{
					nsNodeFlag = true;
					break;
				}
			} while (pathNavigator.MoveToNext());

			if (!nsNodeFlag) return;

			List<Screen> screenList = new List<Screen>();
			pathNavigator.MoveToFirstChild();
			do
			{
				if (pathNavigator.Name == "screen")
				{
					Screen scr = new Screen();
					scr.Hwnd = System.IntPtr.Zero;
					scr.id = pathNavigator.GetAttribute("id", "");
					scr.type = pathNavigator.GetAttribute("type", "");
					// All five position and size attributes are required on each layout screen;
					// int.Parse throws on a missing one.
					scr.x = int.Parse(pathNavigator.GetAttribute("x-position", ""));
					scr.y = int.Parse(pathNavigator.GetAttribute("y-position", ""));
					scr.z = int.Parse(pathNavigator.GetAttribute("z-index", ""));
					scr.width = int.Parse(pathNavigator.GetAttribute("width", ""));
					scr.height = int.Parse(pathNavigator.GetAttribute("height", ""));
					scr.Use = true;

					screenList.Add(scr);
				}
			} while (pathNavigator.MoveToNext());

			// Sorting by ascending z puts the lowest layer at index 0, the screen owned directly
			// by this form.
			screenList.Sort((Screen a, Screen b) => {
				return a.z.CompareTo(b.z);
			});

			this.screen = screenList.ToArray();

			//contents
			List<Contents> allContents;
			if (!GetContents(doc, out allContents)) return;
			for (int i = 0; i < this.screen.Length; i++)
			{
				string tScreenId = this.screen[i].id;
				// Screens with an empty id get no contents and no window.
				if (!string.IsNullOrEmpty(tScreenId))
				{
					List<Contents> cl = GetContentsFromContentList(allContents, tScreenId);
					this.screen[i].contents = cl.ToArray();

					//get screen
					if (this.screen[i].type == "multi")
					{
						this.CreateMultiScreen(i);
					}
					else if (this.screen[i].type == "telop")
					{
						this.CreateTelopScreen(i);
					}
					else if (this.screen[i].type == "zanseki")
					{
						this.CreateZansekiScreen(i);
					}
					else if (this.screen[i].type == "web")
					{
						this.CreateWebScreen(i);
					}
				}
			}


		}

		/// <summary>
		/// Starts FdProcMon for the current stage with a fresh uid and keeps its process for
		/// StopFdScreen. A failed start is logged and leaves the stage without screens.
		/// </summary>
		private void InitFdStage()
		{
			try
			{
				this._fdUid = Convert.ToString(Environment.TickCount, 16);
				string execPath = Path.Combine(Application.StartupPath, FdseFolderName);
				execPath = Path.Combine(execPath, FdProcMonExecName);
				// The preview flag is passed as lower-case true or false.
				string arg = string.Format("-s \"{0}\" -i -1 -t false -u {1} -ip {2} -ar", currentStageFile, this._fdUid, this.previewModeFlag.ToString().ToLower());


				ProcessStartInfo psi = new ProcessStartInfo(execPath, arg);
				this._FdProcMonProcess = Process.Start(psi);
				_FdProcMonProcess.WaitForInputIdle();
			}
			catch (Exception ex)
			{
				log.Write(NsLog.Types.Error, "FdProcMonの起動に失敗しました。" + ex.Message);
			}
		}

		private void StartFdScreen()
		{
		}

		/// <summary>
		/// Keeps the objects whose id equals screenId ignoring case, in their original order.
		/// </summary>
		private List<Contents> GetContentsFromContentList(List<Contents> contents, string screenId)
		{
			List<Contents> cl = new List<Contents>();
			foreach (Contents t in contents)
			{
				if (string.Compare(screenId, t.id, true) == 0)
				{
					cl.Add(t);
				}
			}
			return cl;
		}

		/// <summary>
		/// Collects every object element under contents/screen as a Contents entry tagged with its
		/// screen id. Returns false if the root, stage or contents element is missing; the stage
		/// element is only checked for presence.
		/// </summary>
		private bool GetContents(string fileName, out List<Contents> contents)
		{
			contents = new List<Contents>();

			int numOfScreenContents = 0;
			bool nsNodeFlag = false;
			XmlDocument NextScreenXML = new XmlDocument();
			NextScreenXML.Load(fileName);
			XPathNavigator pathNavigator = NextScreenXML.CreateNavigator();
			//NextScreen
			pathNavigator.MoveToFirstChild();
			do
			{
				if (pathNavigator.Name == "NextScreen")
				{
					nsNodeFlag = true;
					break;
				}
			} while (pathNavigator.MoveToNext());

			if (!nsNodeFlag) return false;

			//stage
			nsNodeFlag = false;
			pathNavigator.MoveToFirstChild();
			do
			{
				if (pathNavigator.Name == "stage")
				{
					nsNodeFlag = true;
					break;
				}
			} while (pathNavigator.MoveToNext());

			if (!nsNodeFlag) return false;

			//contents
			nsNodeFlag = false;
			pathNavigator.MoveToFirstChild();
			do
			{
				if (pathNavigator.Name == "contents")
				{
					nsNodeFlag = true;
					break;
				}
			} while (pathNavigator.MoveToNext());

			if (!nsNodeFlag) return false;

			pathNavigator.MoveToFirstChild();
			do
			{
				if (pathNavigator.Name == "screen")
				{
					string scrId = pathNavigator.GetAttribute("id", "");
					string scrInTimeStr = null;
					string scrOutTimeStr = null;
					string scrShowTimeStr = null;
					string scrOffsetXStr = string.Empty;
					string scrOffsetYStr = string.Empty;

					// A screen with no objects has no children; the loop goes on to the next screen.
					if (!pathNavigator.MoveToFirstChild()) continue;
					do
					{
						if (pathNavigator.Name == "object")
						{
							Contents cont = new Contents();
							cont.id = scrId;
							cont.type = pathNavigator.GetAttribute("type", "");
							// Object paths are relative to the data folder and joined with a
							// backslash.
							cont.uri = this.dataDirectory + @"\" + pathNavigator.GetAttribute("uri", "");
							cont.sync = pathNavigator.GetAttribute("sync", "") == "true" ? true : false;
							cont.transInType = pathNavigator.GetAttribute("transInType", "");
							cont.transOutType = pathNavigator.GetAttribute("transOutType", "");
							scrInTimeStr = pathNavigator.GetAttribute("transInTime", "");
							scrOutTimeStr = pathNavigator.GetAttribute("transOutTime", "");
							scrShowTimeStr = pathNavigator.GetAttribute("showTime", "");
							scrOffsetXStr = pathNavigator.GetAttribute("offsetX", "");
							scrOffsetYStr = pathNavigator.GetAttribute("offsetY", "");
							// Missing numeric attributes take defaults: transitions 0, showTime 5,
							// offsets 0, wait 17, step 2, fontsize 30. Present values are parsed
							// and throw if malformed.
							cont.transInTime = (scrInTimeStr == "") ? 0 : double.Parse(scrInTimeStr);
							cont.transOutTime = (scrOutTimeStr == "") ? 0 : double.Parse(scrOutTimeStr);
							cont.showTime = (scrShowTimeStr == "") ? 5 : double.Parse(scrShowTimeStr);
							// detectPlaying and antialias are true unless the attribute reads
							// false in any case, while sync, bold, italic and transparent need
							// exactly true.
							cont.detectPlaying = string.Compare(pathNavigator.GetAttribute("detectPlaying", ""), "false", true) == 0? false: true;
							cont.offsetX = (scrOffsetXStr == "") ? 0 : int.Parse(scrOffsetXStr);
							cont.offsetY = (scrOffsetYStr == "") ? 0 : int.Parse(scrOffsetYStr);
							string scrWaitStr = pathNavigator.GetAttribute("wait", "");
							cont.wait = scrWaitStr == "" ? 17 : int.Parse(scrWaitStr);
							string scrStepStr = pathNavigator.GetAttribute("step", "");
							cont.step = scrStepStr == "" ? 2 : int.Parse(scrStepStr);
							cont.fontname = pathNavigator.GetAttribute("fontname", "");
							string scrFontSizeStr = pathNavigator.GetAttribute("fontsize", "");
							cont.fontsize = scrFontSizeStr == "" ? 30 : float.Parse(scrFontSizeStr);
							string scrFgColorStr = pathNavigator.GetAttribute("fgcolor", "");
							cont.fgcolor = scrFgColorStr == "" ? "#FFFFFF" : scrFgColorStr;
							string scrBgColorStr = pathNavigator.GetAttribute("bgcolor", "");
							cont.bgcolor = scrBgColorStr == "" ? "#000000" : scrBgColorStr;
							cont.bold = pathNavigator.GetAttribute("bold", "") == "true" ? true : false;
							cont.italic = pathNavigator.GetAttribute("italic", "") == "true" ? true : false;
							cont.transparent = pathNavigator.GetAttribute("transparent", "") == "true" ? true : false;
							cont.antialias = string.Compare(pathNavigator.GetAttribute("antialias", ""), "false", true) == 0? false: true;

							contents.Add(cont);
							numOfScreenContents++;
						}
					} while (pathNavigator.MoveToNext());
					// Returns from the object level to the screen element so MoveToNext continues
					// with the next screen.
					pathNavigator.MoveToParent();
				}
			} while (pathNavigator.MoveToNext());

			return true;
		}

		/// <summary>
		/// Reloads the config to set the data, stage and channel paths that the schedule and stage
		/// loaders build on.
		/// </summary>
		private void GetConfig()
		{
			Config conf = new Config();
			conf.GetConfigAll();

			this.dataDirectory = conf.DataDir;
			stageDirectory = this.dataDirectory + "\\" + conf.StageDir;
			channelFile = this.dataDirectory + "\\" + conf.ChannelDir + @"\channel.xml";
		}

		/// <summary>
		/// Stops the timer and screens, shuts down the server form, the add-on process and
		/// NsAssist, then exits the application.
		/// </summary>
		public virtual void exitNextScreen()
		{
			WinUser.UnhookWindowsHookEx(KeyHookId);
			WinUser.ShowTaskBar();

			Cursor.Show();
			status = "stopped";
			manageTimer.Stop();
			this.StopScreen();
			status = "exitting";
			try
			{
				// server is null in preview mode; the catch absorbs that.
				this.server.threadFlag = false;
				this.server.Dispose();
			}
			catch
			{
			}

			if (this.addon.EmgTelop)
			{
				try
				{
					if (!this.addon.EmgTelopProc.HasExited)
					{
						this.addon.EmgTelopProc.Kill();
					}
				}
				catch { }
			}

			//NsAssist終了
			Process[] pNsAssist = Process.GetProcessesByName("NsAssist");
			if (pNsAssist.Length > 0)
			{
				MainForm.QuitNsAssistByControlFile();
			}

			log.Write(NsLog.Types.Information, "Viewerを終了しました。");
			// The Closing handler is removed so that closing the form during Application.Exit does
			// not run this method again.
			this.Closing -= new System.ComponentModel.CancelEventHandler(this.NextScreen_Closing);
			Application.Exit();
		}

		/// <summary>
		/// Loads today's schedule entries, falling back to the default date type, or in preview
		/// mode to the preview stage alone. Picks the entry covering the current minute, else the
		/// default stage, else no stage, and then sets nextSchedule.
		/// </summary>
		private bool GetDailySchedule()
		{
			ScheduleInfo docSchedule = new ScheduleInfo();

			//現在日付のスケジュールを取得する。
			DateTime now = DateTime.Now;
			currentScheduleDateType = NvDateTime.ConvertDateTimeToDateType(now);
			if (this.previewModeFlag)
			{
				this.currentScheduleDateType = "default";
				docSchedule.DefaultStage = this.previewStageName;
			}
			else if (!docSchedule.GetFromXml(channelFile, currentScheduleDateType))
			{
				currentScheduleDateType = "default";
				// With neither today's type nor default in the channel file, the viewer reports
				// the error and exits.
				if (!docSchedule.GetFromXml(channelFile, currentScheduleDateType))
				{
					this.CloseCoverScreen();
					Cursor.Show();
					string _text;
					string _title;
					_text = "チャネルファイルが見つからないか不正です\r\n\r\nNextScreenを終了します";
					_title = "NextScreen Viewer";
					MessageBox.Show(this, _text, _title, MessageBoxButtons.OK, MessageBoxIcon.Error);
					log.Write(NsLog.Types.Error, "チャネルファイルが見つからないか不正です。Viewerは終了しました。");
					Application.Exit();
					return false;
				}
			}

			//defaultStage取得
			this.defaultStageFile = docSchedule.DefaultStage;

			string strTime = System.DateTime.Now.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture);
			char[] delimiterChars = { ':' };
			string[] tokens = strTime.Split(delimiterChars);
			int tokenHour = int.Parse(tokens[0]);
			int tokenMin = int.Parse(tokens[1]);
			// Minutes since midnight: at 13:45 this is 13*60+45 = 825, the unit that InTime and
			// StartLongMin use.
			int longMin = tokenHour * 60 + tokenMin;

			//date情報をdecompする。
			this.dailySchedule = new ArrayList();
			string tStage = "";

			if (this.previewModeFlag)
			{
				currentSchedule = null;
			}
			else
			{
				while (docSchedule.MoveToNext())
				{
					this.dailySchedule.Add(new ScheduleInfo());
					ScheduleInfo schedule = (ScheduleInfo)this.dailySchedule[this.dailySchedule.Count - 1];
					schedule.StartLongMin = docSchedule.StartLongMin;
					schedule.EndLongMin = docSchedule.EndLongMin;
					schedule.StageName = docSchedule.StageName;
					schedule.ScheduleType = docSchedule.ScheduleType;
					schedule.Command = docSchedule.Command;
				}

				// The first entry whose range covers the current minute wins.
				foreach (ScheduleInfo schedule in this.dailySchedule)
				{
					if (schedule.InTime(longMin))
					{
						currentSchedule = schedule;
						tStage = schedule.StageName;
						break;
					}
				}
			}

			// A matching entry with no stage name is treated like no entry, so the default stage
			// plays if there is one.
			if (this.currentSchedule == null || (tStage == ""))
			{
				if (this.defaultStageFile != "")
				{
					defaultStageRun = true;

					tStage = this.defaultStageFile;
					currentStageFile = this.stageDirectory + "\\" + tStage;
					stageStatus = "running";
				}
				else
				{
					currentStageFile = "";
					stageStatus = "stopped";
				}
			}
			else
			{
				currentStageFile = this.stageDirectory + "\\" + tStage;
			}

			this.SetNextSchedule();

			return true;
		}

		/// <summary>
		/// Timer handler that runs once a second. It stops the timer while it works and restarts it
		/// in finally unless status is stopped, so ticks never overlap. Each tick checks engine
		/// health, the day change, the end of the current entry and the start of the next.
		/// </summary>
		private void NextScreenManager(Object obj, EventArgs e)
		{
			this.manageTimer.Stop();
			bool reStart = true;

			lock (this.managerLock)
			{
				reStart = true;
				int tick = Environment.TickCount;
				// Subtracting tick counts still gives the elapsed time across the TickCount wrap,
				// because default C# integer arithmetic wraps as well.
				if (tick - this.lastGCTick > this.GCInterval)
				{
					GC.Collect(2);
					this.lastGCTick = Environment.TickCount;
				}

				try
				{
					// When WatchFdse finds a failed engine it has already stopped all screens;
					// this tick ends and later ticks decide what to start.
					if (!this.WatchFdse()) return;

					//ウインドウを前面に出す（どうやっても前面にならないマシンがあるので実験的に実行してみる）
					if (!debugModeFlag && !config.BasicSpec.NotActivate)
					{
						SetForegroundWindow(this.Handle);
					}


					// A tick that finds another still working leaves at once; the finally block
					// still runs.
					if (this.NextScreenManagerFlag) return;

					this.NextScreenManagerFlag = true;
					// A stopped status, set by the stopstage command, ends the tick without
					// restarting the timer; startstage restarts it.
					if (status == "stopped")
					{
						this.NextScreenManagerFlag = false;
						reStart = false;
						return;
					}

					if (commandProcFlag)
					{
						this.NextScreenManagerFlag = false;
						return;
					}

					if (this.CheckChangedNextDay())
					{
						this.lastChangedDailyScheduleDateTime = DateTime.Now;
						this.ChangeDailySchedule();
						this.NextScreenManagerFlag = false;
						return;
					}

					if (this.nextSchedule == null)
					{
						this.NextScreenManagerFlag = false;
						return;
					}

					int currentTotalMin = NvDateTime.GetTimeLongMinNow();
					// A running default stage is stopped as soon as the next entry's range covers
					// the current minute.
					if (this.defaultStageRun && nextSchedule.InTime(currentTotalMin))
					{
						if (this.coverScreenFlag)
						{
							this.ShowCoverScreen();
						}

						this.StopScreen();
						this.stageStatus = "stopped";
						this.defaultStageRun = false;
						FileInfo fInfo = new FileInfo(this.currentStageFile);
						log.Write(NsLog.Types.Information, "デフォルトステージ '" + fInfo.Name + "' を停止しました。");
					}

					try
					{
						// currentSchedule is null when no entry covered the time, so this test
						// throws and the catch skips it.
						if (!this.currentSchedule.InTime(currentTotalMin)
							&& this.stageStatus == "running"
							&& !this.defaultStageRun)
						{
							if (this.coverScreenFlag)
							{
								this.ShowCoverScreen();
							}

							this.StopScreen();
							this.stageStatus = "stopped";
							FileInfo fInfo = new FileInfo(this.currentStageFile);
							log.Write(NsLog.Types.Information, "ステージ '" + fInfo.Name + "' を停止しました。");
						}
					}
					catch { }

					// Example: entries A 09:00-12:00 and B 13:00-18:00 with A running. Once A's
					// range no longer covers the minute, the check above stops it and the default
					// stage, if any, fills the gap. When B's range covers the minute, B starts and
					// becomes current.
					if (this.nextSchedule.InTime(currentTotalMin) && this.stageStatus == "stopped")
					{
						this.StartChangedStage();
						this.stageStatus = "running";
						this.status = "running";
						this.MoveToNextSchedule();
					}
					else if (this.defaultStageFile != "" && this.stageStatus == "stopped" && !this.defaultStageRun)
					{
						this.StartDefaultStage();

					}
				}
				finally
				{
					this.NextScreenManagerFlag = false;
					if (reStart)
					{
						this.manageTimer.Start();
					}
				}
			}
		}

		/// <summary>
		/// Returns false after finding a sign of engine failure: a C++ runtime error dialog, an
		/// engine error dialog, or fewer engine processes than engine screens with windows. The
		/// finally block logs and stops all screens whenever a failure message was set. Any
		/// exception counts as healthy.
		/// </summary>
		private bool WatchFdse()
		{
			string logMsg = string.Empty;

			try
			{
				// #32770 is the standard dialog window class; the dialog's process is killed only
				// if it is an engine screen.
				IntPtr hWnd = WinUser.FindWindow("#32770", "Microsoft Visual C++ Runtime Library");
				if (hWnd != IntPtr.Zero)
				{
					Process proc;
					if (IsWindowInFdseProcess(hWnd, out proc))
					{
						//強制終了
						proc.Kill();
					}
					logMsg = "Fdseスクリーンで深刻なエラーが発生しました。";
					return false;
				}

				hWnd = WinUser.FindWindow("#32770", "Ralvanex Digital Signage Engine");
				if (hWnd != IntPtr.Zero)
				{
					WinUser.SetForegroundWindow(hWnd);
					Application.DoEvents();
					// %{F4} sends Alt+F4 to the dialog just brought to the foreground, closing it.
					System.Windows.Forms.SendKeys.Send("%{F4}");
					System.Windows.Forms.SendKeys.Flush();
					logMsg = "Fdseスクリーンで深刻なエラーが発生しました。";
					return false;
				}

				if (this.screen != null)
				{
					int FdseScreenCount = 0;
					for (int i = 0; i < this.screen.Length; i++)
					{
						if (this.screen[i].IsFdseScreen && this.screen[i].Hwnd != System.IntPtr.Zero)
						{
							FdseScreenCount++;
						}
					}

					string mPath = FdseBridge.GetFdseExecPath(Application.StartupPath, FdseBridge.ScreenTypes.Multi);
					string tPath = FdseBridge.GetFdseExecPath(Application.StartupPath, FdseBridge.ScreenTypes.Telop);

					Process[] mProcs = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(mPath));
					Process[] tProcs = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(tPath));

					// Example: three engine screens with windows but only two engine processes
					// gives 3 > 2, which counts as a failure.
					int currentFdseScrNum = mProcs.Length + tProcs.Length;
					if (FdseScreenCount > currentFdseScrNum)
					{
						logMsg = "Fdseスクリーンプロセスが動作していません。";
						return false;
					}
				}

				return true;
			}
			catch
			{
				return true;
			}
			finally
			{
				if (!string.IsNullOrEmpty(logMsg))
				{
					if (this.log != null)
					{
						this.log.Write(NsLog.Types.Error, logMsg + @"スクリーンを再起動します。");
					}

					this.StopScreen();
				}
			}
		}

		/// <summary>
		/// Finds the process that owns hWnd and returns it when its executable path equals the
		/// multi or telop engine path, ignoring case; otherwise proc is null.
		/// </summary>
		private bool IsWindowInFdseProcess(IntPtr hWnd, out Process proc)
		{
			IntPtr lpdwProcessId;
			WinUser.GetWindowThreadProcessId(hWnd, out lpdwProcessId);
			proc = Process.GetProcessById(lpdwProcessId.ToInt32());

			string procPath = proc.MainModule.FileName;

			string msp = FdseBridge.GetFdseExecPath(Application.StartupPath, FdseBridge.ScreenTypes.Multi);
			string tsp = FdseBridge.GetFdseExecPath(Application.StartupPath, FdseBridge.ScreenTypes.Telop);

			if (string.Compare(procPath, msp, true) == 0 ||
				string.Compare(procPath, tsp, true) == 0)
			{
				return true;
			}
			else
			{
				proc = null;
				return false;
			}
		}

		/// <summary>
		/// Handles one text command and returns the reply, which is also kept in ReturnCommand.
		/// commandProcFlag is true while it runs, so timer ticks leave schedules alone meanwhile.
		/// </summary>
		public string DoCommand(string command)
		{
			this.commandProcFlag = true;
			this.command = command;
			FileInfo fInfo;
			string tStr;
			switch (command)
			{
				case "quitNextScreen":
					this.returnCommand = "OK. Quitting NextScreen....";
					tStr = "コマンドを受け付けました。Viewerを終了します。";
					log.Write(NsLog.Types.Notice, tStr);
					this.exitNextScreen();
					break;

				case "shutdown":
					this.returnCommand = "OK. System shutdown....";
					tStr = "コマンドを受け付けました。OSをシャットダウンします。";
					log.Write(NsLog.Types.Notice, tStr);
					this.SystemShutdown();
					break;

				case "reboot":
					this.returnCommand = "OK. System reboot....";
					tStr = "コマンドを受け付けました。OSを再起動します。";
					log.Write(NsLog.Types.Notice, tStr);
					this.SystemReboot();
					break;

				// Upload states: upload moves to Ready if UploadCheck allows it, uploadstart moves
				// Ready to Start, and uploadding moves Start or UploadIng to UploadIng. uploadend
				// and uploadabort are accepted in any state.
				case "upload":
					if (this.UploadCheck())
					{
						this.uploadStatus = UploadStatus.Ready;
						this.returnCommand = "OK. Upload is accepted.";
						tStr = "コンテンツアップロード受付の準備完了。";
						log.Write(NsLog.Types.Notice, tStr);
					}
					else
					{
						this.returnCommand = "Reject. Not ready.";
					}

					break;

				case "uploadstart":
					if (this.uploadStatus == UploadStatus.Ready)
					{
						this.uploadStatus = UploadStatus.Start;
						this.returnCommand = "OK. Start upload.";
						tStr = "コンテンツアップロードが開始されました。";
						log.Write(NsLog.Types.Notice, tStr);
					}
					else
					{
						this.returnCommand = "Not Ready.";
					}

					break;

				case "update":
					// Content is copied only when the status file reports an ended upload. The
					// timer is stopped during UpdateStage and restarted only if no tick is running
					// and it is not already enabled.
					if (this.UpdateCheck())
					{
						this.returnCommand = "OK. Start Update....";
						this.manageTimer.Stop();
						this.UpdateStage();
						if (!this.NextScreenManagerFlag && !this.manageTimer.Enabled)
						{
							this.manageTimer.Start();
						}
					}
					else
					{
						this.returnCommand = "Not Ready.";
					}
					break;

				case "uploadding":
					if (this.uploadStatus == UploadStatus.Start || this.uploadStatus == UploadStatus.UploadIng)
					{
						this.uploadStatus = UploadStatus.UploadIng;
						this.returnCommand = "OK. Uploadding.";
					}
					else
					{
						this.returnCommand = "Not Ready.";
					}
					break;

				case "uploadabort":
					this.uploadStatus = UploadStatus.UploadAbort;
					this.returnCommand = "OK. Aborted.";
					tStr = "コンテンツアップロードが中止されました。";
					log.Write(NsLog.Types.Notice, tStr);
					break;

				case "uploadend":
					this.uploadStatus = UploadStatus.UploadEnd;
					this.returnCommand = "OK. Uploaded.";
					tStr = "コンテンツアップロードが完了しました。";
					log.Write(NsLog.Types.Notice, tStr);
					break;

				case "uploadstatus":
					this.returnCommand = this.GetUploadStatus();
					break;

				case "stopstage":
					// The timer stays stopped after stopstage, and the stopped status keeps any
					// tick from restarting it.
					this.manageTimer.Stop();
					this.returnCommand = "OK. Stopping stage....";
					if (this.coverScreenFlag)
					{
						this.ShowCoverScreen();
					}
					this.stageStatus = "stopped";
					this.status = "stopped";
					this.StopScreen();
					fInfo = new FileInfo(this.currentStageFile);
					tStr = "コマンドにより、ステージ '" + fInfo.Name + "' を停止しました。";
					log.Write(NsLog.Types.Notice, tStr);
					break;

				case "startstage":
					this.returnCommand = "OK. Starting stage....";
					this.StartStage();
					this.stageStatus = "running";
					if (!this.NextScreenManagerFlag && !this.manageTimer.Enabled)
					{
						this.manageTimer.Start();
					}
					fInfo = new FileInfo(this.currentStageFile);
					tStr = "コマンドにより、ステージ '" + fInfo.Name + "' を開始しました。";
					log.Write(NsLog.Types.Notice, tStr);
					break;

				case "?":
					// Help reply listing command names.
					this.returnCommand = "status connect quitNextScreen shutdown reboot startstage stopstage";
					break;

				default:
					this.returnCommand = "Unknown command \"" + this.command + "\"";
					break;
			}
			this.commandProcFlag = false;
			return this.returnCommand;
		}

		/// <summary>
		/// Stops every screen of the stage in two passes: first pause and stop, or stop and hide,
		/// and then, after the background is reset, quit engine processes and close forms. Each
		/// screen has its own try, so one failure does not skip the rest.
		/// </summary>
		private void StopScreen()
		{
			if (config.BasicSpec.UseNewMultiScreen)
			{
				StopFdScreen();
				return;
			}

			if (this.screen == null) return;

			this.status = "stopping";

			for (int i = 0; i < this.screen.Length; i++)
			{
				try
				{
					if (this.screen[i].type == "telop")
					{
						FdseBridge pauseBridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Telop, this.screen[i].id);
						pauseBridge.SendCommandToScreenAsync(FdseBridge.Commands.Pause);

						FdseBridge stopBridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Telop, this.screen[i].id);
						stopBridge.SendCommandToScreenAsync(FdseBridge.Commands.Stop);

						screen[i].FdseStarted = false;
					}
					else if (this.screen[i].type == "multi")
					{
						if (config.BasicSpec.UseNewMultiScreen)
						{
							FdseBridge pauseBridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Multi, this.screen[i].id);
							pauseBridge.SendCommandToScreenAsync(FdseBridge.Commands.Pause);

							FdseBridge stopBridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Multi, this.screen[i].id);
							stopBridge.SendCommandToScreenAsync(FdseBridge.Commands.Stop);

							screen[i].FdseStarted = false;
						}
						else {
							this.screen[i].NvHandle.Stop();
							this.Invoke(new Del(delegate() {
								this.screen[i].NvHandle.Hide();
							}));
						}
					}
					else
					{
						this.screen[i].NvHandle.Stop();
						this.Invoke(new Del(delegate() {
							this.screen[i].NvHandle.Hide();
						}));
					}

					// Hwnd is cleared so WatchFdse no longer counts this screen.
					screen[i].Hwnd = System.IntPtr.Zero;
				}
				catch
				{

				}
			}
			// The default background is drawn between the passes, before the engine processes are
			// told to quit.
			this.Invoke(new Del(delegate() {
				SetDefaultBackGround();
			}));

			for (int i = 0; i < this.screen.Length; i++)
			{
				try
				{
					if (this.screen[i].type == "telop")
					{
						FdseBridge finalizeBridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Telop, this.screen[i].id);
						string output = null;
						finalizeBridge.SendCommandToScreen(FdseBridge.Commands.Quit, ref output);					
					}
					else if (this.screen[i].type == "multi")
					{
						if (config.BasicSpec.UseNewMultiScreen)
						{
							FdseBridge finalizeBridge = this.CreateFdseBridge(FdseBridge.ScreenTypes.Multi, this.screen[i].id);
							string output = null;
							finalizeBridge.SendCommandToScreen(FdseBridge.Commands.Quit, ref output);
						}
						else
						{
							this.Invoke(new Del(delegate()
							{
								this.screen[i].NvHandle.Close();
							}));
						}
					}
					else
					{
						try
						{
							this.Invoke(new Del(delegate()
							{
								this.screen[i].NvHandle.Close();
							}));
						}
						catch
						{
							
						}
					}
				}
				catch
				{
					
				}
			}

			this.stageStatus = "stopped";
			this.defaultStageRun = false;
			this.Invoke(new Del(delegate() {
				GC.Collect(); 
			}));
		}

		/// <summary>
		/// Asks FdProcMon to close through its main window and waits for it to exit, with no
		/// timeout.
		/// </summary>
		private void StopFdScreen()
		{
			this.status = "stopping";
			if (this._FdProcMonProcess != null)
			{
				try
				{
					this._FdProcMonProcess.CloseMainWindow();
					_FdProcMonProcess.WaitForExit();
				}
				catch { }
			}


			stageStatus = "stopped";
			defaultStageRun = false;
		} 

		/// <summary>
		/// Fills the form with background.png from the startup folder, stretched to the form size.
		/// If the file is missing or cannot be drawn, it uses black with NextScreen centred in
		/// white. It also clears the stage's BgImage.
		/// </summary>
		private void SetDefaultBackGround()
		{
			string backgroundImageFile = System.IO.Path.Combine(Application.StartupPath,DefaultBackGroundImageName);
			Rectangle bgRectangle = new Rectangle(0, 0, this.Width, this.Height);

			Bitmap bitmapBG = null;

			if(File.Exists(backgroundImageFile))
			{
				try
				{
					FileStream strmBackImage = new FileStream(backgroundImageFile, FileMode.Open);
					Image imgBackImage;
					try { imgBackImage = Image.FromStream(strmBackImage, true, true); }	//背景イメージを作成
					finally { strmBackImage.Close(); }

					bitmapBG = new Bitmap(bgRectangle.Width, bgRectangle.Height);
					Graphics g = Graphics.FromImage(bitmapBG);
					g.DrawImage(imgBackImage, bgRectangle);						//背景を書く
					imgBackImage.Dispose();

					g.Dispose();

				}
				catch { }
			}

			if (bitmapBG == null)
			{
				try
				{
					bitmapBG = new Bitmap(bgRectangle.Width, bgRectangle.Height);
					Font fnt = new Font("Serif", 48, FontStyle.Regular);	//フォント名，フォント
					Brush br = new SolidBrush(Color.White);				//文字用ブラシ

					Graphics g = Graphics.FromImage(bitmapBG);

					g.Clear(Color.Black);
					string strLogo = "NextScreen";
					SizeF size = g.MeasureString(strLogo, fnt);
					// Centring example: a form 1920 pixels wide and text 400 pixels wide give
					// (1920-400)/2 = 760.
					float fposX = bgRectangle.Width - size.Width;
					fposX = fposX == 0 ? 0f : fposX / 2;
					float fposY = bgRectangle.Height - size.Height;
					fposY = fposY == 0 ? 0 : fposY / 2;
					PointF pos = new PointF(fposX, fposY);

					g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
					g.DrawString(strLogo, fnt, br, pos);		//ロゴを書く
					g.Dispose();
				}
				catch { }
			}

			if (stage != null)
			{
				stage.BgImage = string.Empty;
			}

			LayeredWindow layeredWindow = new LayeredWindow(this, bitmapBG);
			layeredWindow.SelectBitmap();

		}

		/// <summary>
		/// Runs the stage start sequence on the UI thread through Invoke, so it can be called off
		/// that thread; SyncScreen still gets a new worker thread.
		/// </summary>
		private void StartStage()
		{
			this.Invoke(new Del(delegate() {
				this.InitializeScreen();
				this.ConfigStage();
				this.StartScreen();
				ThreadStart ThreadCallBack = new ThreadStart(this.SyncScreen);
				ThreadHandle = new Thread(ThreadCallBack);
				ThreadHandle.Start();
			}));
		}

		/// <summary>
		/// Points currentStageFile at the next entry's stage and starts it; the caller sets
		/// stageStatus and advances the schedule.
		/// </summary>
		private void StartChangedStage()
		{
			currentStageFile = stageDirectory + "\\" + nextSchedule.StageName;
			StartStage();
			defaultStageRun = false;
			FileInfo fInfo = new FileInfo(currentStageFile);
			log.Write(NsLog.Types.Information, "ステージ '" + fInfo.Name + "' を開始しました。");
		}

		/// <summary>
		/// Starts the channel's default stage and marks it as running, so NextScreenManager stops
		/// it once the next entry's time comes.
		/// </summary>
		private void StartDefaultStage()
		{
			currentStageFile = stageDirectory + "\\" + this.defaultStageFile;
			StartStage();
			defaultStageRun = true;
			stageStatus = "running";
			status = "running";
			FileInfo fInfo = new FileInfo(currentStageFile);
			log.Write(NsLog.Types.Information, "デフォルトステージ '" + fInfo.Name + "' を開始しました。");
		}
		
		
		// スケジュール時刻をフィックス
		private void MoveToNextSchedule()
		{
			// The entry just started becomes current, and the one after it becomes next.
			currentSchedule = nextSchedule;
			SetNextSchedule();
		}
		
		//次のスケジュールを取得する
		private void SetNextSchedule()
		{
			// With one entry, that entry is always next. With no current entry, next is the first
			// entry starting at or after now, else the day's first entry. Otherwise it is the
			// entry after the current one, wrapping to index 0.
			if (dailySchedule.Count <= 0)
			{
				nextSchedule = null;
			}
			else if (dailySchedule.Count == 1)
			{
				nextSchedule = (ScheduleInfo)dailySchedule[0];
			}
			else
			{
				if (currentSchedule == null)
				{
					int timeNow = NvDateTime.GetTimeLongMinNow();
					for (int i = 0; i < dailySchedule.Count; i++)
					{
						if (timeNow <= ((ScheduleInfo)dailySchedule[i]).StartLongMin)
						{
							nextSchedule = (ScheduleInfo)dailySchedule[i];
							return;
						}
					}
					nextSchedule = (ScheduleInfo)dailySchedule[0];
				}
				else
				{
					int currentRecNo = 0;
					int nextRecNo = 0;
					for (int i = 0; i < dailySchedule.Count; i++)
					{
						// The current entry is found by equal start and end minutes; if none
						// matches, index 0 is assumed. Example: with three entries and the current
						// at index 2, next is index 0.
						if ((this.currentSchedule.StartLongMin == (((ScheduleInfo)dailySchedule[i]).StartLongMin)) &&
							(this.currentSchedule.EndLongMin == (((ScheduleInfo)dailySchedule[i]).EndLongMin)))
						{
							currentRecNo = i;
							break;
						}
					}
					if (currentRecNo >= (dailySchedule.Count - 1))
					{
						nextRecNo = 0;
					}
					else
					{
						nextRecNo = currentRecNo + 1;
					}
					nextSchedule = (ScheduleInfo)dailySchedule[nextRecNo];
				}
			}
		}

		/// <summary>
		/// State text set across this form: booting, running, syncing, stopping, stopped, copying
		/// or exitting.
		/// </summary>
		public string Status
		{
			get
			{
				return this.status;
			}
		}

		/// <summary>
		/// Only stores the text; DoCommand takes its command as an argument.
		/// </summary>
		public string Command
		{
			set
			{
				this.command = value;
			}
		}

		public string ReturnCommand
		{
			get
			{
				return this.returnCommand;
			}

		}

		private void SystemShutdown()
		{
			OperateLocalSystem op = new OperateLocalSystem();
			op.PowerOff();
		}

		private void SystemReboot()
		{
			OperateLocalSystem op = new OperateLocalSystem();
			op.Reboot();
		}

		/// <summary>
		/// Returns false while an update, upload start or upload is in progress, or on file errors.
		/// Otherwise it reads the upload status file, creating it empty if missing, and sets
		/// uploadStatus from the matching line. The result is false only when the line that ended
		/// the read marks an upload still in progress.
		/// </summary>
		private bool UploadCheck()
		{
			if (this.uploadStatus == UploadStatus.UpdateIng ||
				this.uploadStatus == UploadStatus.Start ||
				this.uploadStatus == UploadStatus.UploadIng)
			{
				return false;
			}

			AppConfig appConf = new AppConfig();
			appConf.GetConfig();
			string UPLOAD_DIR = appConf.uploadDir;

			string StatusFile = UPLOAD_DIR + @"\" + "status";
			if (!File.Exists(StatusFile))
			{
				try
				{
					FileStream fs = File.Create(StatusFile);
					fs.Close();
				}
				catch
				{
					return false;
				}
			}

			bool ready = false;
			bool tResult = false;
			using (StreamReader sr = new StreamReader(StatusFile))
			{
				string tStr;
				try
				{
					while ((tStr = sr.ReadLine()) != null)
					{
						// Lines match whole and without case. A line that matches nothing resets
						// uploadStatus to None and reading goes on, so an empty file leaves None
						// and returns true.
						tResult = Regex.IsMatch(tStr, "^uploadding$", RegexOptions.IgnoreCase);
						if (tResult)
						{
							uploadStatus = UploadStatus.UploadIng;
							break;
						}
						tResult = Regex.IsMatch(tStr, "^uploatstart$", RegexOptions.IgnoreCase);
						if (tResult)
						{
							uploadStatus = UploadStatus.Start;
							break;
						}

						tResult = Regex.IsMatch(tStr, "^uploadend$", RegexOptions.IgnoreCase);
						if (tResult)
						{
							uploadStatus = UploadStatus.UploadEnd;
							tResult = false;
							uploadForceFlag = false;
							break;
						}

						tResult = Regex.IsMatch(tStr, "^uploadendF$", RegexOptions.IgnoreCase);
						if (tResult)
						{
							uploadStatus = UploadStatus.UploadEnd;
							tResult = false;
							uploadForceFlag = true;
							break;
						}

						tResult = Regex.IsMatch(tStr, "^uploadabort$", RegexOptions.IgnoreCase);
						if (tResult)
						{
							uploadStatus = UploadStatus.UploadAbort;
							tResult = false;
							break;
						}

						uploadStatus = UploadStatus.None;
						tResult = false;

					}
				}
				catch
				{
					sr.Close();
					return false;
				}
				ready = !tResult;
			}
			return ready;

		}

		/// <summary>
		/// Maps uploadStatus to the reply text of the uploadstatus command; None and any unlisted
		/// value give none.
		/// </summary>
		private string GetUploadStatus()
		{
			string retS = "";
			switch (this.uploadStatus)
			{
				case UploadStatus.UploadAbort:
					retS = "abort";
					break;
				case UploadStatus.UploadEnd:
					retS = "end";
					break;
				case UploadStatus.Ready:
					retS = "ready";
					break;
				case UploadStatus.Start:
					retS = "start";
					break;
				case UploadStatus.UploadIng:
					retS = "uploadding";
					break;
				case UploadStatus.UpdateIng:
					retS = "copying";
					break;
				default:
					retS = "none";
					break;
			}
			return retS;
		}

		/// <summary>
		/// Copies uploaded content into the data folder. Outside startup it first stops the running
		/// stage and waits three seconds; afterwards it reloads the schedule and starts the stage
		/// it names. The result is always true, and copy errors change only the log message.
		/// </summary>
		private bool UpdateStage()
		{
			FileInfo fInfo;
			string tStr = "";
			if (this.copyContentsWhenStartUp)
			{
				tStr = "起動時の処理です。アップロードされたコンテンツの適用を開始しました。";
			}
			else
			{
				tStr = "アップロードされたコンテンツの適用を開始しました。";
			}
			log.Write(NsLog.Types.Notice, tStr);

			bool ForceUpload = this.uploadForceFlag;

			if (!this.copyContentsWhenStartUp
				&& status != "stopped")
			{
				try
				{
					fInfo = new FileInfo(this.currentStageFile);
					if (this.coverScreenFlag)
					{
						this.ShowCoverScreen();
					}
					this.StopScreen();
					System.Threading.Thread.Sleep(3000);
					this.stageStatus = "stopped";
					this.status = "stopped";
					tStr = "コンテンツの適用のためにステージ '" + fInfo.Name + "' を停止しました。";
					log.Write(NsLog.Types.Notice, tStr);
					tStr = "スケジュール '" + currentScheduleDateType + "' を終了しました。";
					log.Write(NsLog.Types.Notice, tStr);
				}
				catch
				{
					this.stageStatus = "stopped";
					this.status = "stopped";
				}
			}

			status = "copying";
			this.uploadStatus = UploadStatus.UpdateIng;

			AppConfig appConf = new AppConfig();
			appConf.GetConfig();
			try
			{
				// Every listed upload subfolder must exist; GetFiles throws otherwise and the
				// whole copy is reported as failed.
				string[] fileEntryData = Directory.GetFiles(appConf.uploadDir + @"\" + appConf.imageDir, "*", System.IO.SearchOption.AllDirectories);
				string[] fileEntryMovie = Directory.GetFiles(appConf.uploadDir + @"\" + appConf.movieDir, "*", System.IO.SearchOption.AllDirectories);
				string[] fileEntryFlash = Directory.GetFiles(appConf.uploadDir + @"\" + appConf.flashDir, "*", System.IO.SearchOption.AllDirectories);
				string[] fileEntryTelop = Directory.GetFiles(appConf.uploadDir + @"\" + appConf.telopDir, "*", System.IO.SearchOption.AllDirectories);
				string[] fileEntryStage = Directory.GetFiles(appConf.uploadDir + @"\" + appConf.stageDir, "*", System.IO.SearchOption.AllDirectories);
				string[] fileEntryWeb = Directory.GetFiles(appConf.uploadDir + @"\" + appConf.webDir, "*", System.IO.SearchOption.AllDirectories);
				string[] fileEntryChannel = Directory.GetFiles(appConf.uploadDir + @"\" + appConf.channelDir, "*", System.IO.SearchOption.AllDirectories);

				this.CopyContents(appConf.uploadDir + @"\" + appConf.imageDir, appConf.dataDir + @"\" + appConf.imageDir, fileEntryData, ForceUpload);
				this.CopyContents(appConf.uploadDir + @"\" + appConf.movieDir, appConf.dataDir + @"\" + appConf.movieDir, fileEntryMovie, ForceUpload);
				this.CopyContents(appConf.uploadDir + @"\" + appConf.flashDir, appConf.dataDir + @"\" + appConf.flashDir, fileEntryFlash, ForceUpload);
				this.CopyContents(appConf.uploadDir + @"\" + appConf.telopDir, appConf.dataDir + @"\" + appConf.telopDir, fileEntryTelop, ForceUpload);
				this.CopyContents(appConf.uploadDir + @"\" + appConf.stageDir, appConf.dataDir + @"\" + appConf.stageDir, fileEntryStage, ForceUpload);
				this.CopyContents(appConf.uploadDir + @"\" + appConf.webDir, appConf.dataDir + @"\" + appConf.webDir, fileEntryWeb, ForceUpload);
				// Channel files are always overwritten, whatever the force flag.
				this.CopyContents(appConf.uploadDir + @"\" + appConf.channelDir, appConf.dataDir + @"\" + appConf.channelDir, fileEntryChannel, true);

				// Folder-list cleanup runs only after all copies, so it compares against the
				// complete upload content.
				this.RemoveFilesInDataFolderAtFolderList(appConf.uploadDir, appConf.dataDir);

				StreamWriter sw = null;
				try
				{
					// Writing none means UpdateCheck sees no ended upload until the next upload
					// finishes.
					sw = new StreamWriter(appConf.uploadDir + @"\" + "status");
					sw.WriteLine("none");
					sw.Flush();
				}
				catch
				{
					// The outer catch reports the failure and the stage starts again.
					throw;
				}
				finally
				{
					try
					{
						if (sw != null)
						{
							sw.Close();
						}
					}
					catch { }
				}
				tStr = "アップロードされたコンテンツの適用を完了しました。";
			}
			catch
			{
				tStr = "エラーが発生したため、アップロードされたコンテンツの適用に失敗しました。アップロードフォルダを確認してください。";
			}

			status = "stopped";
			this.uploadStatus = UploadStatus.None;
			log.Write(NsLog.Types.Notice, tStr);
			if (this.copyContentsWhenStartUp)
			{
				return true;
			}

			// Schedule state is cleared before GetDailySchedule so it picks entries afresh from
			// the copied channel file.
			currentStageFile = null;
			currentSchedule = null;
			nextSchedule = null;
			GetDailySchedule();
			tStr = "スケジュール '" + currentScheduleDateType + "' を開始しました。";
			log.Write(NsLog.Types.Information, tStr);

			if (currentStageFile != "")
			{
				StartStage();
				stageStatus = "running";
				fInfo = new FileInfo(currentStageFile);
				tStr = "ステージ '" + fInfo.Name + "' を開始しました。";
				log.Write(NsLog.Types.Information, tStr);
			}
			return true;
		}

		/// <summary>
		/// For each folder named in folder.lst in the upload folder, deletes files in the matching
		/// data folder that have no file of the same name, ignoring case, in the upload folder.
		/// Only files directly inside each folder are compared. Deletions happen after all folders
		/// are scanned, and each error is logged and skipped.
		/// </summary>
		private void RemoveFilesInDataFolderAtFolderList(string uploadDir, string dataDir)
		{
			try
			{
				string folderList = System.IO.Path.Combine(uploadDir, "folder.lst");
				if (!File.Exists(folderList))
				{
					return;
				}


				List<string> folderListStrings = new List<string>();
				string line = string.Empty;
				char[] trim = { ' ', '\r', '\n' };
				try
				{
					using (StreamReader sr = new StreamReader(folderList, Encoding.UTF8))
					{
						while ((line = sr.ReadLine()) != null)
						{
							// An empty line names the base folder itself, since Path.Combine with
							// an empty second part returns the first.
							line = line.Trim(trim);
							folderListStrings.Add(line);
						}
					}
				}
				catch(Exception ex)
				{
					if (this.log != null)
					{
						this.log.Write(NsLog.Types.Error, string.Format(@"フォルダリストファイル読み込みエラー。{0}", ex.Message));
					}
					return;
				}

				List<string> deleteFilePathList = new List<string>();
				foreach (string folder in folderListStrings)
				{
					//uploadフォルダ、dataフォルダの該当フォルダ内のファイルを取得
					try
					{
						DirectoryInfo diDataFolder = new DirectoryInfo(Path.Combine(dataDir, folder));
						FileInfo[] dataFiles = diDataFolder.GetFiles();
						DirectoryInfo diUploadFolder = new DirectoryInfo(Path.Combine(uploadDir, folder));
						FileInfo[] uploadFiles = diUploadFolder.GetFiles();

						foreach (FileInfo fileInData in dataFiles)
						{
							bool isExist = false;
							foreach (FileInfo fileInUp in uploadFiles)
							{
								if (string.Compare(fileInData.Name, fileInUp.Name, true) == 0)
								{
									//アップロードフォルダに同名のファイルがあればOK
									isExist = true;
									break;
								}
							}
							if (!isExist)
							{
								//アップロードフォルダに同名のファイルがなかったらNG
								deleteFilePathList.Add(fileInData.FullName);
							}
						}
					}
					catch(Exception ex)
					{
						if (this.log != null)
						{
							this.log.Write(NsLog.Types.Error, string.Format(@"フォルダモード用処理エラー。{0}", ex.Message));
						}
					}
				}

				foreach (string filePath in deleteFilePathList)
				{
					try
					{
						//dataフォルダから削除
						File.Delete(filePath);
					}
					catch (Exception ex)
					{
						if (this.log != null)
						{
							this.log.Write(NsLog.Types.Error, string.Format(@"フォルダモードのファイル削除エラー。{0}", ex.Message));
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Maps each source path to the data folder by replacing sourceDir in it with destDir; for
		/// example, with sourceDir U\image and destDir D\image, U\image\a\b.png goes to
		/// D\image\a\b.png. Without force, it copies only files missing at the destination or with
		/// a newer last-write time in the source.
		/// </summary>
		private bool CopyContents(string sourceDir, string destDir, string[] fileName, bool force)
		{
			foreach (string sourceFileFullPath in fileName)
			{
				string destFileFullPath = sourceFileFullPath.Replace(sourceDir, destDir);

				if (force)
				{
					this.NvCopyFile(sourceFileFullPath, destFileFullPath);
				}
				else
				{
					if (File.Exists(destFileFullPath))
					{
						DateTime SourceLWT = File.GetLastWriteTime(sourceFileFullPath);
						DateTime DestLWT = File.GetLastWriteTime(destFileFullPath);
						if (SourceLWT > DestLWT)
						{
							this.NvCopyFile(sourceFileFullPath, destFileFullPath);
						}
					}
					else
					{
						this.NvCopyFile(sourceFileFullPath, destFileFullPath);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Creates the target folder if needed and copies with overwrite, trying up to four times:
		/// failures at counts 0, 1 and 2 retry, and a failure at count 3 is logged and ends the
		/// loop. Every attempt, successful or not, is followed by a 500 ms sleep.
		/// </summary>
		private void NvCopyFile(string sourceFile, string destFile)
		{
			bool myFlag = true;
			int count = 0;
			string logMsg = string.Empty;

			while (myFlag)
			{
				try
				{
					string targetDir = System.IO.Path.GetDirectoryName(destFile);
					if (!Directory.Exists(targetDir))
					{
						Directory.CreateDirectory(targetDir);
					}

					File.Copy(sourceFile, destFile, true);
					myFlag = false;
				}
				catch
				{
					if (count > 2)
					{
						myFlag = false;
						logMsg = string.Format("アップロードされたファイル\"{0}\"のコピーに失敗しました。", sourceFile);
						log.Write(NsLog.Types.Error, logMsg);
					}
				}
				count++;
				Thread.Sleep(500);
			}
		}
		
		/// <summary>
		/// Returns true only when the status file has an uploadend or uploadendF line, matched
		/// whole and without case; uploadendF also turns on forced copying. Returns false while an
		/// upload or update is in progress, or on file errors, which are logged.
		/// </summary>
		private bool UpdateCheck()
		{
			if (this.uploadStatus == UploadStatus.UpdateIng ||
				this.uploadStatus == UploadStatus.Start ||
				this.uploadStatus == UploadStatus.UploadIng)
			{
				return false;
			}

			AppConfig appConf = new AppConfig();
			appConf.GetConfig();
			string UPLOAD_DIR = appConf.uploadDir;
			string StatusFile = UPLOAD_DIR + @"\" + "status";
			if (!File.Exists(StatusFile))
			{
				try
				{
					FileStream fs = File.Create(StatusFile);
					fs.Close();
				}
				catch
				{
					log.Write(NsLog.Types.Error, "アップロード用のステータスファイルの作成に失敗しました。");
					return false;
				}
			}

			bool tResult = false;
			try
			{
				using (FileStream fStream = new FileStream(StatusFile, FileMode.Open))
				using (StreamReader sr = new StreamReader(fStream))
				{
					string tStr;
					while ((tStr = sr.ReadLine()) != null)
					{
						tResult = Regex.IsMatch(tStr, "^uploadend$", RegexOptions.IgnoreCase);
						if (tResult)
						{
							uploadStatus = UploadStatus.UploadEnd;
							uploadForceFlag = false;
							break;
						}

						tResult = Regex.IsMatch(tStr, "^uploadendF$", RegexOptions.IgnoreCase);
						if (tResult)
						{
							uploadStatus = UploadStatus.UploadEnd;
							uploadForceFlag = true;
							break;
						}
					}

					sr.DiscardBufferedData();
				}
			}
			catch(Exception ex)
			{
				log.Write(NsLog.Types.Error, "アップロード用ステータスファイルの読み込みに失敗しました。" + ex.Message);
				return false;
			}

			return tResult;
		}

		/// <summary>
		/// Closing the form in any way runs the full exit sequence.
		/// </summary>
		private void NextScreen_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.exitNextScreen();
		}

		private void NextScreen_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}

		/// <summary>
		/// With CorrectScreenPosition on, puts the form back at the stage offset after any move.
		/// IsPositionCorrect is cleared while Location is set, so the Move event raised by that
		/// assignment returns without moving again.
		/// </summary>
		private void NsViewer_Move(object sender, EventArgs e)
		{
			if (this.config == null)
			{
				return;
			}

			if (this.stage == null)
			{
				return;
			}

			if (this.config.BasicSpec.CorrectScreenPosition)
			{
				lock (this.lockMoveEvent)
				{
					if (this.IsPositionCorrect)
					{
						this.IsPositionCorrect = false;
						this.Location = new Point(this.correctPositionX, this.correctPositionY);
						this.IsPositionCorrect = true;
					}
				}

			}
		}

		/// <summary>
		/// True once the date reaches the day after the last schedule load. Example: a load at
		/// 23:59 on the 5th gives midnight of the 6th, so at 00:00 on the 6th the result is true.
		/// </summary>
		private bool CheckChangedNextDay()
		{
			DateTime dtNow = DateTime.Now;
			DateTime dtToday = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 0, 0, 0, 0);
			DateTime dtLastChanged = this.lastChangedDailyScheduleDateTime.AddDays(1);
			DateTime dtLastCD = new DateTime(dtLastChanged.Year, dtLastChanged.Month, dtLastChanged.Day, 0, 0, 0, 0);

			if (dtToday.Ticks >= dtLastCD.Ticks)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Stops the running stage behind the cover screen, reloads the schedule for the new date,
		/// and starts the stage it names on the calling thread.
		/// </summary>
		private void ChangeDailySchedule()
		{
			string msgType = defaultStageRun ? "デフォルトステージ '" : "ステージ '";
			if (this.coverScreenFlag)
			{
				this.ShowCoverScreen();
			}

			if (stageStatus != "stopped")
			{
				StopScreen();
				status = "stopped";
				stageStatus = "stopped";
				defaultStageRun = false;
				FileInfo fInfo = new FileInfo(currentStageFile);
				log.Write(NsLog.Types.Information, msgType + fInfo.Name + "' を停止しました。");
			}
			log.Write(NsLog.Types.Information, "スケジュール '" + currentScheduleDateType + "' を終了しました。");

			currentStageFile = null;
			currentSchedule = null;
			nextSchedule = null;

			GetDailySchedule();
			log.Write(NsLog.Types.Information, "スケジュール '" + currentScheduleDateType + "' を開始しました。");

			if (currentStageFile != "")
			{
				InitializeScreen();
				ConfigStage();
				StartScreen();
				stageStatus = "running";
				ThreadStart ThreadCallBack = new ThreadStart(SyncScreen);
				ThreadHandle = new Thread(ThreadCallBack);
				ThreadHandle.Start();
				FileInfo fInfo = new FileInfo(currentStageFile);
				log.Write(NsLog.Types.Information, "ステージ '" + fInfo.Name + "'を開始しました。");
			}
			lastChangedDailyScheduleDateTime = DateTime.Now;
			status = "running";
		}

		/// <summary>
		/// A negative code must be passed on unprocessed, as the hook rules require.
		/// </summary>
		private int KeyPressHookCallBackFunction(
			int code, IntPtr wParam, IntPtr lParam)
		{
			if (code < 0)
			{
				return WinUser.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
			}

			// For WH_KEYBOARD, wParam is the virtual key code. The viewer exits on ESC.
			if ((int)wParam == (int)Keys.Escape)
			{
				//ESCキーが押されたら、強制終了する
				log.Write(NsLog.Types.Notice, "停止キーを検出しました。Viewerの停止処理を開始します。");
				this.exitNextScreen();
			}

			return WinUser.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
		}

		/// <summary>
		/// Reads the vertical refresh rate in hertz from the desktop's device context, then
		/// releases the context.
		/// </summary>
		public static int GetVRefresh()
		{
			IntPtr hdsk = WinUser.GetDesktopWindow();
			IntPtr hdc = WinUser.GetDC(hdsk);
			int currentVRefresh = WinGDI.GetDeviceCaps(hdc, (int)DeviceCaps.VREFRESH);
			WinUser.ReleaseDC(hdsk, hdc);
			return currentVRefresh;
		}


	}
}
