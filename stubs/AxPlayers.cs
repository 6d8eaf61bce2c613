// Stand-ins for the ActiveX players (Windows Media Player, Flash, Internet Explorer), which these
// machines lack. Each is a plain control that shows what it was given; a play reports playing for
// a while, then stopped.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.Stubs
{
	public class AxStandIn : Control, ISupportInitialize
	{
		/// <summary>How long a play reports playing, in ms.</summary>
		public static int PlayMilliseconds = 2000;

		private int playEnd;
		protected string shown = "";

		public AxHost.State OcxState { get; set; }

		public void BeginInit() { }

		public void EndInit() { }

		protected void StartPlay(string what)
		{
			shown = what;
			playEnd = Environment.TickCount + PlayMilliseconds;
		}

		protected void EndPlay()
		{
			playEnd = Environment.TickCount;
		}

		protected bool Playing
		{
			get { return playEnd - Environment.TickCount > 0; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Color.DimGray);
			TextRenderer.DrawText(e.Graphics, GetType().Name + "\n" + shown, Font, ClientRectangle, Color.White);
		}
	}
}

namespace WMPLib
{
	public enum WMPPlayState
	{
		wmppsUndefined = 0,
		wmppsStopped = 1,
		wmppsPaused = 2,
		wmppsPlaying = 3,
		wmppsScanForward = 4,
		wmppsScanReverse = 5,
		wmppsBuffering = 6,
		wmppsWaiting = 7,
		wmppsMediaEnded = 8,
		wmppsTransitioning = 9,
		wmppsReady = 10,
		wmppsReconnecting = 11,
	}
}

namespace AxWMPLib
{
	public class AxWindowsMediaPlayer : Ralvanex.Stubs.AxStandIn
	{
		public class WMPSettings
		{
			public bool autoStart;
			public bool mute;
		}

		public class WMPControls
		{
			private readonly AxWindowsMediaPlayer player;

			internal WMPControls(AxWindowsMediaPlayer player)
			{
				this.player = player;
			}

			public void play()
			{
				player.StartPlay(player.URL);
			}

			public void stop()
			{
				player.EndPlay();
			}
		}

		public AxWindowsMediaPlayer()
		{
			settings = new WMPSettings();
			Ctlcontrols = new WMPControls(this);
		}

		public WMPSettings settings { get; private set; }
		public WMPControls Ctlcontrols { get; private set; }
		public string uiMode { get; set; }
		public string URL { get; set; }
		public bool stretchToFit { get; set; }

		/// <summary>
		/// This stub reports only wmppsPlaying, for PlayMilliseconds after play(), and wmppsStopped
		/// otherwise. The Windows Media Player control also passes through states such as
		/// buffering, transitioning and media ended.
		/// </summary>
		public WMPLib.WMPPlayState playState
		{
			get { return Playing ? WMPLib.WMPPlayState.wmppsPlaying : WMPLib.WMPPlayState.wmppsStopped; }
		}
	}
}

namespace AxShockwaveFlashObjects
{
	public class AxShockwaveFlash : Ralvanex.Stubs.AxStandIn
	{
		public string BGColor { get; set; }
		public int AlignMode { get; set; }
		public int ScaleMode { get; set; }
		public string Movie { get; set; }
		public bool Loop { get; set; }

		public void Play()
		{
			StartPlay(Movie);
		}

		public bool IsPlaying()
		{
			return Playing;
		}

		public void StopPlay()
		{
			EndPlay();
		}

		public void Stop()
		{
			EndPlay();
		}
	}
}

namespace AxSHDocVw
{
	public class AxWebBrowser : Ralvanex.Stubs.AxStandIn
	{
		public string LocationURL { get; private set; }

		/// <summary>
		/// This stub only stores the address and shows it as text. The Internet Explorer control
		/// loads the page.
		/// </summary>
		public void Navigate2(ref object url, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
		{
			LocationURL = (string)url;
			shown = LocationURL;
		}
	}
}
