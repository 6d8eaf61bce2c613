/*
 * Hosts an ActiveX web browser that fills the form. When ScreenManager runs with screenManagerFlag
 * false, it navigates to NextScreenWeb.html in the application's startup folder.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AxSHDocVw;
using Ralvanex.NextScreen;
using Ralvanex.Utilites;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	public class WebScreen : NsScreen
	{
		private AxSHDocVw.AxWebBrowser axWebBrowser;

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		protected override void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WebScreen));
			this.axWebBrowser = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// axWebBrowser
			// 
			this.axWebBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.axWebBrowser.Enabled = true;
			this.axWebBrowser.Location = new System.Drawing.Point(0, 0);
			this.axWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser.OcxState")));
			this.axWebBrowser.Size = new System.Drawing.Size(300, 300);
			this.axWebBrowser.TabIndex = 0;
			// 
			// WebScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Controls.Add(this.axWebBrowser);
			this.Name = "WebScreen";
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
			this.ResumeLayout(false);

		}

		public WebScreen()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		protected override void ScreenManager(object sender, EventArgs e)
		{
			if (screenManagerFlag)
			{
				return;
			}
			string applicationDirectory = System.Windows.Forms.Application.StartupPath;
			string strURL = applicationDirectory + "\\NextScreenWeb.html";
			// The optional Navigate2 arguments are all null references, passed by ref because the
			// control's signature takes them that way.
			object flags = null;
			object target = null;
			object postData = null;
			object packageFile = strURL;
			this.axWebBrowser.Navigate2 (ref packageFile, ref postData, ref postData, ref target, ref flags);
		}
	}
}
