/*
 * Renders still-image playback with cross-fades. Init loads the previous, current and next images
 * and records the timing and the drawing target. Each DoDraw composes a frame for the time elapsed
 * since Init in an off-screen bitmap, then copies it to the target Graphics. Playback has three
 * phases: a fade in from the previous image over inTime, the image alone for showTime, then a fade
 * toward the next image over outTime.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using Ralvanex.NextScreen.NextScreenViewer;
using Ralvanex.Utilites;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// 静止画像を、前の画像からの入りと次の画像への出の切り替え効果を付けて描く。
	/// DoDraw はその時刻のフレームを描く。スクリーンのスレッドと再描画 (UI スレッド) が
	/// 同じものを使うので、Init と DoDraw は一度に一つずつ動く。
	/// </summary>
	public class NsDrawImage
	{
		public enum TransInTypes
		{
			FadeIn,
		}

		public enum TransOutTypes
		{
			FadeOut,
		}

		private readonly NsLog log;
		private Image prevImage;
		private Image image;
		private Image nextImage;
		private double inTime;
		private double showTime;
		private double outTime;
		private Graphics graphics;
		private Rectangle area;
		private int startTick;
		private Bitmap frame;

		/// <summary>
		/// フレームを Graphics.DrawImage ではなく gdi32 の BitBlt で画面に写す
		/// </summary>
		public bool UseBitBlt;

		public NsDrawImage(NsLog log)
		{
			this.log = log;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Init(string prevFile, string file, string nextFile, TransInTypes inType, TransOutTypes outType,
			double inTime, double showTime, double outTime, Graphics g, Rectangle area)
		{
			this.prevImage = Load(prevFile);
			this.image = Load(file);
			this.nextImage = Load(nextFile);
			// An undefined transition type sets that fade time to zero, so its phase is skipped.
			this.inTime = Enum.IsDefined(typeof(TransInTypes), inType) ? inTime : 0;
			this.outTime = Enum.IsDefined(typeof(TransOutTypes), outType) ? outTime : 0;
			this.showTime = showTime;
			this.graphics = g;
			this.area = area;
			// TickCount is signed and wraps, but the subtraction in DoDraw still gives the right
			// difference.
			this.startTick = Environment.TickCount;
		}

		public void Init(string file, double showTime, Graphics g, Rectangle area)
		{
			// 9999 is not a defined member of either enum, so both fade times become zero, and no
			// previous or next file is loaded. The image is simply shown for showTime.
			Init("", file, "", (TransInTypes)9999, (TransOutTypes)9999, 0, showTime, 0, g, area);
		}

		private Image Load(string file)
		{
			if (string.IsNullOrEmpty(file))
			{
				return null;
			}
			try
			{
				using (FileStream fs = File.OpenRead(file))
				using (Image loaded = Image.FromStream(fs))
				{
					// Copying into a new Bitmap lets the file close. A load failure is logged and
					// yields null, which is drawn as black.
					return new Bitmap(loaded);
				}
			}
			catch (Exception ex)
			{
				if (log != null)
				{
					log.Write(NsLog.Types.Error, "画像 \"" + file + "\" を読み込めません。" + ex.Message);
				}
				return null;
			}
		}

		/// <summary>
		/// 今のフレームを描く。redraw なら今のフレームを描き直す。時間が過ぎたら false。
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public bool DoDraw(bool redraw)
		{
			double elapsed = (Environment.TickCount - startTick) / 1000.0;
			// A redraw reuses the last composed frame; the first call always composes one because
			// frame is null.
			if (!redraw || frame == null)
			{
				Bitmap next = new Bitmap(Math.Max(1, area.Width), Math.Max(1, area.Height));
				using (Graphics g = Graphics.FromImage(next))
				{
					g.Clear(Color.Black);
					// With inTime 1, showTime 5 and outTime 1: at elapsed 0.5 the image is blended
					// at half opacity over the previous one, at 3.0 the image is drawn alone, and
					// at 6.5 it is blended halfway toward the next image.
					if (elapsed < inTime)
					{
						Blend(g, prevImage, image, elapsed / inTime);
					}
					else if (outTime > 0 && elapsed > inTime + showTime)
					{
						// Min caps the rate at 1 once elapsed passes the total, so the next image
						// stays fully drawn.
						Blend(g, image, nextImage, Math.Min(1, (elapsed - inTime - showTime) / outTime));
					}
					else
					{
						Blend(g, image, null, 0);
					}
				}
				if (frame != null)
				{
					frame.Dispose();
				}
				frame = next;
			}
			Present();
			// This returns false once elapsed exceeds the sum, which is after 7 seconds in the
			// example above; the frame is still drawn on that call.
			return elapsed <= inTime + showTime + outTime;
		}

		/// <summary>
		/// from の上に to を rate (0..1) の不透明度で重ねる。画像が無い所は黒。
		/// </summary>
		private void Blend(Graphics g, Image from, Image to, double rate)
		{
			Rectangle rect = new Rectangle(0, 0, area.Width, area.Height);
			if (from != null)
			{
				g.DrawImage(from, rect);
			}
			// At rate 0 only from is drawn, which is the case outside both fades.
			if (rate <= 0)
			{
				return;
			}
			if (to != null)
			{
				DrawWithAlpha(g, to, rect, rate);
				return;
			}
			// With no target image the fade goes toward black, so a missing next image fades out
			// to black.
			using (SolidBrush black = new SolidBrush(Color.FromArgb((int)(rate * 255), Color.Black)))
			{
				g.FillRectangle(black, rect);
			}
		}

		private static void DrawWithAlpha(Graphics g, Image img, Rectangle rect, double alpha)
		{
			ColorMatrix matrix = new ColorMatrix();
			// Matrix33 scales the alpha channel, so alpha 0.25 draws the image at a quarter of its
			// opacity.
			matrix.Matrix33 = (float)alpha;
			using (ImageAttributes attributes = new ImageAttributes())
			{
				attributes.SetColorMatrix(matrix);
				g.DrawImage(img, rect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attributes);
			}
		}

		private void Present()
		{
			if (!UseBitBlt)
			{
				graphics.DrawImage(frame, area);
				return;
			}
			IntPtr hdc = graphics.GetHdc();
			IntPtr memDc = WinGDI.CreateCompatibleDC(hdc);
			// GetHbitmap makes a new GDI bitmap on each call, and it is deleted below after the
			// copy.
			IntPtr hBitmap = frame.GetHbitmap();
			IntPtr old = WinGDI.SelectObject(memDc, hBitmap);
			WinGDI.BitBlt(hdc, area.X, area.Y, area.Width, area.Height, memDc, 0, 0, WinGDI.SRCCOPY);
			// The original bitmap is selected back before the delete, because GDI does not delete
			// a bitmap that is still selected into a DC.
			WinGDI.SelectObject(memDc, old);
			WinGDI.DeleteObject(hBitmap);
			WinGDI.DeleteDC(memDc);
			// The HDC is released last, because the Graphics cannot be used while its HDC is held.
			graphics.ReleaseHdc(hdc);
		}
	}
}
