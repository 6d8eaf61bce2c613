/*
 * Base form for screen windows: a borderless, unscaled window whose playback subclasses supply
 * through the two ScreenManager overrides. Start drives the timer overload on the UI thread at the
 * frame interval. InitializeThread prepares a background thread for the parameterless overload,
 * and Stop clears the shared ThreadFlag and halts the timer. SetScreenPosition records a position
 * that OnMove restores when correction is on.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	/// <summary>
	/// スクリーンウインドウの基本クラス。再生はワーカースレッドの ScreenManager() か、
	/// フォームのタイマーで呼ばれる ScreenManager(object, EventArgs) で行う。
	/// </summary>
	public class NsScreen : Form
	{
		public string status = "stopped";
		public bool sync;

		protected Contents[] contents;
		protected int contentsIndex;
		protected NsLog log;
		protected int vRefreshTick = 16;
		protected int mainThreadSleep = 16;
		protected Thread thread;
		protected bool screenManagerFlag;

		/// <summary>
		/// This is volatile because the UI thread clears it in Stop while another thread may read
		/// it.
		/// </summary>
		private volatile bool threadFlag;
		private System.Windows.Forms.Timer timer;
		private bool isCorrectWindowPosition;
		private Point screenPosition;

		protected bool ThreadFlag
		{
			get { return threadFlag; }
			set { threadFlag = value; }
		}

		public Contents[] Contents
		{
			set { contents = value; }
		}

		public NsLog Log
		{
			set { log = value; }
		}

		/// <summary>
		/// 動かされたスクリーンを元の位置に戻す
		/// </summary>
		public bool IsCorrectWindowPosition
		{
			set { isCorrectWindowPosition = value; }
		}

		public NsScreen()
		{
			// スクリーンの大きさはステージのピクセル通りで、フォントで拡大縮小しない。
#pragma warning disable 618
			this.AutoScale = false;
#pragma warning restore 618
			// 枠なしのスクリーンウインドウにする
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
		}

		protected virtual void InitializeComponent()
		{
		}

		/// <summary>
		/// リフレッシュレート (Hz) から 1 フレームの時間 (ms) を決める
		/// </summary>
		public void SetVRefresh(int hz)
		{
			if (hz > 0)
			{
				// This is integer division: 60 Hz gives 16 ms and 75 Hz gives 13 ms. Zero or a
				// negative rate keeps the previous value.
				vRefreshTick = 1000 / hz;
			}
		}

		protected void InitializeThread()
		{
			ThreadFlag = true;
			// The thread is only created here, not started. It is a background thread, so it never
			// keeps the process alive.
			thread = new Thread(new ThreadStart(ScreenManager));
			thread.IsBackground = true;
		}

		protected virtual void ScreenManager()
		{
		}

		protected virtual void ScreenManager(object sender, EventArgs e)
		{
		}

		public virtual void Start()
		{
			timer = new System.Windows.Forms.Timer();
			// The interval is at least 1 ms because a Forms timer rejects zero.
			timer.Interval = Math.Max(1, vRefreshTick);
			timer.Tick += delegate(object sender, EventArgs e)
			{
				ScreenManager(sender, e);
				// This is set after each tick, so other code can tell that the timer has run
				// ScreenManager at least once.
				screenManagerFlag = true;
			};
			timer.Start();
		}

		public virtual void Stop()
		{
			// Stop only clears the flag; it does not wait for the worker thread to end.
			ThreadFlag = false;
			if (timer != null)
			{
				timer.Stop();
			}
			status = "stopped";
		}

		public virtual void SetScreenSize(int width, int height)
		{
			this.Size = new Size(width, height);
		}

		public void SetScreenPosition(int x, int y)
		{
			screenPosition = new Point(x, y);
			this.Location = screenPosition;
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			// Setting Location raises OnMove again, but by then the positions match, so the
			// correction does not repeat.
			if (isCorrectWindowPosition && this.Location != screenPosition)
			{
				this.Location = screenPosition;
			}
		}
	}
}
