/*
 * Shows a small borderless, topmost form that is hidden from the taskbar. On Load its background
 * bitmap from the form's resources goes to LayeredWindow, and a one-second timer keeps re-applying
 * TopMost until the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ralvanex.Utilites;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	public class DemoScreen : System.Windows.Forms.Form
	{
		private Ralvanex.Utilites.LayeredWindow layeredWindow;

		protected override CreateParams CreateParams
		{
			get
			{
				// An extended style bit is added only while useLayeredWindowFlag is true.
				// CreateParams is read when the window handle is created, so changing the flag
				// later does not affect an existing window.
				CreateParams cp = base.CreateParams;
				if (this.useLayeredWindowFlag)
				{
					cp.ExStyle |= 0x00080000;
				}
				return cp;
			}
		}

		private bool useLayeredWindowFlag = true;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timer1;

		public DemoScreen()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		private void DemoScreen_Load(object sender, System.EventArgs e)
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DemoScreen));
			Bitmap bm = (Bitmap)resources.GetObject("$this.BackgroundImage");

			// The bitmap passed here is the same resource that InitializeComponent set as
			// BackgroundImage.
			this.layeredWindow = new LayeredWindow(this, bm);
			this.layeredWindow.SelectBitmap();

			this.timer1.Interval = 1000;
			this.timer1.Start();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Runs every 1000 ms from Load until FormClosing stops the timer, so TopMost is
			// re-applied each second.
			this.TopMost = true;
		}

		private void DemoScreen_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			timer1.Stop();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DemoScreen));
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// DemoScreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(280, 40);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DemoScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DemoScreen_FormClosing);
			this.Load += new System.EventHandler(this.DemoScreen_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
