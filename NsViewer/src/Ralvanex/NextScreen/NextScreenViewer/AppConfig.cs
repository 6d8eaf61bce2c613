/*
 * Two small readers of the settings file, each loading a fresh Config. AppConfig copies the data,
 * upload, stage and channel folder settings, and AddOnInfo reads the emergency telop flag.
 */
using System;
using System.Diagnostics;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	/// <summary>
	/// 設定ファイルのフォルダ設定 (Config を通して読む)
	/// </summary>
	public class AppConfig
	{
		public string dataDir;
		public string uploadDir;
		public string imageDir = "image";
		public string movieDir = "movie";
		public string flashDir = "flash";
		public string telopDir = "telop";
		public string stageDir;
		public string webDir = "web";
		public string channelDir;

		public void GetConfig()
		{
			Config config = new Config();
			// The result is ignored, so a missing or bad file leaves the Config defaults in place.
			config.GetConfigAll();
			dataDir = config.DataDir;
			uploadDir = config.UploadDir;
			stageDir = config.StageDir;
			channelDir = config.ChannelDir;
		}
	}

	/// <summary>
	/// アドオンの情報
	/// </summary>
	public class AddOnInfo
	{
		private readonly bool emgTelop;

		public AddOnInfo()
		{
			Config config = new Config();
			config.GetConfigAll();
			emgTelop = config.EmgTelop;
		}

		/// <summary>
		/// 緊急テロップアドオンを使用する
		/// </summary>
		public bool EmgTelop
		{
			get { return emgTelop; }
		}

		/// <summary>
		/// Callers set and read this process; this class only stores it.
		/// </summary>
		public Process EmgTelopProc { get; set; }
	}
}
