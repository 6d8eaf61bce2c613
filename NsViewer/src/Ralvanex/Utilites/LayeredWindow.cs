/*
 * Draws a bitmap, with its own alpha per pixel, onto a layered form's window through
 * UpdateLayeredWindow. The window keeps the form's position and takes the bitmap's size. The
 * constructor only stores the form and bitmap. SelectBitmap does all the work on each call: it
 * puts a GDI copy of the bitmap into a memory DC and releases the DCs and bitmap it made before
 * returning.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Ralvanex.Utilites
{
	/// <summary>
	/// WS_EX_LAYERED のフォームをビットマップのピクセル毎のアルファで描く
	/// </summary>
	public class LayeredWindow
	{
		[StructLayout(LayoutKind.Sequential)]
		private struct POINT
		{
			public int X;
			public int Y;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct SIZE
		{
			public int Width;
			public int Height;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct BLENDFUNCTION
		{
			public byte BlendOp;
			public byte BlendFlags;
			public byte SourceConstantAlpha;
			public byte AlphaFormat;
		}

		private const byte AC_SRC_OVER = 0x00;
		private const byte AC_SRC_ALPHA = 0x01;
		private const int ULW_ALPHA = 0x00000002;

		[DllImport("user32.dll")]
		private static extern bool UpdateLayeredWindow(IntPtr hWnd, IntPtr hdcDst, ref POINT pptDst, ref SIZE psize,
			IntPtr hdcSrc, ref POINT pptSrc, int crKey, ref BLENDFUNCTION pblend, int flags);

		private readonly Form form;
		private readonly Bitmap bitmap;

		public LayeredWindow(Form form, Bitmap bitmap)
		{
			this.form = form;
			this.bitmap = bitmap;
		}

		public void SelectBitmap()
		{
			IntPtr screenDc = WinUser.GetDC(IntPtr.Zero);
			IntPtr memDc = WinGDI.CreateCompatibleDC(screenDc);
			// GetHbitmap makes a GDI bitmap that this method owns, so finally deletes it, and
			// Color.FromArgb(0) is the background it is given.
			IntPtr hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
			IntPtr oldBitmap = WinGDI.SelectObject(memDc, hBitmap);
			try
			{
				POINT topPos = new POINT();
				topPos.X = form.Left;
				topPos.Y = form.Top;
				POINT srcPos = new POINT();
				SIZE size = new SIZE();
				size.Width = bitmap.Width;
				size.Height = bitmap.Height;
				BLENDFUNCTION blend = new BLENDFUNCTION();
				blend.BlendOp = AC_SRC_OVER;
				blend.SourceConstantAlpha = 255;
				// With AC_SRC_ALPHA and a constant alpha of 255, each pixel's own alpha is used
				// unscaled. crKey is ignored because ULW_ALPHA is passed without ULW_COLORKEY.
				blend.AlphaFormat = AC_SRC_ALPHA;
				UpdateLayeredWindow(form.Handle, screenDc, ref topPos, ref size, memDc, ref srcPos, 0, ref blend, ULW_ALPHA);
			}
			finally
			{
				WinUser.ReleaseDC(IntPtr.Zero, screenDc);
				// The old bitmap goes back into memDc before hBitmap is deleted, since GDI does
				// not free a bitmap that is still selected into a DC.
				WinGDI.SelectObject(memDc, oldBitmap);
				WinGDI.DeleteObject(hBitmap);
				WinGDI.DeleteDC(memDc);
			}
		}
	}
}
