/*
 * Reads and writes the viewer's XML settings file in the program folder with XmlSerializer, and
 * holds the values as public fields on a Config instance. A new instance starts from
 * SetDefaultValue. GetConfigAll deserializes a second Config from the file and copies its fields
 * over this one, and SaveConfigFile serializes this instance back. Failures return false and leave
 * the text in ErrorMessage; Fail also shows a message box when ShowDialog is set. CheckDataDir
 * checks or creates the fixed set of content subfolders under DataDir.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// Viewer の設定ファイル (プログラムフォルダの NsViewerConfig.xml) を読み書きする。
	/// </summary>
	public class Config
	{
		/// <summary>
		/// アップロード先の情報
		/// </summary>
		public class UploadInfo
		{
			public int DestinationId;
			public string DestinationName = "";
			public string Address = "";
			public string Dir = "";
			public string User = "";
			public string Password = "";
		}

		/// <summary>
		/// 詳細設定
		/// </summary>
		public class BasicSpecInfo
		{
			public bool AllwaysUpdateWhenStartUp;
			public bool TopMost;
			public bool NotUseCoverScreen;
			public bool NotActivate;
			public bool UseNewMultiScreen;
			public bool OpenGLEnabledOnMultiScreen;
			public bool NotUsePreloadStage;
			public bool OpenGLEnabledOnTelopScreen;
			public bool NotHideTaskBar;
			public bool UpdateViaRemovableMedia;
			public bool Debug;
			public bool UseOldDrawOnTelop;
			public bool CorrectScreenPosition;
			/// <summary>
			/// This value stays when the file has no Port element, because the serializer builds
			/// BasicSpecInfo through its constructor and sets only the elements that are present.
			/// </summary>
			public int Port = 11929;
		}

		private const string ConfigFileName = "NsViewerConfig.xml";
		/// <summary>
		/// These are the folders CheckDataDir expects under DataDir, checked in this order; when
		/// create is false, the first missing one ends the check.
		/// </summary>
		private static readonly string[] SubDirs = { "stage", "channel", "image", "movie", "flash", "telop", "web" };

		private Form owner;

		public string DataDir;
		public string UploadDir;
		public bool AllInOne;
		/// <summary>
		/// 緊急テロップアドオンを使用する
		/// </summary>
		public bool EmgTelop;
		public BasicSpecInfo BasicSpec;
		/// <summary>
		/// This list is not serialized directly; the serializer reads and writes the Upload element
		/// through the typed UploadList array instead.
		/// </summary>
		[XmlIgnore]
		public ArrayList Upload;

		/// <summary>
		/// 設定ファイル上の Upload (配列にすることで読み込み時に置き換わる)
		/// </summary>
		[XmlArray("Upload")]
		public UploadInfo[] UploadList
		{
			// Each get copies the list into a new array; an item that is not an UploadInfo makes
			// ToArray throw.
			get { return (UploadInfo[])Upload.ToArray(typeof(UploadInfo)); }
			// A null value makes the ArrayList constructor throw.
			set { Upload = new ArrayList(value); }
		}

		[XmlIgnore]
		public bool ShowDialog;
		[XmlIgnore]
		public string ErrorMessage = "";

		public Config()
		{
			SetDefaultValue();
		}

		/// <summary>
		/// The default constructor fills the defaults first; owner is then used as the parent
		/// window of error message boxes.
		/// </summary>
		public Config(Form owner) : this()
		{
			this.owner = owner;
		}

		public string FileName
		{
			// The path is always beside the executable, so every Config instance reads and writes
			// the same file.
			get { return Path.Combine(Application.StartupPath, ConfigFileName); }
		}

		public string StageDir
		{
			get { return "stage"; }
		}

		public string ChannelDir
		{
			get { return "channel"; }
		}

		public void SetDefaultValue()
		{
			DataDir = Path.Combine(Application.StartupPath, "data");
			UploadDir = Path.Combine(Application.StartupPath, "upload");
			AllInOne = false;
			EmgTelop = false;
			BasicSpec = new BasicSpecInfo();
			UploadInfo ui = new UploadInfo();
			ui.DestinationId = 1;
			ui.DestinationName = "チャンネル1";
			Upload = new ArrayList();
			Upload.Add(ui);
		}

		/// <summary>
		/// 既定の設定ファイルを作成する。overwrite が false なら既存のファイルを残す。
		/// </summary>
		public bool Create(bool overwrite)
		{
			if (!overwrite && File.Exists(FileName))
			{
				return true;
			}
			// Every field is reset first, so a forced create discards values already loaded into
			// this instance.
			SetDefaultValue();
			return SaveConfigFile();
		}

		public bool GetConfigAll()
		{
			if (!File.Exists(FileName))
			{
				ErrorMessage = "設定ファイルが見つかりません。";
				return false;
			}
			try
			{
				Config read;
				using (FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read))
				{
					// The file is deserialized into a separate instance, so on a bad file this
					// instance keeps its previous values.
					read = (Config)new XmlSerializer(typeof(Config)).Deserialize(fs);
				}
				// Throwing here sends the rejection through the same catch and message as a parse
				// error.
				if (read.BasicSpec == null || read.Upload == null || read.Upload.Count < 1)
				{
					throw new InvalidDataException();
				}
				DataDir = read.DataDir;
				UploadDir = read.UploadDir;
				AllInOne = read.AllInOne;
				EmgTelop = read.EmgTelop;
				BasicSpec = read.BasicSpec;
				Upload = read.Upload;
				return true;
			}
			catch (Exception ex)
			{
				return Fail("設定ファイルが不正です。", ex);
			}
		}

		public bool SaveConfigFile()
		{
			try
			{
				using (FileStream fs = new FileStream(FileName, FileMode.Create))
				{
					// This serializes this instance, including UploadList but not the XmlIgnore
					// fields.
					new XmlSerializer(typeof(Config)).Serialize(fs, this);
				}
				return true;
			}
			catch (Exception ex)
			{
				return Fail("設定ファイルを保存できません。", ex);
			}
		}

		/// <summary>
		/// データフォルダとそのサブフォルダを確認し、create が true なら作成する。
		/// </summary>
		public bool CheckDataDir(bool create)
		{
			try
			{
				foreach (string sub in SubDirs)
				{
					string dir = Path.Combine(DataDir, sub);
					if (!Directory.Exists(dir))
					{
						if (!create)
						{
							ErrorMessage = "フォルダが見つかりません。" + dir;
							return false;
						}
						// CreateDirectory also creates DataDir itself and any missing parent
						// folders.
						Directory.CreateDirectory(dir);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				return Fail("データフォルダを作成できません。", ex);
			}
		}

		private bool Fail(string message, Exception ex)
		{
			// The message has the caller's text, then the settings file path, then the exception
			// text, each on its own line; this holds even for CheckDataDir failures that concern
			// folders.
			ErrorMessage = message + "\r\n" + FileName + "\r\n" + ex.Message;
			if (ShowDialog)
			{
				MessageBox.Show(owner, ErrorMessage, "NextScreen Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}
	}
}
