/*
 * Plain data holders for a stage file: screens from its layout, content objects and stage-wide
 * settings, plus the upload status enum. Only StageInfo.Image has behavior: it loads the
 * background picture from the configured data folder.
 */
using System;
using System.Drawing;
using System.IO;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	/// <summary>
	/// ステージファイルの layout にあるスクリーン
	/// </summary>
	public class Screen
	{
		public string id;
		public string type;
		public int x;
		public int y;
		public int z;
		public int width;
		public int height;
		public bool Use;
		public IntPtr Hwnd;
		public bool IsFdseScreen;
		public bool FdseStarted;
		public Contents[] contents;
		public NsScreen NvHandle;
	}

	/// <summary>
	/// ステージファイルの contents にあるオブジェクト
	/// </summary>
	public class Contents
	{
		public string id;
		public string type;
		public string uri;
		public bool sync;
		public string transInType;
		public string transOutType;
		public double transInTime;
		public double transOutTime;
		public double showTime;
		public bool detectPlaying;
		public int offsetX;
		public int offsetY;
		public int wait;
		public int step;
		public string fontname;
		public float fontsize;
		public string fgcolor;
		public string bgcolor;
		public bool bold;
		public bool italic;
		public bool transparent;
		public bool antialias;
	}

	/// <summary>
	/// ステージファイルの stage
	/// </summary>
	public class StageInfo
	{
		public string BgColor;
		public string BgImage;
		public bool ZoomToDesktop;
		public int Width;
		public int Height;
		public int X;
		public int Y;

		/// <summary>
		/// データフォルダから読んだ背景画像。無いか読めなければ null。
		/// </summary>
		public Image Image
		{
			get
			{
				if (string.IsNullOrEmpty(BgImage))
				{
					return null;
				}
				try
				{
					// A fresh Config is read on each get, so every access reads both the settings
					// file and the image again.
					Config config = new Config();
					config.GetConfigAll();
					// BgImage is relative to DataDir; if BgImage is absolute, Path.Combine uses it
					// alone.
					using (FileStream fs = File.OpenRead(Path.Combine(config.DataDir, BgImage)))
					using (Image image = Image.FromStream(fs))
					{
						// The image is copied into a new Bitmap so the stream can close, because
						// GDI+ images loaded from a stream need that stream for their lifetime.
						// The caller owns the returned Bitmap.
						return new Bitmap(image);
					}
				}
				catch
				{
					return null;
				}
			}
		}
	}

	public enum UploadStatus
	{
		None,
		Ready,
		Start,
		UploadIng,
		UploadEnd,
		UploadAbort,
		UpdateIng,
	}
}
