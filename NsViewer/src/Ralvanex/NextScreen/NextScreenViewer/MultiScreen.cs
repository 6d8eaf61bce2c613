/*
 * Plays a looping playlist of movie, image, Flash and web entries from contents on one form. Each
 * type has its own control, which is hidden except while its entry is current. Start resets
 * contentsIndex to 0 and starts the base thread that runs ScreenManager, which calls the handler
 * for the current entry's type every mainThreadSleep ms. Each handler is a small state machine
 * keyed on its own ContentsStatus field: it starts the item on the first call, polls it on later
 * calls, and advances contentsIndex when the item ends. While base.sync is true the handlers
 * report "paused" instead of advancing. Visibility changes are sent to the form's thread through
 * Invoke.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using Ralvanex.NextScreen;
using AxWMPLib;
using AxShockwaveFlashObjects;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	public class MultiScreen : NsScreen
	{
		private enum ContentsStatus
		{
			Playing,
			Stopped,
		}
		/// <summary>
		/// Parameterless delegate used with Invoke to run control updates on the form's thread from
		/// the playback thread.
		/// </summary>
		private delegate void Del();

		private string applicationDirectory;
		private string blankWeb;
		private bool useBitBltFlag;

		private ContentsStatus movieStatus = ContentsStatus.Stopped;
		/// <summary>
		/// True once PlayMovie has loaded a URL into the player; the first-load branch runs only
		/// while it is false and the player is not playing.
		/// </summary>
		private bool movieURLSetted;
		/// <summary>
		/// Set after the muted, hidden start of sync mode so that start happens once per sync
		/// phase; cleared on every pass made outside sync mode.
		/// </summary>
		private bool syncingFlag;

		private ContentsStatus flashStatus = ContentsStatus.Stopped;
		/// <summary>
		/// Copied from the entry's detectPlaying when a Flash item starts. True ends the item when
		/// the movie stops playing; false ends it after showTime seconds.
		/// </summary>
		private bool flashDetectPlayng = true;

		private ContentsStatus imageStatus = ContentsStatus.Stopped;
		/// <summary>
		/// TickCount deadline shared by ShowImage and PlayFlash; each handler sets it when its own
		/// item starts.
		/// </summary>
		private int endOfShowTime;
		private bool imagePlaying;
		private object imagePlayingLock = new Object();
		/// <summary>
		/// Every read and write of imagePlaying goes through Monitor on imagePlayingLock; ShowImage
		/// and InitImage write it.
		/// </summary>
		private bool ImagePlaying
		{
			get
			{
				bool ret;
				Monitor.Enter(imagePlayingLock);
				try
				{
					ret = imagePlaying;
				}
				finally
				{
					Monitor.Exit(imagePlayingLock);
				}
				return ret;
			}
			set
			{
				Monitor.Enter(imagePlayingLock);
				try
				{
					imagePlaying = value;
				}
				finally
				{
					Monitor.Exit(imagePlayingLock);
				}
			}
		}

		private ContentsStatus webStatus = ContentsStatus.Stopped;
		/// <summary>
		/// Recreated for each web entry with that entry's showTime in ms; ShowWeb advances once
		/// IsWaitting returns false.
		/// </summary>
		private TimerWait webShowTime;
		/// <summary>
		/// Built by GetUri for the current web entry; ShowWeb calls DeleteFile on it when leaving
		/// that entry.
		/// </summary>
		private WebTransition webTrans;

		/// <summary>
		/// TickCount of the last periodic DoDraw, used to limit redraws to one per vRefreshTick ms.
		/// </summary>
		private int drawPrevTick;
		private NsDrawImage stImage;
		/// <summary>
		/// Created once from pictureBox1 by InitImage, reused for every later image, and disposed
		/// in Dispose.
		/// </summary>
		private Graphics stImageGraphicsHnd;

		private System.ComponentModel.Container components;

		private AxWMPLib.AxWindowsMediaPlayer axWMPlayer1;
		private AxShockwaveFlashObjects.AxShockwaveFlash axFlash1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.WebBrowser webBrowser1;
	
		public MultiScreen()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();


			this.applicationDirectory=Directory.GetCurrentDirectory();
			this.blankWeb = "about:blank";
			String uriString = blankWeb;

			this.webBrowser1.Url = new Uri(uriString);
			this.webBrowser1.ScriptErrorsSuppressed = true;

			// With autoStart off, setting URL in PlayMovie only loads the file; playback waits for
			// an explicit play() call.
			this.axWMPlayer1.settings.autoStart = false;
			this.axWMPlayer1.uiMode = "none";

			base.status = "ready";
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Clearing ThreadFlag ends ScreenManager's loop after its current pass, and a zero
			// sleep makes that pass finish quickly. Each later step has its own empty catch, so an
			// exception in one step, such as a failing Invoke, does not skip the rest.
			base.ThreadFlag = false;
			base.mainThreadSleep = 0;
			try
			{
				this.Invoke(new Del(delegate()
				{
					this.axWMPlayer1.Ctlcontrols.stop();
				}));
			}
			catch{}
			try
			{
				this.Invoke(new Del(delegate()
				{
					this.axFlash1.Stop();
				}));
			}
			catch{}
			try
			{
				if (base.thread.IsAlive)
				{
					base.thread.Abort();
					base.thread.Join();
				}
			}
			catch (Exception)
			{
			}
			try
			{
				this.stImageGraphicsHnd.Dispose();
			}
			catch (Exception)
			{
			}
			if( components != null )
			{
				try
				{
					this.Invoke(new Del(delegate()
					{
						components.Dispose();
					}));
				}
				catch{}
			}
			try{base.Dispose( disposing );}
			catch{}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		protected override void InitializeComponent()
		{
			base.InitializeComponent();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiScreen));
			this.axWMPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
			this.axFlash1 = new AxShockwaveFlashObjects.AxShockwaveFlash();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.axWMPlayer1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.axFlash1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// webBrowser1
			// 
			this.webBrowser1.Location = new System.Drawing.Point(0, 0);
			this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.ScrollBarsEnabled = false;
			this.webBrowser1.Size = new System.Drawing.Size(320, 240);
			this.webBrowser1.TabIndex = 0;
			this.webBrowser1.Visible = false;
			// 
			// axWMPlayer1
			// 
			this.axWMPlayer1.Enabled = true;
			this.axWMPlayer1.Location = new System.Drawing.Point(0, 0);
			this.axWMPlayer1.Name = "axWMPlayer1";
			this.axWMPlayer1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWMPlayer1.OcxState")));
			this.axWMPlayer1.Size = new System.Drawing.Size(320, 240);
			this.axWMPlayer1.TabIndex = 0;
			this.axWMPlayer1.Visible = false;
			// 
			// axFlash1
			// 
			this.axFlash1.Enabled = true;
			this.axFlash1.Location = new System.Drawing.Point(0, 0);
			this.axFlash1.Name = "axFlash1";
			this.axFlash1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axFlash1.OcxState")));
			this.axFlash1.Size = new System.Drawing.Size(320, 240);
			this.axFlash1.TabIndex = 2;
			this.axFlash1.Visible = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(320, 240);
			this.pictureBox1.TabIndex = 3;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Visible = false;
			this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
			// 
			// MultiScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(0, 0);
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(320, 240);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.webBrowser1);
			this.Controls.Add(this.axFlash1);
			this.Controls.Add(this.axWMPlayer1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MultiScreen";
			this.Load += new System.EventHandler(this.MultiScreen_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MultiScreen_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.axWMPlayer1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.axFlash1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		// 再生開始
		public override void Start()
		{
			// The playlist always restarts at its first entry; the per-type status fields keep
			// their current values.
			this.contentsIndex = 0;
			// スレッド再開始動のために値を変更
			this.mainThreadSleep = this.vRefreshTick;
			// 再生制御を開始
			base.InitializeThread();
			base.thread.Start();
		}

		// 毎回のコンテンツマネージャ
		protected override void ScreenManager()
		{
			// A ThreadAbortException, raised when Dispose aborts the thread, is caught without
			// being logged.
			try
			{
				// Each pass handles only the entry at contentsIndex; the handlers advance the
				// index themselves when their item ends. An empty playlist throws here, and the
				// catch logs the error and ends the thread.
				do
				{
					/// コンテンツ毎の処理
					switch (contents[contentsIndex].type)
					{
						case "movie":
							PlayMovie();
							break;

						case "image":
							ShowImage();
							break;

						case "flash":
							PlayFlash();
							break;

						case "web":
							ShowWeb();
							break;
					}

					/// 次の処理までスリープ
					Thread.Sleep(mainThreadSleep);
				}while (base.ThreadFlag);
			}
			catch (ThreadAbortException) {}
			catch (Exception ex)
			{
				base.log.Write(NsLog.Types.Error, "マルチスクリーンの再生でエラーが発生したため、再生を停止しました。" + ex.Message);
			}
		}

		/// <summary>
		///   動画の再生を管理する
		/// </summary>
		private void PlayMovie()
		{
			Int64 pState;
			AxWindowsMediaPlayer mPlayer = this.axWMPlayer1;

			// Reading playState from the ActiveX control can throw; the pass is then skipped and
			// tried again after the next sleep.
			try{pState = (Int64)mPlayer.playState;}catch{return;}
			if ((!movieURLSetted) && (pState != (Int64)WMPLib.WMPPlayState.wmppsPlaying))
			{
				mPlayer.URL = contents[contentsIndex].uri;
				movieURLSetted = true;
			}
			
			// In sync mode the movie starts muted and hidden, and it is stopped as soon as it
			// reports Playing, leaving status "paused".
			if (base.sync) // 動画同期モードの時
			{
				if (!syncingFlag)
				{
					mPlayer.settings.mute = true;
					mPlayer.Ctlcontrols.play();

					this.Invoke(new Del(delegate()
					{
						mPlayer.Visible = false;
					}));

					syncingFlag = true;
				}
				try{pState = (Int64)mPlayer.playState;}catch{return;}
				if (pState == (Int64)WMPLib.WMPPlayState.wmppsPlaying)
				{
					mPlayer.Ctlcontrols.stop();
					base.status = "paused";
				}
			}
			else
			{
				syncingFlag = false;
				// Stopped here means the loaded URL has not started yet. That URL is either the
				// first load above or the next movie preloaded when the previous one ended.
				if (movieStatus == ContentsStatus.Stopped)
				{
					mPlayer.settings.mute = false;
					mPlayer.Ctlcontrols.play();

					this.Invoke(new Del(delegate()
					{
						mPlayer.Visible = true;
					}));
					base.status = "playing";
					movieStatus = ContentsStatus.Playing;
				}
				else
				{
					try{pState = (Int64)mPlayer.playState;}catch{return;}
					// When playback ends, the URL of the next movie entry is loaded at once, but
					// the index moves only one step, so any entries in between play first.
					// Example: for [movie A, image B, movie C] at index 0, C's URL is loaded and
					// the index moves to 1 for B.
					if (pState == (Int64)WMPLib.WMPPlayState.wmppsStopped)
					{
						movieStatus = ContentsStatus.Stopped;

						mPlayer.URL = contents[NextMovieIndex(contentsIndex)].uri;
						movieURLSetted = true;

						this.Invoke(new Del(delegate
						{
							mPlayer.Visible = false;
						}));

						this.contentsIndex = NextIndex(this.contentsIndex);
					}
				}
			}
		}

		/// <summary>
		///   静止画像の表示を管理する
		/// </summary>
		private void ShowImage()
		{
			int now;
			int fTimeWait;
			int nextIndex;

			if (base.sync)
			{
				this.Invoke(new Del(delegate()
				{
					this.pictureBox1.Visible = false;
				}));

				base.status = "paused";
				return;
			}
			base.status = "playing";

			// Every image gets 500 ms beyond its showTime before it ends.
			fTimeWait = 500;

			// 最初 (次に動く時間、描画中フラグ、終了時間初期化)
			if ((imageStatus == ContentsStatus.Stopped) && (!ImagePlaying))
			{
				// Example: showTime 5 gives a deadline of TickCount + 5000 + 500.
				endOfShowTime = Environment.TickCount + (int)(contents[contentsIndex].showTime * 1000) + fTimeWait;
				imageStatus = ContentsStatus.Playing;
				InitImage(true);

				this.Invoke(new Del(delegate()
				{
					this.pictureBox1.Visible = true;
				}));
			}
			else
			{
				// 中盤、描画停止終了
				now = Environment.TickCount;
				// Redraws at most once per vRefreshTick ms; the result of each DoDraw replaces
				// ImagePlaying.
				if ((now - drawPrevTick) >= vRefreshTick)
				{
					ImagePlaying = this.stImage.DoDraw(false);
					drawPrevTick = Environment.TickCount;
				}

				// The image ends as soon as the deadline passes or DoDraw reports it is no longer
				// playing.
				if ((endOfShowTime > now) && ImagePlaying)
				{
					return;
				}

				// 終わり (次のファイルインデックス、次のファイルが画像か) 
				nextIndex = NextIndex(contentsIndex);
				// When the next entry is also an image, the box stays visible and imageStatus
				// stays Playing, so consecutive images switch without being hidden.
				if (contents[nextIndex].type == "image")
				{ // 次が画像ファイルだと、描画可能に。
					this.contentsIndex = nextIndex;
					endOfShowTime = Environment.TickCount + (int)(contents[contentsIndex].showTime * 1000) + fTimeWait;
					InitImage(true);
				}
				else
				{ // 次が画像ファイルではない、非表示に。
					imageStatus = ContentsStatus.Stopped;
					ImagePlaying = false;

					this.Invoke(new Del(delegate()
					{
						this.pictureBox1.Visible = false;
					}));
					contentsIndex = NextIndex(contentsIndex);
				}
			}
		}

		/// <summary>
		///  画像表示の準備
		/// </summary>
		/// <param name="initGraphicsHandle">描画用のグラフィックスハンドルを用意するかどうか</param>
		private void InitImage(bool initGraphicsHandle)
		{
			// One NsDrawImage is created and reused; Init is called again for every image.
			if (this.stImage == null)
			{
				this.stImage = new NsDrawImage(base.log);
			}
			if ((initGraphicsHandle) && (this.stImageGraphicsHnd == null))
			{
				this.stImageGraphicsHnd = this.pictureBox1.CreateGraphics();
			}

			// The draw area uses the picture box's size at the time each image starts, so a resize
			// from SetScreenSize takes effect with the next image.
			Rectangle rctDrawArea = new Rectangle(0, 0, this.pictureBox1.Width, this.pictureBox1.Height);

			// If either transition string is non-empty, the transition overload is used; if both
			// are empty, the plain overload is used.
			if ((contents[contentsIndex].transInType != "")||(contents[contentsIndex].transOutType != ""))
			{ /// イン・アウト移行が指定されている時は移行付きで初期化する
				NsDrawImage.TransInTypes transInType = (NsDrawImage.TransInTypes)9999;
				NsDrawImage.TransOutTypes transOutType = (NsDrawImage.TransOutTypes)9999;
				// The string is matched against enum member names. With no match, including an
				// empty string, the value stays (TransInTypes)9999; the out-transition is handled
				// the same way below.
				foreach (NsDrawImage.TransInTypes val in Enum.GetValues(typeof(NsDrawImage.TransInTypes)))
				{
					if (val.ToString() == contents[contentsIndex].transInType)
					{
						transInType = val;
						break;
					}
					transInType = (NsDrawImage.TransInTypes)9999;
				}
				foreach (NsDrawImage.TransOutTypes val in Enum.GetValues(typeof(NsDrawImage.TransOutTypes)))
				{
					if (val.ToString() == contents[contentsIndex].transOutType)
					{
						transOutType = val;
						break;
					}
					transOutType = (NsDrawImage.TransOutTypes)9999;
				}

				int prevIndex = PrevIndex(contentsIndex);
				int nextIndex = NextIndex(contentsIndex);
				// Neighbouring files are passed only when those entries are images, otherwise as
				// empty strings. With a single entry, the previous and next entries are that entry
				// itself.
				string prevFile = (contents[prevIndex].type=="image")? contents[prevIndex].uri : "";
				string nextFile = (contents[nextIndex].type=="image")? contents[nextIndex].uri : "";
				this.stImage.Init(
					prevFile,
					contents[contentsIndex].uri,
					nextFile,
					transInType,
					transOutType,
					contents[contentsIndex].transInTime,
					contents[contentsIndex].showTime,
					contents[contentsIndex].transOutTime,
					this.stImageGraphicsHnd,
					rctDrawArea
				);
			}
			else
			{
				this.stImage.Init(
					contents[contentsIndex].uri,
					contents[contentsIndex].showTime,
					  this.stImageGraphicsHnd,
					rctDrawArea
				);
			}
			this.stImage.UseBitBlt = this.useBitBltFlag;
			this.stImage.DoDraw(true);
			// Set after the first draw, so until the next periodic DoDraw result the image's end
			// depends only on the deadline.
			ImagePlaying = true;
		}

		/// <summary>
		///   次のインデックスを返す
		/// </summary>
		/// <returns>次のインデックス</returns>
		private int NextIndex(int currentIndex)
		{
			// Wraps to 0 after the last entry; for example, with 4 entries index 3 gives 0.
			int nextIndex = (currentIndex == (contents.Length-1)) ? 0 : currentIndex + 1;
			return nextIndex;
		}

		/// <summary>
		///  次の動画時の currentIndex
		/// </summary>
		/// <param name="currentIndex">今の位置</param>
		/// <returns>次のインデックス</returns>
		private int NextMovieIndex(int currentIndex)
		{
			// Scans forward from the entry after currentIndex, wrapping at the end, and returns
			// the first movie entry. If no other movie exists, the result is currentIndex itself.
			// Example: with 3 entries and current 2, it checks 0 and then 1, then stops at 2.
			int retIndex;
			int tmpIndex = currentIndex;

			retIndex = (currentIndex == (contents.Length-1)) ? 0 : currentIndex + 1;
			do
			{
				if (contents[retIndex].type == "movie")
				{
					break;
				}
				retIndex = (retIndex == (contents.Length-1)) ? 0 : retIndex + 1;
			}while (retIndex != tmpIndex);

			return retIndex;
		}

		/// <summary>
		///  次のフラッシュ動画時の currentIndex
		/// </summary>
		/// <param name="currentIndex">今の位置</param>
		/// <returns>次のインデックス</returns>
		private int NextFlashIndex(int currentIndex)
		{
			// Same wrap-around search as NextMovieIndex, but it matches entries of type flash.
			int retIndex;
			int tmpIndex = currentIndex;

			retIndex = (currentIndex == (contents.Length-1)) ? 0 : currentIndex + 1;
			do
			{
				if (contents[retIndex].type == "flash")
				{
					break;
				}
				retIndex = (retIndex == (contents.Length-1)) ? 0 : retIndex + 1;
			}while (retIndex != tmpIndex);

			return retIndex;
		}

		/// <summary>
		///   前のインデックスを返す
		/// </summary>
		/// <returns>前のインデックス</returns>
		private int PrevIndex(int currentIndex)
		{
			// Wraps from 0 to the last entry; for example, with 4 entries index 0 gives 3.
			int prevIndex = (currentIndex == 0) ? contents.Length-1 : currentIndex - 1;
			return prevIndex;
		}

		/// <summary>
		///   Flash の表示を管理する
		/// </summary>
		private void PlayFlash()
		{
			int prevContentsIndex; 

			// Sync mode only reports "paused"; a Flash movie that is already playing is neither
			// stopped nor hidden.
			if (base.sync)
			{
				base.status = "paused";
				return;
			}
			base.status = "playing";

			if (flashStatus == ContentsStatus.Stopped)
			{
				flashDetectPlayng = contents[contentsIndex].detectPlaying;
				
				// カラーキー設定
				axFlash1.BGColor = "";

				axFlash1.AlignMode = 0;
				axFlash1.ScaleMode = 0;
				axFlash1.Movie = contents[contentsIndex].uri;
				axFlash1.Loop = false;
				axFlash1.Play();
				this.Invoke(new Del(delegate()
				{
					axFlash1.Visible = true;
				}));
				flashStatus = ContentsStatus.Playing;

				// With detection on, the deadline is unused and set to 0; otherwise it is showTime
				// seconds from now, for example showTime 10 gives TickCount + 10000.
				if (flashDetectPlayng)
				{
					endOfShowTime = 0;
				}
				else
				{
					endOfShowTime = Environment.TickCount + (int)(contents[contentsIndex].showTime * 1000);
				}

			}
			else
			{
				// The item ends when the movie stops playing (detection on) or when the deadline
				// passes (detection off).
				if (flashDetectPlayng)
				{
					if (axFlash1.IsPlaying())
					{
						return;
					}
				}
				else
				{
					if (endOfShowTime > Environment.TickCount)
					{
						return;
					}
				}

				axFlash1.StopPlay();
				flashStatus = ContentsStatus.Stopped;

				prevContentsIndex = contentsIndex;
				contentsIndex = NextIndex(contentsIndex);
				// The control stays visible only when the next entry is Flash with the same uri.
				// In every case blank.swf from the startup folder is then loaded into the control.
				if (contents[contentsIndex].type == "flash")
				{
					if (contents[contentsIndex].uri != contents[prevContentsIndex].uri)
					{
						this.Invoke(new Del(delegate()
						{
							axFlash1.Visible = false;
						}));
					}
				}
				else
				{
					this.Invoke(new Del(delegate()
					{
						axFlash1.Visible = false;
					}));
				}

				string uri = System.Windows.Forms.Application.StartupPath + "\\blank.swf";
				axFlash1.Movie = uri;
			}
		}

		// web コンテンツを表示
		private void ShowWeb()
		{
			int offsetX;
			int offsetY;
			string uri;
			int nextIndex;

			offsetX = contents[contentsIndex].offsetX;
			offsetY = contents[contentsIndex].offsetY;
			
			if (base.sync)
			{
				this.Invoke(new Del(delegate()
				{
					this.webBrowser1.Visible = false;
				}));

				base.status = "paused";
				return;
			}
			base.status = "playing";

			// Starting a web entry: GetUri may produce a transition page, the browser is placed by
			// the entry's offsets, and a TimerWait is armed with showTime in ms.
			if (webStatus == ContentsStatus.Stopped)
			{
				uri = GetUri();
				this.webBrowser1.Url = new Uri(uri);
				webStatus = ContentsStatus.Playing;
				webShowTime = new TimerWait();
				webShowTime.WaitTick = (int)(contents[contentsIndex].showTime * 1000);
				this.MoveBrowserPosition(offsetX, offsetY);

				this.Invoke(new Del(delegate()
				{
					this.webBrowser1.Visible = true;
				}));
			}

			// A showTime of 0 keeps the page up indefinitely, because the entry never advances.
			if (contents[contentsIndex].showTime == 0)
			{
				return;
			}

			if (webShowTime.IsWaitting())
			{
				return;
			}

			nextIndex = NextIndex(contentsIndex);
			// Consecutive web entries reuse the visible browser: the old transition file is
			// deleted and the next page loads directly, with webStatus left Playing.
			if (contents[nextIndex].type == "web")
			{
				webTrans.DeleteFile();
				contentsIndex = NextIndex(contentsIndex);
				uri = GetUri();
				this.webBrowser1.Url = new Uri(uri);
				webStatus = ContentsStatus.Playing;
				webShowTime = new TimerWait();
				webShowTime.WaitTick = (int)(contents[contentsIndex].showTime * 1000);
				this.MoveBrowserPosition(contents[contentsIndex].offsetX, contents[contentsIndex].offsetY);
					
				this.Invoke(new Del(delegate()
				{
					this.webBrowser1.Visible = true;
				}));
			}
			else
			{
				this.Invoke(new Del(delegate()
				{
					this.webBrowser1.Visible = false;
				}));
				webStatus = ContentsStatus.Stopped;
				// Resetting webStatus to Stopped means the next web entry goes through the start
				// branch.
				contentsIndex = NextIndex(contentsIndex);
				webTrans.DeleteFile();
			}
		}

		// ブラウザの位置を合わせる
		private void MoveBrowserPosition(int offsetX, int offsetY)
		{
			int fLeft;
			int fTop;
			int fWdth;
			int fHeigth;

			fLeft = offsetX;
			fTop = offsetY;
			// The browser is shifted by the offsets and enlarged by the same amount, so its right
			// and bottom edges stay on the form's edges. Example: an 800x600 form with offsets
			// (-100, -50) gives location (-100, -50) and size 900x650.
			fWdth = offsetX*-1 + this.Size.Width;
			fHeigth = offsetY*-1 + this.Size.Height;

			this.Invoke(new Del(delegate
			{
				webBrowser1.Size = new System.Drawing.Size(fWdth, fHeigth);
				webBrowser1.Location = new System.Drawing.Point(fLeft, fTop);
			}));
		}

		private string GetUri()
		{
			// A transition file is used only if WebTransition initializes and CreateFile succeeds;
			// otherwise the entry's own uri is used. Either result then passes through
			// Utilities.GetUriFromInnerFrame.
			this.webTrans = new WebTransition(
				this.contents[this.contentsIndex].uri,
				this.contents[this.contentsIndex].transInType,
				(int)this.contents[this.contentsIndex].transInTime,
				this.contents[this.contentsIndex].transOutType,
				(int)this.contents[this.contentsIndex].transOutTime,
				this.Size
			);
			string uriString;
			if (this.webTrans.IsInitialized)
			{
				if (this.webTrans.CreateFile())
				{
					uriString = this.webTrans.TransFilePath;
				}
				else
				{
					uriString = this.contents[this.contentsIndex].uri;
				}
			}
			else
			{
				uriString = this.contents[this.contentsIndex].uri;
			}
			uriString = Utilities.GetUriFromInnerFrame(uriString);
			return uriString;
		}

		// 描画
		private void pictureBox1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				// Repaints the current image; any exception, including stImage still being null
				// before the first image, is swallowed.
				this.stImage.DoDraw(true);
			}
			catch{}
		}

		// Form読み込み完了
		private void MultiScreen_Load(object sender, System.EventArgs e)
		{
			this.FormBorderStyle = FormBorderStyle.None;
		}

		// 画面サイズ変更
		public override void SetScreenSize(int width, int height)
		{
			// Every content control follows the new screen size; the image draw area picks it up
			// at the next InitImage.
			base.SetScreenSize (width, height);
			this.pictureBox1.Size = new System.Drawing.Size(width, height);
			this.webBrowser1.Size = new System.Drawing.Size(width, height);
			this.axWMPlayer1.Size = new System.Drawing.Size(width, height);
			this.axWMPlayer1.stretchToFit = true;
			this.axFlash1.Size = new System.Drawing.Size(width, height);
			this.axFlash1.Loop = false;
		}

		// Form閉じる
		private void MultiScreen_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Ends ScreenManager's loop after its current pass and sleep.
			base.ThreadFlag = false;
		}
	}
}
