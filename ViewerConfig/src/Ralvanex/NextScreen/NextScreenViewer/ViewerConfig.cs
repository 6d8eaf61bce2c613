/*
 * Runs the viewer's settings dialog. On load it centers itself over its owner, or over the primary
 * screen when there is no owner, then passes a license check and reads or creates the
 * configuration. It fills the controls from one Config instance held in a field and hides the
 * connection tab. SetConfigValueToEachControl copies that Config into the controls, and
 * SetControlValueToConfigObject copies the controls back; only the OK handler calls the latter,
 * just before saving. OK saves the file, rebuilds the data folder layout and ends the FdImport and
 * NvController processes unless removable-media updating is on. The maintenance box can reset the
 * config file or channel.xml, and other handlers run folder pickers, reset the port or start an
 * external proxy tool.
 */
#region namespaceの取り込み

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

// ネクスト・スクリーン関連
using Ralvanex.NextScreen;

#endregion

namespace Ralvanex.NextScreen.NextScreenViewer
{
	/// <summary>
	/// ConfigForm の概要の説明です。
	/// </summary>
	public class ViewerConfig : System.Windows.Forms.Form
	{
        /// <summary>
        /// File name joined to Application.StartupPath in the load handler to find the viewer
        /// executable, whose file version is shown at the bottom of the basic tab.
        /// </summary>
        private const string VewerExeName = "NsViewer.exe";         // Viewer の実行ファイル名
		/// <summary>
		/// 動作を決定する型
		/// </summary>
		private System.Type sourceType = null;
		public System.Type SourceType
		{
			get { return this.sourceType; }
			set { this.sourceType = value; }
		}

		/// <summary>
		/// 設定ファイルクラス
		/// </summary>
		private Config config = null;

        /// <summary>
        /// キャプション
        /// </summary>
        private string caption = "";

        #region コントロール初期化
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		private System.Windows.Forms.Panel panel_Button;
		private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.TextBox textBox_DataFolder;
		private System.Windows.Forms.Label label_DataFolder;
		private System.Windows.Forms.PictureBox pictureBox_SelectFolder;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.TabControl tabControl_Config;
        private System.Windows.Forms.TabPage tabPage_Basic;
        private System.Windows.Forms.TabPage tabPage_Upload;
        private System.Windows.Forms.CheckBox checkBox_AllInOne;
        private System.Windows.Forms.GroupBox groupBox_Upload;
        /// <summary>
        /// Holds at most the first upload destination's name; the load handler disables it so the
        /// user cannot pick another entry.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_UploadSelect;
        private System.Windows.Forms.Label label_UploadAddress;
		private System.Windows.Forms.TextBox textBox_UploadAddress;
        private System.Windows.Forms.Label label_UploadShareName;
        private System.Windows.Forms.Label label_UploadUser;
        private System.Windows.Forms.Label label_UploadPassword;
        private System.Windows.Forms.TextBox textBox_UploadShareName;
        private System.Windows.Forms.TextBox textBox_UploadPassword;
        private System.Windows.Forms.TextBox textBox_UploadUserName;
        private System.Windows.Forms.Button button_ConnectTest;
        private System.Windows.Forms.ToolTip toolTip_SelectFolder;
        private System.Windows.Forms.Label label_UploadSelectChannel;
        private System.Windows.Forms.Label label_UploadFolder;
        private System.Windows.Forms.TextBox textBox_UploadFolder;
        private System.Windows.Forms.PictureBox pictureBox_SelectUploadFolder;
        private System.Windows.Forms.ToolTip toolTip_SelectUploadFolder;
        private System.Windows.Forms.GroupBox groupBox_DeleteConfig;
        private System.Windows.Forms.CheckBox checkBox_DeleteConfig;
        private System.Windows.Forms.CheckBox checkBox_DeleteChannel;
        private System.Windows.Forms.Button button_DeleteConfig;
        private System.Windows.Forms.Label label_UploadComment;
        private System.Windows.Forms.LinkLabel linkLabel_LisenceKey;
        private System.Windows.Forms.Label label_ViewerVersion;
        private System.Windows.Forms.Label label_VerLabel;
        private System.Windows.Forms.CheckBox checkBox_AlwaysUpdateWhenStatup;
        private System.Windows.Forms.CheckBox checkBox_TopMost;
        private System.Windows.Forms.CheckBox checkBox_NotActivate;
        private System.Windows.Forms.CheckBox checkBox_NotUseCoverScreen;
        private System.Windows.Forms.CheckBox checkBox_OpenGLEnabledOnTelop;
        private System.Windows.Forms.CheckBox checkBox_OpenGLEnabledOnMulti;
        private System.Windows.Forms.CheckBox checkBox_UseNewMultiScreen;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// InitializeComponent limits this to 1 through 65535 and starts it at 11929, the value
        /// named in linkLabel_PortDefault's text.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDown_Port;
        private System.Windows.Forms.Label label_Port;
        private System.Windows.Forms.LinkLabel linkLabel_PortDefault;
        private System.Windows.Forms.CheckBox checkBox_NotHideTaskBar;
        private System.Windows.Forms.CheckBox checkBox_UpdateViaRemovableMedia;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button_ChangeProxy;
        private CheckBox checkBox_NotUsePreloadStage;

		#endregion

        /// <summary>
        /// The caption built here from Application.ProductName is kept in a field and reused as the
        /// title of every message box this form shows.
        /// </summary>
        public ViewerConfig()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            // キャプションを決定します。
            caption = Application.ProductName + "の設定";
            this.Text = caption;
        }

		#region 使用されているリソースに後処理を実行します。
		/// <summary>
		/// Disposes the designer container, and so both tooltips created with it, before the base
		/// form releases its controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

        #region 戻るボタン
        private void button_Cancel_Click(object sender, System.EventArgs e)
        {
            // Closes without calling SetControlValueToConfigObject, so edits in the controls never
            // reach the Config object or the file.
            Close();
        }
        #endregion

        #region OKボタン
        /// <summary>
        /// The order matters: the controls are copied into config before SaveConfigFile so the file
        /// gets the edited values. A failed save or folder check only shows a message, and the
        /// handler still goes on to end the processes and close the dialog.
        /// </summary>
        private void button_OK_Click(object sender, System.EventArgs e)
        {
            // コントロールの値を設定クラスに転記する
            SetControlValueToConfigObject();

            // データの作成
            bool f = config.SaveConfigFile();
            // Config.ErrorMessage is appended after a line break so the user sees why
            // SaveConfigFile returned false.
            if (f == false)
            {
                string caption = this.caption;
                string message = "設定の保存に失敗しました。\r\n" + this.config.ErrorMessage;
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // データフォルダの構成
            f = config.CheckDataDir(true);
            // CheckDataDir(true) runs even when the save above failed, using the DataDir value
            // already copied from the text box.
            if (f == false)
            {
                string caption = this.caption;
                string message = "データフォルダの構成に失敗しました。\r\n" + this.config.ErrorMessage;
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // 設定の変更により、起動するようになった場合のため、FdImport.exeとNvController.exeを殺す
            KillImportProcess();
            
            // ダイアログを閉じる
            this.Close();
        }

        /// <summary>
        /// Returns at once if no Config was ever loaded. Otherwise it looks up processes by name
        /// and kills each match, ignoring any exception from Kill, such as one from a process that
        /// has already exited.
        /// </summary>
        private void KillImportProcess()
        {
            if (this.config == null) { return; }
            // PTPの場合は殺さない
            bool usePtp = config.BasicSpec.UpdateViaRemovableMedia;
            // When removable-media updating is on, neither FdImport nor NvController is touched.
            if (usePtp == false)
            {
                // 同じプロセス名を取
                Process[] pc = Process.GetProcessesByName("FdImport");
                foreach (Process p in pc)
                {
                    try { p.Kill(); }
                    catch { }
                }
                {
                    // NvController is looked up only after every FdImport match has been handled,
                    // inside the same removable-media check.
                    Process[] pc2 = Process.GetProcessesByName("NvController");
                    foreach (Process p in pc2)
                    {
                        try { p.Kill(); }
                        catch { }
                    }
                }
            }
        }
        #endregion

        #region フォームの初期化処理

        private void ConfigWindow_Load(object sender, System.EventArgs e)
        {
			// Falls back to the primary monitor size with origin (0,0) when there is no owner. For
			// example, with an owner at Left 100 and Width 800 and a form 480 wide, Left = 100 +
			// 400 - 240 = 260; Top is computed the same way.
			int owTop = 0, owLeft = 0, owWidth, owHeight;
			Size sz = SystemInformation.PrimaryMonitorSize;
			owWidth = sz.Width;
			owHeight = SystemInformation.PrimaryMonitorSize.Height;

            if (this.Owner != null)
            {
                owTop = this.Owner.Top;
                owLeft = this.Owner.Left;
                owWidth = this.Owner.Width;
                owHeight = this.Owner.Height;
            }

            this.Left = owLeft + owWidth / 2 - this.Width / 2;
            this.Top = owTop + owHeight / 2 - this.Height / 2;

            // ライセンスキー認証処理
            CheckLicenseKey auth = new CheckLicenseKey(this, LicenseKey.NextScreenApp.Viewer, false);
            // Application.Exit is followed by return so that neither the tooltips, nor the config
            // read, nor the version lookup runs after a failed license check.
            if (auth.Auth == false)
            {
                Application.Exit();
                return;
            }

            // ツールチップ
            this.toolTip_SelectFolder.SetToolTip(this.pictureBox_SelectFolder, "データフォルダ選択のダイアログボックスを表示します。");
            // Both picture boxes get hover text; their click handlers open the shared
            // folderBrowserDialog1 with a different description each.
            this.toolTip_SelectUploadFolder.SetToolTip(this.pictureBox_SelectUploadFolder, "アップロードフォルダ選択のダイアログボックスを表示します。");
            // チャンネルデータは常に第一チャンネルを表示するため、使用不可にしておく
            this.comboBox_UploadSelect.Enabled = false;
            
            // 読み込み
            ReadConfigFile();


            // 接続先設定タブは一旦削除する。
            this.tabControl_Config.TabPages.RemoveAt(1);

            // Viewerのバージョン情報
            // Viewerのパスを作成
            string path = System.IO.Path.Combine(Application.StartupPath, VewerExeName);
            // インスタンス作成
            System.IO.FileInfo viewerExeFileInfo = new System.IO.FileInfo(path);
            if (viewerExeFileInfo.Exists)
            {
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(viewerExeFileInfo.FullName);
                this.label_ViewerVersion.Text += fileVersionInfo.FileVersion;
            }
            else
            {
                this.label_ViewerVersion.Text = "Viewerがインストールされていません。";
            }
        }
        #endregion

        #region データフォルダの参照ボタン
        /// <summary>
        /// The current text box path is offered as the starting folder, and any exception from
        /// setting SelectedPath is ignored so the dialog still opens. The text box changes only
        /// when the user confirms with OK.
        /// </summary>
        private void pictureBox_SelectFolder_Click(object sender, System.EventArgs e)
        {
            this.folderBrowserDialog1.Description = "データフォルダを選択してください。";
            if (this.textBox_DataFolder.Text != string.Empty)
            {
                try { this.folderBrowserDialog1.SelectedPath = this.textBox_DataFolder.Text; }
                catch { }
            }
            DialogResult ret = this.folderBrowserDialog1.ShowDialog(this);
            if (ret == DialogResult.OK)
            {
                this.textBox_DataFolder.Text = this.folderBrowserDialog1.SelectedPath;
            }
        }
        #endregion

        #region オールインワンチェックボックス

        /// <summary>
        /// A checked all-in-one box disables the whole upload group. The designer starts this box
        /// checked and disabled and the group disabled, so the group stays off unless the loaded
        /// config turns all-in-one off.
        /// </summary>
        private void checkBox_AllInOne_CheckedChanged(object sender, System.EventArgs e)
        {
            CheckBox chkBox = (CheckBox)sender;
            if (chkBox.Checked == true)
            {
                this.groupBox_Upload.Enabled = false;
            }
            else
            {
                this.groupBox_Upload.Enabled = true;
            }
        }

        #endregion

        #region 書く処理

        /// <summary>
        /// 設定ファイルを読み込みフォームに書き込む
        /// </summary>
        private void ReadConfigFile()
        {
            // Config gets this form as its owner, and ShowDialog is set to true before any read.
            // GetConfigAll is tried first, and Create(true) only when it fails. If both fail, the
            // application is asked to exit.
            this.config = new Config(this);
            this.config.ShowDialog = true;

            if (this.config.GetConfigAll() == true)
            {   // 設定ファイルが存在するならデータ抽出成功の場合
                // 各コントロールへ値を設定する
                SetConfigValueToEachControl();
            }
            else if (this.config.Create(true) == true)
            {   // 設定ファイルが存在しない場合はファイル作成
                // 各コントロールへ値を設定する
                SetConfigValueToEachControl();
            }
            else
            {   // ファイルチェックに失敗した場合
            	Application.Exit();
            }

            // データフォルダの構成（ここでチェックしないと、NXコントローラを使用する際にハグが発生することがある。）
            // なお、基準はフルスクリーン設定になる。
            this.config.CheckDataDir(true);

            // Createメソッドのときに自動的に作られないので、同じデータフォルダに作成。
            Config config = new Config();
            // A second, separate Config is used so that changing its DataDir to the upload folder
            // leaves this.config's DataDir untouched while the same folder layout is built under
            // the upload folder.
            config.DataDir = this.config.UploadDir;
            config.CheckDataDir(true);
        }

        /// <summary>
        /// コントロールへ値をセットする
        /// </summary>
        private void SetConfigValueToEachControl()
        {
            // データフォルダの設定
            this.textBox_DataFolder.Text = this.config.DataDir;
            // DataDir and UploadDir go straight into the text boxes; no path check is made here.
            this.textBox_UploadFolder.Text = this.config.UploadDir;
            // 各詳細設定
            this.checkBox_AlwaysUpdateWhenStatup.Checked = this.config.BasicSpec.AllwaysUpdateWhenStartUp;
            this.checkBox_TopMost.Checked = this.config.BasicSpec.TopMost;
            this.checkBox_NotUseCoverScreen.Checked = this.config.BasicSpec.NotUseCoverScreen;
            this.checkBox_NotActivate.Checked = this.config.BasicSpec.NotActivate;


            // オールインワン
            this.checkBox_AllInOne.Checked = this.config.AllInOne;

            // アップロードタブ
            this.comboBox_UploadSelect.Items.Add(((Config.UploadInfo)this.config.Upload[0]).DestinationName);
            // Only Upload[0] is ever shown or edited. Index 0 is valid because one item was added
            // just before.
            this.comboBox_UploadSelect.SelectedIndex = 0;
            this.textBox_UploadAddress.Text = ((Config.UploadInfo)this.config.Upload[0]).Address;
            this.textBox_UploadShareName.Text = ((Config.UploadInfo)this.config.Upload[0]).Dir;
            this.textBox_UploadUserName.Text = ((Config.UploadInfo)this.config.Upload[0]).User;
            this.textBox_UploadPassword.Text = ((Config.UploadInfo)this.config.Upload[0]).Password;

            // 各詳細設定
            this.checkBox_UseNewMultiScreen.Checked = this.config.BasicSpec.UseNewMultiScreen;
            this.checkBox_OpenGLEnabledOnMulti.Checked = this.config.BasicSpec.OpenGLEnabledOnMultiScreen;
            this.checkBox_NotUsePreloadStage.Checked = this.config.BasicSpec.NotUsePreloadStage;
            this.checkBox_OpenGLEnabledOnTelop.Checked = this.config.BasicSpec.OpenGLEnabledOnTelopScreen;
            this.checkBox_NotHideTaskBar.Checked = this.config.BasicSpec.NotHideTaskBar;
            this.checkBox_UpdateViaRemovableMedia.Checked = this.config.BasicSpec.UpdateViaRemovableMedia;
            // OpenGL
            this.checkBox_OpenGLEnabledOnMulti.Enabled = this.checkBox_UseNewMultiScreen.Checked;
            this.checkBox_NotUsePreloadStage.Enabled = this.checkBox_UseNewMultiScreen.Checked;
            // ポート
            Decimal dec = this.config.BasicSpec.Port <= 0 ? 11929 : this.config.BasicSpec.Port;
            // A stored port of zero or less becomes 11929, and one above the control's Maximum of
            // 65535 is clamped. For example, 0 becomes 11929, 70000 becomes 65535, and 8080 is
            // kept.
            this.numericUpDown_Port.Value = dec > this.numericUpDown_Port.Maximum ? this.numericUpDown_Port.Maximum : dec;
    	}

        /// <summary>
        /// コンフィグクラスへコントロールの値をセットする
        /// </summary>
        private void SetControlValueToConfigObject()
        {
            // A new BasicSpecInfo replaces the old one, so any of its members not assigned here
            // take whatever a fresh BasicSpecInfo holds rather than the loaded values.
            config.DataDir = this.textBox_DataFolder.Text;
            config.UploadDir = this.textBox_UploadFolder.Text;
            // 詳細設定
            Config.BasicSpecInfo bsi = new Config.BasicSpecInfo();
            bsi.AllwaysUpdateWhenStartUp = this.checkBox_AlwaysUpdateWhenStatup.Checked;
            bsi.TopMost = this.checkBox_TopMost.Checked;
            bsi.NotUseCoverScreen = this.checkBox_NotUseCoverScreen.Checked;
            bsi.NotActivate = this.checkBox_NotActivate.Checked;

            bsi.UseNewMultiScreen = this.checkBox_UseNewMultiScreen.Checked;
            bsi.OpenGLEnabledOnMultiScreen = this.checkBox_OpenGLEnabledOnMulti.Checked;
            bsi.NotUsePreloadStage = this.checkBox_NotUsePreloadStage.Checked;
            bsi.OpenGLEnabledOnTelopScreen = this.checkBox_OpenGLEnabledOnTelop.Checked;
            // The cast fits in int because the control only allows 1 through 65535.
            bsi.Port = (int)this.numericUpDown_Port.Value;
            bsi.NotHideTaskBar = this.checkBox_NotHideTaskBar.Checked;
            bsi.UpdateViaRemovableMedia = this.checkBox_UpdateViaRemovableMedia.Checked;
            this.config.BasicSpec = bsi;
            
            // オールインワン
            config.AllInOne = this.checkBox_AllInOne.Checked;

            // アップロードタブ
            Config.UploadInfo ni = new Config.UploadInfo();
            // DestinationId and DestinationName are carried over from the existing Upload[0]. Only
            // the address, share name, user and password come from the text boxes before the new
            // entry replaces index 0.
            ni.DestinationId = ((Config.UploadInfo)config.Upload[0]).DestinationId;
            ni.DestinationName = ((Config.UploadInfo)config.Upload[0]).DestinationName;
            ni.Address = this.textBox_UploadAddress.Text;
            ni.Dir = this.textBox_UploadShareName.Text;
            ni.User = this.textBox_UploadUserName.Text;
            ni.Password = this.textBox_UploadPassword.Text;

            config.Upload[0] = ni;
        }
        #endregion

        #region アップロードフォルダの参照ボタン
        /// <summary>
        /// Same flow as the data folder picker, but it reads and writes textBox_UploadFolder with
        /// its own dialog description.
        /// </summary>
        private void pictureBox_SelectUploadFolder_Click(object sender, System.EventArgs e)
        {
            this.folderBrowserDialog1.Description = "アップロードフォルダを選択してください。";
            if (this.textBox_UploadFolder.Text != string.Empty)
            {
                try { this.folderBrowserDialog1.SelectedPath = this.textBox_UploadFolder.Text; }
                catch { }
            }
            DialogResult ret = this.folderBrowserDialog1.ShowDialog(this);
            if (ret == DialogResult.OK)
            {
                this.textBox_UploadFolder.Text = this.folderBrowserDialog1.SelectedPath;
            }
        }
        #endregion

        #region メンテナンス
        private void checkBox_DeleteConfig_CheckedChanged(object sender, System.EventArgs e)
        {
            CheckBoxEventDelete();
        }

        private void checkBox_DeleteChannel_CheckedChanged(object sender, System.EventArgs e)
        {
            CheckBoxEventDelete();
        }

        /// <summary>
        /// Both maintenance check boxes route here, and the clear button is enabled while at least
        /// one of them is checked.
        /// </summary>
        private void CheckBoxEventDelete()
        {
            if (this.checkBox_DeleteConfig.Checked || this.checkBox_DeleteChannel.Checked)
            {
                this.button_DeleteConfig.Enabled = true;
            }
            else
            {
                this.button_DeleteConfig.Enabled = false;
            }
        }

        private void button_DeleteConfig_Click(object sender, System.EventArgs e)
        {
            DeleteConfig();
        }

        private void DeleteConfig()
        {
            // The confirmation lists the text of each checked box on its own bulleted line, so the
            // user sees exactly which of the two resets will run.
            string message = "次の設定を削除します。\r\n\r\n";
            message += (this.checkBox_DeleteConfig.Checked) ? "・" + this.checkBox_DeleteConfig.Text + "\r\n" : "";
            message += (this.checkBox_DeleteChannel.Checked) ? "・" + this.checkBox_DeleteChannel.Text + "\r\n" : "";
            message += "\r\nこれらの設定は、自動的にデフォルトの設定に戻ります。\r\n";
            message += "削除しますか？";
            DialogResult ret
                = MessageBox.Show(this, message, this.caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // On Yes, the config reset deletes the file, loads defaults, saves them and refreshes
            // the controls only if that save succeeds. Any exception in either reset shows one
            // generic failure message; if the config reset throws, the channel reset below it is
            // skipped.
            if (ret == DialogResult.Yes)
            {
                try
                {
                    if (this.checkBox_DeleteConfig.Checked)
                    {
                        File.Delete(this.config.FileName);
                        this.config.SetDefaultValue();
                        if (this.config.SaveConfigFile())
                        {
                            this.SetConfigValueToEachControl();
                        }
                    }

                    if (this.checkBox_DeleteChannel.Checked)
                    {
                        // For example, a DataDir of C:\Data with a ChannelDir of Channel gives
                        // C:\Data\Channel\channel.xml, which is deleted and then rewritten with
                        // defaults by CreateDefaultChannelFile.
                        string channelPath = this.config.DataDir + "\\" + this.config.ChannelDir + "\\channel.xml";
                        File.Delete(channelPath);
                        Utilities.CreateDefaultChannelFile(channelPath, true);
                    }
                }
                catch
                {
                    string message2 = "設定の削除に失敗しました。";
                    MessageBox.Show(this, message2, this.caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        #endregion

        #region ライセンスキーリンククリック
        private void linkLabel_LisenceKey_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Constructing CheckLicenseKey is the whole action. Unlike the load handler it passes
            // no third argument, and the object is not read after construction.
            CheckLicenseKey auth = new CheckLicenseKey(this, LicenseKey.NextScreenApp.Viewer);
        }
        #endregion

        #region マルチメディアスクリーン追加コントロール
        private void checkBox_UseNewMultiScreen_CheckedChanged(object sender, System.EventArgs e)
        {
            this.checkBox_OpenGLEnabledOnMulti.Enabled = this.checkBox_UseNewMultiScreen.Checked;
            this.checkBox_NotUsePreloadStage.Enabled = this.checkBox_UseNewMultiScreen.Checked;
        }
        #endregion

        #region ポート設定
        private void linkLabel_PortDefault_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Resets the port to 11929, the value shown in this link label's text; the change is
            // saved only if the user then presses OK.
            this.numericUpDown_Port.Value = 11929;
        }
        #endregion

        #region プロキシ変更
        // プロキシ変更処理
        private void button_ChangeProxy_Click(object sender, EventArgs e)
        {
            // Runs StartupPath\Fdse\x86\FdProxyConfig.exe and waits on the UI thread until it
            // exits, so this dialog does not respond meanwhile. Any exception, such as one from a
            // missing executable, is ignored with no message.
            try
            {
                string dir = Path.Combine(Application.StartupPath, "Fdse");
                dir = Path.Combine(dir, "x86");
                string path = Path.Combine(dir, "FdProxyConfig.exe");
                Process p = Process.Start(path);
                p.WaitForExit();
            }
            catch { }
        }
        #endregion

        //------------------------------------------------------------------------
        #region フォームデザイナ
	    private void InitializeComponent()
	    {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewerConfig));
            this.panel_Button = new System.Windows.Forms.Panel();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.tabControl_Config = new System.Windows.Forms.TabControl();
            this.tabPage_Basic = new System.Windows.Forms.TabPage();
            this.button_ChangeProxy = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBox_UpdateViaRemovableMedia = new System.Windows.Forms.CheckBox();
            this.checkBox_NotHideTaskBar = new System.Windows.Forms.CheckBox();
            this.linkLabel_PortDefault = new System.Windows.Forms.LinkLabel();
            this.numericUpDown_Port = new System.Windows.Forms.NumericUpDown();
            this.label_Port = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBox_OpenGLEnabledOnTelop = new System.Windows.Forms.CheckBox();
            this.checkBox_OpenGLEnabledOnMulti = new System.Windows.Forms.CheckBox();
            this.checkBox_UseNewMultiScreen = new System.Windows.Forms.CheckBox();
            this.checkBox_TopMost = new System.Windows.Forms.CheckBox();
            this.checkBox_NotActivate = new System.Windows.Forms.CheckBox();
            this.checkBox_NotUseCoverScreen = new System.Windows.Forms.CheckBox();
            this.checkBox_AlwaysUpdateWhenStatup = new System.Windows.Forms.CheckBox();
            this.label_ViewerVersion = new System.Windows.Forms.Label();
            this.label_VerLabel = new System.Windows.Forms.Label();
            this.linkLabel_LisenceKey = new System.Windows.Forms.LinkLabel();
            this.label_UploadComment = new System.Windows.Forms.Label();
            this.groupBox_DeleteConfig = new System.Windows.Forms.GroupBox();
            this.button_DeleteConfig = new System.Windows.Forms.Button();
            this.checkBox_DeleteChannel = new System.Windows.Forms.CheckBox();
            this.checkBox_DeleteConfig = new System.Windows.Forms.CheckBox();
            this.pictureBox_SelectUploadFolder = new System.Windows.Forms.PictureBox();
            this.textBox_UploadFolder = new System.Windows.Forms.TextBox();
            this.label_UploadFolder = new System.Windows.Forms.Label();
            this.pictureBox_SelectFolder = new System.Windows.Forms.PictureBox();
            this.label_DataFolder = new System.Windows.Forms.Label();
            this.textBox_DataFolder = new System.Windows.Forms.TextBox();
            this.tabPage_Upload = new System.Windows.Forms.TabPage();
            this.groupBox_Upload = new System.Windows.Forms.GroupBox();
            this.button_ConnectTest = new System.Windows.Forms.Button();
            this.textBox_UploadUserName = new System.Windows.Forms.TextBox();
            this.textBox_UploadPassword = new System.Windows.Forms.TextBox();
            this.textBox_UploadShareName = new System.Windows.Forms.TextBox();
            this.label_UploadPassword = new System.Windows.Forms.Label();
            this.label_UploadUser = new System.Windows.Forms.Label();
            this.label_UploadShareName = new System.Windows.Forms.Label();
            this.textBox_UploadAddress = new System.Windows.Forms.TextBox();
            this.label_UploadAddress = new System.Windows.Forms.Label();
            this.label_UploadSelectChannel = new System.Windows.Forms.Label();
            this.comboBox_UploadSelect = new System.Windows.Forms.ComboBox();
            this.checkBox_AllInOne = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.toolTip_SelectFolder = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip_SelectUploadFolder = new System.Windows.Forms.ToolTip(this.components);
            this.checkBox_NotUsePreloadStage = new System.Windows.Forms.CheckBox();
            this.panel_Button.SuspendLayout();
            this.tabControl_Config.SuspendLayout();
            this.tabPage_Basic.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Port)).BeginInit();
            this.groupBox_DeleteConfig.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_SelectUploadFolder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_SelectFolder)).BeginInit();
            this.tabPage_Upload.SuspendLayout();
            this.groupBox_Upload.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_Button
            // 
            this.panel_Button.Controls.Add(this.button_Cancel);
            this.panel_Button.Controls.Add(this.button_OK);
            this.panel_Button.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel_Button.Location = new System.Drawing.Point(0, 364);
            this.panel_Button.Name = "panel_Button";
            this.panel_Button.Size = new System.Drawing.Size(472, 48);
            this.panel_Button.TabIndex = 1;
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_Cancel.Location = new System.Drawing.Point(384, 16);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 19;
            this.button_Cancel.Text = "キャンセル";
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_OK
            // 
            this.button_OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_OK.Location = new System.Drawing.Point(296, 16);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 18;
            this.button_OK.Text = "OK";
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // tabControl_Config
            // 
            this.tabControl_Config.Controls.Add(this.tabPage_Basic);
            this.tabControl_Config.Controls.Add(this.tabPage_Upload);
            this.tabControl_Config.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl_Config.Location = new System.Drawing.Point(0, 0);
            this.tabControl_Config.Name = "tabControl_Config";
            this.tabControl_Config.SelectedIndex = 0;
            this.tabControl_Config.Size = new System.Drawing.Size(472, 364);
            this.tabControl_Config.TabIndex = 0;
            // 
            // tabPage_Basic
            // 
            this.tabPage_Basic.Controls.Add(this.checkBox_NotUsePreloadStage);
            this.tabPage_Basic.Controls.Add(this.button_ChangeProxy);
            this.tabPage_Basic.Controls.Add(this.label2);
            this.tabPage_Basic.Controls.Add(this.checkBox_UpdateViaRemovableMedia);
            this.tabPage_Basic.Controls.Add(this.checkBox_NotHideTaskBar);
            this.tabPage_Basic.Controls.Add(this.linkLabel_PortDefault);
            this.tabPage_Basic.Controls.Add(this.numericUpDown_Port);
            this.tabPage_Basic.Controls.Add(this.label_Port);
            this.tabPage_Basic.Controls.Add(this.label1);
            this.tabPage_Basic.Controls.Add(this.checkBox_OpenGLEnabledOnTelop);
            this.tabPage_Basic.Controls.Add(this.checkBox_OpenGLEnabledOnMulti);
            this.tabPage_Basic.Controls.Add(this.checkBox_UseNewMultiScreen);
            this.tabPage_Basic.Controls.Add(this.checkBox_TopMost);
            this.tabPage_Basic.Controls.Add(this.checkBox_NotActivate);
            this.tabPage_Basic.Controls.Add(this.checkBox_NotUseCoverScreen);
            this.tabPage_Basic.Controls.Add(this.checkBox_AlwaysUpdateWhenStatup);
            this.tabPage_Basic.Controls.Add(this.label_ViewerVersion);
            this.tabPage_Basic.Controls.Add(this.label_VerLabel);
            this.tabPage_Basic.Controls.Add(this.linkLabel_LisenceKey);
            this.tabPage_Basic.Controls.Add(this.label_UploadComment);
            this.tabPage_Basic.Controls.Add(this.groupBox_DeleteConfig);
            this.tabPage_Basic.Controls.Add(this.pictureBox_SelectUploadFolder);
            this.tabPage_Basic.Controls.Add(this.textBox_UploadFolder);
            this.tabPage_Basic.Controls.Add(this.label_UploadFolder);
            this.tabPage_Basic.Controls.Add(this.pictureBox_SelectFolder);
            this.tabPage_Basic.Controls.Add(this.label_DataFolder);
            this.tabPage_Basic.Controls.Add(this.textBox_DataFolder);
            this.tabPage_Basic.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Basic.Name = "tabPage_Basic";
            this.tabPage_Basic.Size = new System.Drawing.Size(464, 338);
            this.tabPage_Basic.TabIndex = 0;
            this.tabPage_Basic.Text = "基本設定";
            // 
            // button_ChangeProxy
            // 
            this.button_ChangeProxy.Location = new System.Drawing.Point(342, 273);
            this.button_ChangeProxy.Name = "button_ChangeProxy";
            this.button_ChangeProxy.Size = new System.Drawing.Size(113, 23);
            this.button_ChangeProxy.TabIndex = 17;
            this.button_ChangeProxy.Text = "プロキシ設定....";
            this.button_ChangeProxy.UseVisualStyleBackColor = true;
            this.button_ChangeProxy.Click += new System.EventHandler(this.button_ChangeProxy_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.Color.OrangeRed;
            this.label2.Location = new System.Drawing.Point(29, 173);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(172, 12);
            this.label2.TabIndex = 20;
            this.label2.Text = "※オールインワンでの使用は要注意";
            // 
            // checkBox_UpdateViaRemovableMedia
            // 
            this.checkBox_UpdateViaRemovableMedia.AutoSize = true;
            this.checkBox_UpdateViaRemovableMedia.Location = new System.Drawing.Point(15, 158);
            this.checkBox_UpdateViaRemovableMedia.Name = "checkBox_UpdateViaRemovableMedia";
            this.checkBox_UpdateViaRemovableMedia.Size = new System.Drawing.Size(251, 16);
            this.checkBox_UpdateViaRemovableMedia.TabIndex = 10;
            this.checkBox_UpdateViaRemovableMedia.Text = "リムーバブルメディアからの自動更新を有効にする";
            this.checkBox_UpdateViaRemovableMedia.UseVisualStyleBackColor = true;
            // 
            // checkBox_NotHideTaskBar
            // 
            this.checkBox_NotHideTaskBar.AutoSize = true;
            this.checkBox_NotHideTaskBar.Location = new System.Drawing.Point(244, 132);
            this.checkBox_NotHideTaskBar.Name = "checkBox_NotHideTaskBar";
            this.checkBox_NotHideTaskBar.Size = new System.Drawing.Size(118, 16);
            this.checkBox_NotHideTaskBar.TabIndex = 9;
            this.checkBox_NotHideTaskBar.Text = "タスクバーを隠さない";
            this.checkBox_NotHideTaskBar.UseVisualStyleBackColor = true;
            // 
            // linkLabel_PortDefault
            // 
            this.linkLabel_PortDefault.AutoSize = true;
            this.linkLabel_PortDefault.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.linkLabel_PortDefault.LinkColor = System.Drawing.SystemColors.ControlText;
            this.linkLabel_PortDefault.Location = new System.Drawing.Point(378, 84);
            this.linkLabel_PortDefault.Name = "linkLabel_PortDefault";
            this.linkLabel_PortDefault.Size = new System.Drawing.Size(69, 12);
            this.linkLabel_PortDefault.TabIndex = 5;
            this.linkLabel_PortDefault.TabStop = true;
            this.linkLabel_PortDefault.Text = "(標準:11929)";
            this.linkLabel_PortDefault.VisitedLinkColor = System.Drawing.SystemColors.ControlText;
            this.linkLabel_PortDefault.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_PortDefault_LinkClicked);
            // 
            // numericUpDown_Port
            // 
            this.numericUpDown_Port.Location = new System.Drawing.Point(304, 80);
            this.numericUpDown_Port.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numericUpDown_Port.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_Port.Name = "numericUpDown_Port";
            this.numericUpDown_Port.Size = new System.Drawing.Size(68, 19);
            this.numericUpDown_Port.TabIndex = 4;
            this.numericUpDown_Port.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_Port.Value = new decimal(new int[] {
            11929,
            0,
            0,
            0});
            // 
            // label_Port
            // 
            this.label_Port.AutoSize = true;
            this.label_Port.Location = new System.Drawing.Point(242, 85);
            this.label_Port.Name = "label_Port";
            this.label_Port.Size = new System.Drawing.Size(57, 12);
            this.label_Port.TabIndex = 19;
            this.label_Port.Text = "ポート番号";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(29, 284);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(155, 12);
            this.label1.TabIndex = 18;
            this.label1.Text = "※背景の透過が無効になります";
            // 
            // checkBox_OpenGLEnabledOnTelop
            // 
            this.checkBox_OpenGLEnabledOnTelop.AutoSize = true;
            this.checkBox_OpenGLEnabledOnTelop.Location = new System.Drawing.Point(15, 265);
            this.checkBox_OpenGLEnabledOnTelop.Name = "checkBox_OpenGLEnabledOnTelop";
            this.checkBox_OpenGLEnabledOnTelop.Size = new System.Drawing.Size(212, 16);
            this.checkBox_OpenGLEnabledOnTelop.TabIndex = 14;
            this.checkBox_OpenGLEnabledOnTelop.Text = "テロップスクリーンでOpenGLを有効にする";
            this.checkBox_OpenGLEnabledOnTelop.UseVisualStyleBackColor = true;
            // 
            // checkBox_OpenGLEnabledOnMulti
            // 
            this.checkBox_OpenGLEnabledOnMulti.AutoSize = true;
            this.checkBox_OpenGLEnabledOnMulti.Location = new System.Drawing.Point(31, 220);
            this.checkBox_OpenGLEnabledOnMulti.Name = "checkBox_OpenGLEnabledOnMulti";
            this.checkBox_OpenGLEnabledOnMulti.Size = new System.Drawing.Size(240, 16);
            this.checkBox_OpenGLEnabledOnMulti.TabIndex = 12;
            this.checkBox_OpenGLEnabledOnMulti.Text = "マルチメディアスクリーンでOpenGLを有効にする";
            this.checkBox_OpenGLEnabledOnMulti.UseVisualStyleBackColor = true;
            // 
            // checkBox_UseNewMultiScreen
            // 
            this.checkBox_UseNewMultiScreen.AutoSize = true;
            this.checkBox_UseNewMultiScreen.Location = new System.Drawing.Point(15, 198);
            this.checkBox_UseNewMultiScreen.Name = "checkBox_UseNewMultiScreen";
            this.checkBox_UseNewMultiScreen.Size = new System.Drawing.Size(179, 16);
            this.checkBox_UseNewMultiScreen.TabIndex = 11;
            this.checkBox_UseNewMultiScreen.Text = "新しい方式のステージを使用する";
            this.checkBox_UseNewMultiScreen.UseVisualStyleBackColor = true;
            this.checkBox_UseNewMultiScreen.CheckedChanged += new System.EventHandler(this.checkBox_UseNewMultiScreen_CheckedChanged);
            // 
            // checkBox_TopMost
            // 
            this.checkBox_TopMost.AutoSize = true;
            this.checkBox_TopMost.Location = new System.Drawing.Point(15, 110);
            this.checkBox_TopMost.Name = "checkBox_TopMost";
            this.checkBox_TopMost.Size = new System.Drawing.Size(112, 16);
            this.checkBox_TopMost.TabIndex = 6;
            this.checkBox_TopMost.Text = "最前面表示にする";
            this.checkBox_TopMost.UseVisualStyleBackColor = true;
            // 
            // checkBox_NotActivate
            // 
            this.checkBox_NotActivate.AutoSize = true;
            this.checkBox_NotActivate.Location = new System.Drawing.Point(15, 132);
            this.checkBox_NotActivate.Name = "checkBox_NotActivate";
            this.checkBox_NotActivate.Size = new System.Drawing.Size(202, 16);
            this.checkBox_NotActivate.TabIndex = 8;
            this.checkBox_NotActivate.Text = "自動的にアクティブにならないようにする";
            this.checkBox_NotActivate.UseVisualStyleBackColor = true;
            // 
            // checkBox_NotUseCoverScreen
            // 
            this.checkBox_NotUseCoverScreen.AutoSize = true;
            this.checkBox_NotUseCoverScreen.Location = new System.Drawing.Point(244, 110);
            this.checkBox_NotUseCoverScreen.Name = "checkBox_NotUseCoverScreen";
            this.checkBox_NotUseCoverScreen.Size = new System.Drawing.Size(147, 16);
            this.checkBox_NotUseCoverScreen.TabIndex = 7;
            this.checkBox_NotUseCoverScreen.Text = "カバースクリーンを使わない";
            this.checkBox_NotUseCoverScreen.UseVisualStyleBackColor = true;
            // 
            // checkBox_AlwaysUpdateWhenStatup
            // 
            this.checkBox_AlwaysUpdateWhenStatup.AutoSize = true;
            this.checkBox_AlwaysUpdateWhenStatup.Location = new System.Drawing.Point(15, 84);
            this.checkBox_AlwaysUpdateWhenStatup.Name = "checkBox_AlwaysUpdateWhenStatup";
            this.checkBox_AlwaysUpdateWhenStatup.Size = new System.Drawing.Size(166, 16);
            this.checkBox_AlwaysUpdateWhenStatup.TabIndex = 3;
            this.checkBox_AlwaysUpdateWhenStatup.Text = "起動時に常に更新処理を行う";
            this.checkBox_AlwaysUpdateWhenStatup.UseVisualStyleBackColor = true;
            // 
            // label_ViewerVersion
            // 
            this.label_ViewerVersion.AutoSize = true;
            this.label_ViewerVersion.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label_ViewerVersion.Location = new System.Drawing.Point(211, 315);
            this.label_ViewerVersion.Name = "label_ViewerVersion";
            this.label_ViewerVersion.Size = new System.Drawing.Size(25, 12);
            this.label_ViewerVersion.TabIndex = 14;
            this.label_ViewerVersion.Text = "Ver.";
            // 
            // label_VerLabel
            // 
            this.label_VerLabel.AutoSize = true;
            this.label_VerLabel.Location = new System.Drawing.Point(8, 315);
            this.label_VerLabel.Name = "label_VerLabel";
            this.label_VerLabel.Size = new System.Drawing.Size(197, 12);
            this.label_VerLabel.TabIndex = 13;
            this.label_VerLabel.Text = "インストールされているViewerのバージョン";
            // 
            // linkLabel_LisenceKey
            // 
            this.linkLabel_LisenceKey.AutoSize = true;
            this.linkLabel_LisenceKey.Location = new System.Drawing.Point(343, 309);
            this.linkLabel_LisenceKey.Name = "linkLabel_LisenceKey";
            this.linkLabel_LisenceKey.Size = new System.Drawing.Size(112, 12);
            this.linkLabel_LisenceKey.TabIndex = 16;
            this.linkLabel_LisenceKey.TabStop = true;
            this.linkLabel_LisenceKey.Text = "ライセンスキーの入力....";
            this.linkLabel_LisenceKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LisenceKey_LinkClicked);
            // 
            // label_UploadComment
            // 
            this.label_UploadComment.Location = new System.Drawing.Point(104, 65);
            this.label_UploadComment.Name = "label_UploadComment";
            this.label_UploadComment.Size = new System.Drawing.Size(336, 16);
            this.label_UploadComment.TabIndex = 11;
            this.label_UploadComment.Text = "※ピア・トゥ・ピア環境で使用する場合は、共有設定を行ってください。";
            // 
            // groupBox_DeleteConfig
            // 
            this.groupBox_DeleteConfig.Controls.Add(this.button_DeleteConfig);
            this.groupBox_DeleteConfig.Controls.Add(this.checkBox_DeleteChannel);
            this.groupBox_DeleteConfig.Controls.Add(this.checkBox_DeleteConfig);
            this.groupBox_DeleteConfig.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox_DeleteConfig.Location = new System.Drawing.Point(342, 167);
            this.groupBox_DeleteConfig.Name = "groupBox_DeleteConfig";
            this.groupBox_DeleteConfig.Size = new System.Drawing.Size(114, 100);
            this.groupBox_DeleteConfig.TabIndex = 15;
            this.groupBox_DeleteConfig.TabStop = false;
            this.groupBox_DeleteConfig.Text = "メンテナンス";
            // 
            // button_DeleteConfig
            // 
            this.button_DeleteConfig.Enabled = false;
            this.button_DeleteConfig.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_DeleteConfig.Location = new System.Drawing.Point(10, 66);
            this.button_DeleteConfig.Name = "button_DeleteConfig";
            this.button_DeleteConfig.Size = new System.Drawing.Size(75, 23);
            this.button_DeleteConfig.TabIndex = 2;
            this.button_DeleteConfig.Text = "クリア";
            this.button_DeleteConfig.Click += new System.EventHandler(this.button_DeleteConfig_Click);
            // 
            // checkBox_DeleteChannel
            // 
            this.checkBox_DeleteChannel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBox_DeleteChannel.Location = new System.Drawing.Point(10, 36);
            this.checkBox_DeleteChannel.Name = "checkBox_DeleteChannel";
            this.checkBox_DeleteChannel.Size = new System.Drawing.Size(104, 24);
            this.checkBox_DeleteChannel.TabIndex = 1;
            this.checkBox_DeleteChannel.Text = "スケジュール情報";
            this.checkBox_DeleteChannel.CheckedChanged += new System.EventHandler(this.checkBox_DeleteChannel_CheckedChanged);
            // 
            // checkBox_DeleteConfig
            // 
            this.checkBox_DeleteConfig.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBox_DeleteConfig.Location = new System.Drawing.Point(10, 14);
            this.checkBox_DeleteConfig.Name = "checkBox_DeleteConfig";
            this.checkBox_DeleteConfig.Size = new System.Drawing.Size(104, 24);
            this.checkBox_DeleteConfig.TabIndex = 0;
            this.checkBox_DeleteConfig.Text = "Viewer情報";
            this.checkBox_DeleteConfig.CheckedChanged += new System.EventHandler(this.checkBox_DeleteConfig_CheckedChanged);
            // 
            // pictureBox_SelectUploadFolder
            // 
            this.pictureBox_SelectUploadFolder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox_SelectUploadFolder.Image = global::Ralvanex.NextScreen.NextScreenViewer.Properties.Resources.folder;
            this.pictureBox_SelectUploadFolder.Location = new System.Drawing.Point(424, 41);
            this.pictureBox_SelectUploadFolder.Name = "pictureBox_SelectUploadFolder";
            this.pictureBox_SelectUploadFolder.Size = new System.Drawing.Size(16, 16);
            this.pictureBox_SelectUploadFolder.TabIndex = 9;
            this.pictureBox_SelectUploadFolder.TabStop = false;
            this.pictureBox_SelectUploadFolder.Click += new System.EventHandler(this.pictureBox_SelectUploadFolder_Click);
            // 
            // textBox_UploadFolder
            // 
            this.textBox_UploadFolder.Location = new System.Drawing.Point(104, 41);
            this.textBox_UploadFolder.Name = "textBox_UploadFolder";
            this.textBox_UploadFolder.Size = new System.Drawing.Size(312, 19);
            this.textBox_UploadFolder.TabIndex = 2;
            // 
            // label_UploadFolder
            // 
            this.label_UploadFolder.Location = new System.Drawing.Point(8, 41);
            this.label_UploadFolder.Name = "label_UploadFolder";
            this.label_UploadFolder.Size = new System.Drawing.Size(96, 16);
            this.label_UploadFolder.TabIndex = 7;
            this.label_UploadFolder.Text = "アップロードフォルダ";
            this.label_UploadFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox_SelectFolder
            // 
            this.pictureBox_SelectFolder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox_SelectFolder.Image = global::Ralvanex.NextScreen.NextScreenViewer.Properties.Resources.folder;
            this.pictureBox_SelectFolder.Location = new System.Drawing.Point(424, 11);
            this.pictureBox_SelectFolder.Name = "pictureBox_SelectFolder";
            this.pictureBox_SelectFolder.Size = new System.Drawing.Size(16, 16);
            this.pictureBox_SelectFolder.TabIndex = 6;
            this.pictureBox_SelectFolder.TabStop = false;
            this.pictureBox_SelectFolder.Click += new System.EventHandler(this.pictureBox_SelectFolder_Click);
            // 
            // label_DataFolder
            // 
            this.label_DataFolder.Location = new System.Drawing.Point(8, 11);
            this.label_DataFolder.Name = "label_DataFolder";
            this.label_DataFolder.Size = new System.Drawing.Size(72, 16);
            this.label_DataFolder.TabIndex = 1;
            this.label_DataFolder.Text = "データフォルダ";
            this.label_DataFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBox_DataFolder
            // 
            this.textBox_DataFolder.Location = new System.Drawing.Point(104, 11);
            this.textBox_DataFolder.Name = "textBox_DataFolder";
            this.textBox_DataFolder.Size = new System.Drawing.Size(312, 19);
            this.textBox_DataFolder.TabIndex = 1;
            // 
            // tabPage_Upload
            // 
            this.tabPage_Upload.Controls.Add(this.groupBox_Upload);
            this.tabPage_Upload.Controls.Add(this.checkBox_AllInOne);
            this.tabPage_Upload.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Upload.Name = "tabPage_Upload";
            this.tabPage_Upload.Size = new System.Drawing.Size(464, 317);
            this.tabPage_Upload.TabIndex = 1;
            this.tabPage_Upload.Text = "接続先設定";
            // 
            // groupBox_Upload
            // 
            this.groupBox_Upload.Controls.Add(this.button_ConnectTest);
            this.groupBox_Upload.Controls.Add(this.textBox_UploadUserName);
            this.groupBox_Upload.Controls.Add(this.textBox_UploadPassword);
            this.groupBox_Upload.Controls.Add(this.textBox_UploadShareName);
            this.groupBox_Upload.Controls.Add(this.label_UploadPassword);
            this.groupBox_Upload.Controls.Add(this.label_UploadUser);
            this.groupBox_Upload.Controls.Add(this.label_UploadShareName);
            this.groupBox_Upload.Controls.Add(this.textBox_UploadAddress);
            this.groupBox_Upload.Controls.Add(this.label_UploadAddress);
            this.groupBox_Upload.Controls.Add(this.label_UploadSelectChannel);
            this.groupBox_Upload.Controls.Add(this.comboBox_UploadSelect);
            this.groupBox_Upload.Enabled = false;
            this.groupBox_Upload.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox_Upload.Location = new System.Drawing.Point(16, 48);
            this.groupBox_Upload.Name = "groupBox_Upload";
            this.groupBox_Upload.Size = new System.Drawing.Size(432, 224);
            this.groupBox_Upload.TabIndex = 2;
            this.groupBox_Upload.TabStop = false;
            this.groupBox_Upload.Text = "接続先";
            // 
            // button_ConnectTest
            // 
            this.button_ConnectTest.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_ConnectTest.Location = new System.Drawing.Point(344, 192);
            this.button_ConnectTest.Name = "button_ConnectTest";
            this.button_ConnectTest.Size = new System.Drawing.Size(75, 23);
            this.button_ConnectTest.TabIndex = 10;
            this.button_ConnectTest.Text = "接続テスト";
            // 
            // textBox_UploadUserName
            // 
            this.textBox_UploadUserName.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.textBox_UploadUserName.Location = new System.Drawing.Point(160, 117);
            this.textBox_UploadUserName.Name = "textBox_UploadUserName";
            this.textBox_UploadUserName.Size = new System.Drawing.Size(192, 19);
            this.textBox_UploadUserName.TabIndex = 8;
            // 
            // textBox_UploadPassword
            // 
            this.textBox_UploadPassword.Location = new System.Drawing.Point(160, 149);
            this.textBox_UploadPassword.Name = "textBox_UploadPassword";
            this.textBox_UploadPassword.PasswordChar = '*';
            this.textBox_UploadPassword.Size = new System.Drawing.Size(192, 19);
            this.textBox_UploadPassword.TabIndex = 9;
            // 
            // textBox_UploadShareName
            // 
            this.textBox_UploadShareName.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.textBox_UploadShareName.Location = new System.Drawing.Point(160, 85);
            this.textBox_UploadShareName.Name = "textBox_UploadShareName";
            this.textBox_UploadShareName.Size = new System.Drawing.Size(192, 19);
            this.textBox_UploadShareName.TabIndex = 7;
            // 
            // label_UploadPassword
            // 
            this.label_UploadPassword.Location = new System.Drawing.Point(32, 152);
            this.label_UploadPassword.Name = "label_UploadPassword";
            this.label_UploadPassword.Size = new System.Drawing.Size(64, 16);
            this.label_UploadPassword.TabIndex = 6;
            this.label_UploadPassword.Text = "パスワード";
            // 
            // label_UploadUser
            // 
            this.label_UploadUser.Location = new System.Drawing.Point(32, 120);
            this.label_UploadUser.Name = "label_UploadUser";
            this.label_UploadUser.Size = new System.Drawing.Size(72, 16);
            this.label_UploadUser.TabIndex = 5;
            this.label_UploadUser.Text = "ユーザー名";
            // 
            // label_UploadShareName
            // 
            this.label_UploadShareName.Location = new System.Drawing.Point(32, 88);
            this.label_UploadShareName.Name = "label_UploadShareName";
            this.label_UploadShareName.Size = new System.Drawing.Size(56, 16);
            this.label_UploadShareName.TabIndex = 4;
            this.label_UploadShareName.Text = "共有名";
            // 
            // textBox_UploadAddress
            // 
            this.textBox_UploadAddress.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.textBox_UploadAddress.Location = new System.Drawing.Point(160, 53);
            this.textBox_UploadAddress.Name = "textBox_UploadAddress";
            this.textBox_UploadAddress.Size = new System.Drawing.Size(192, 19);
            this.textBox_UploadAddress.TabIndex = 6;
            // 
            // label_UploadAddress
            // 
            this.label_UploadAddress.Location = new System.Drawing.Point(32, 56);
            this.label_UploadAddress.Name = "label_UploadAddress";
            this.label_UploadAddress.Size = new System.Drawing.Size(128, 16);
            this.label_UploadAddress.TabIndex = 2;
            this.label_UploadAddress.Text = "アドレス（コンピュータ名）";
            // 
            // label_UploadSelectChannel
            // 
            this.label_UploadSelectChannel.Location = new System.Drawing.Point(16, 24);
            this.label_UploadSelectChannel.Name = "label_UploadSelectChannel";
            this.label_UploadSelectChannel.Size = new System.Drawing.Size(112, 16);
            this.label_UploadSelectChannel.TabIndex = 1;
            this.label_UploadSelectChannel.Text = "接続先の選択";
            // 
            // comboBox_UploadSelect
            // 
            this.comboBox_UploadSelect.Location = new System.Drawing.Point(128, 19);
            this.comboBox_UploadSelect.Name = "comboBox_UploadSelect";
            this.comboBox_UploadSelect.Size = new System.Drawing.Size(184, 20);
            this.comboBox_UploadSelect.TabIndex = 5;
            // 
            // checkBox_AllInOne
            // 
            this.checkBox_AllInOne.Checked = true;
            this.checkBox_AllInOne.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_AllInOne.Enabled = false;
            this.checkBox_AllInOne.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBox_AllInOne.Location = new System.Drawing.Point(8, 16);
            this.checkBox_AllInOne.Name = "checkBox_AllInOne";
            this.checkBox_AllInOne.Size = new System.Drawing.Size(104, 24);
            this.checkBox_AllInOne.TabIndex = 1;
            this.checkBox_AllInOne.Text = "オールインワン";
            this.checkBox_AllInOne.CheckedChanged += new System.EventHandler(this.checkBox_AllInOne_CheckedChanged);
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.Description = "データフォルダを選択してください。";
            // 
            // checkBox_NotUsePreloadStage
            // 
            this.checkBox_NotUsePreloadStage.AutoSize = true;
            this.checkBox_NotUsePreloadStage.Location = new System.Drawing.Point(31, 238);
            this.checkBox_NotUsePreloadStage.Name = "checkBox_NotUsePreloadStage";
            this.checkBox_NotUsePreloadStage.Size = new System.Drawing.Size(177, 16);
            this.checkBox_NotUsePreloadStage.TabIndex = 13;
            this.checkBox_NotUsePreloadStage.Text = "ステージのプリロードを無効にする";
            this.checkBox_NotUsePreloadStage.UseVisualStyleBackColor = true;
            // 
            // ViewerConfig
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(472, 412);
            this.Controls.Add(this.tabControl_Config);
            this.Controls.Add(this.panel_Button);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ViewerConfig";
            this.Text = "設定";
            this.Load += new System.EventHandler(this.ConfigWindow_Load);
            this.panel_Button.ResumeLayout(false);
            this.tabControl_Config.ResumeLayout(false);
            this.tabPage_Basic.ResumeLayout(false);
            this.tabPage_Basic.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Port)).EndInit();
            this.groupBox_DeleteConfig.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_SelectUploadFolder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_SelectFolder)).EndInit();
            this.tabPage_Upload.ResumeLayout(false);
            this.groupBox_Upload.ResumeLayout(false);
            this.groupBox_Upload.PerformLayout();
            this.ResumeLayout(false);

	    }
	    #endregion

    }
}
