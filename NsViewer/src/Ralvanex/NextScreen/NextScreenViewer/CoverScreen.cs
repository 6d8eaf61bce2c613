/*
 * A borderless, topmost black form sized to the whole virtual screen, showing optional centered
 * white text; DebugWindow is an empty form type.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	/// <summary>
	/// ステージの切り替えを隠す、仮想画面全体を覆う黒いウインドウ
	/// </summary>
	public class CoverScreen : Form
	{
		private readonly string text;

		public CoverScreen(string text)
		{
			this.text = text;
			this.FormBorderStyle = FormBorderStyle.None;
			this.BackColor = Color.Black;
			this.ForeColor = Color.White;
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.StartPosition = FormStartPosition.Manual;
			// VirtualScreen spans all monitors, so one window covers every display, including
			// those at negative coordinates.
			this.Bounds = SystemInformation.VirtualScreen;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!string.IsNullOrEmpty(text))
			{
				TextRenderer.DrawText(e.Graphics, text, this.Font, this.ClientRectangle, this.ForeColor,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
		}
	}

	public class DebugWindow : Form
	{
	}
}
