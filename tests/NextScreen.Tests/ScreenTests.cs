/*
 * Builds screens the way the viewer does and checks their timing, files and pixels by polling
 * private fields such as contentsIndex, webTrans and thread. MultiScreen is fed Contents entries
 * and driven by sync, Start and Stop. WebScreen is checked inside a viewer stage, the viewer's
 * cover screen is shown and hidden, NsDrawImage's fade frames are drawn into an 8 × 8 bitmap, and
 * TimerWait is checked last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AxSHDocVw;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenViewer;
using Ralvanex.Stubs;
using Xunit;
using Screen = Ralvanex.NextScreen.NextScreenViewer.Screen;

public class ScreenTests
{
	/// <summary>
	/// Writes a 32 × 24 PNG filled with one colour into the program folder and returns its path, so
	/// that sampled pixels have a known colour.
	/// </summary>
	static string Image(string name, Color color)
	{
		string path = Path.Combine(TestSupport.ProgramFolder, name);
		using (Bitmap bitmap = new Bitmap(32, 24))
		{
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(color);
			}
			bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
		}
		return path;
	}

	static Contents Entry(string type, string uri, double show, string transIn = "", string transOut = "")
	{
		Contents c = new Contents();
		c.type = type;
		c.uri = uri;
		c.showTime = show;
		c.transInType = transIn;
		c.transOutType = transOut;
		// A transition lasts 0.4 s when its type is named and 0 when it is left empty.
		c.transInTime = transIn == "" ? 0 : 0.4;
		c.transOutTime = transOut == "" ? 0 : 0.4;
		return c;
	}

	/// <summary>As NsViewer's CreateMultiScreen makes and feeds it.</summary>
	static MultiScreen Multi(params Contents[] contents)
	{
		MultiScreen screen = new MultiScreen();
		screen.Contents = contents;
		screen.SetScreenPosition(20, 20);
		screen.SetScreenSize(400, 300);
		screen.SetVRefresh(NsViewer.GetVRefresh());
		screen.Log = new NsLog(Path.Combine(TestSupport.ProgramFolder, "screen.log"), 30);
		// Reading Handle makes WinForms create the screen's window before it is shown.
		IntPtr handle = screen.Handle;
		return screen;
	}

	static int Index(NsScreen screen)
	{
		return TestSupport.Get<int>(screen, "contentsIndex");
	}

	[Fact]
	public void MultiScreenPausesForSyncThenPlaysEachEntryInTurnAndAgainUntilStopped()
	{
		// AxStandIn reports playing for 400 ms, so the movie and flash entries end well inside the
		// 15 s wait. The field is static, so it stays 400 for the rest of the run.
		AxStandIn.PlayMilliseconds = 400;
		string web = Path.Combine(TestSupport.ProgramFolder, "page.html");
		File.WriteAllText(web, "<html></html>");
		MultiScreen screen = Multi(
			Entry("image", Image("red.png", Color.Red), 0.8, "FadeIn", "FadeOut"),
			Entry("image", Image("blue.png", Color.Blue), 0.8),
			Entry("movie", "clip.wmv", 1),
			Entry("flash", "clip.swf", 1),
			Entry("web", web, 0.5));
		screen.sync = true;
		screen.Show();
		screen.Start();
		Assert.True(TestSupport.WaitFor(() => screen.status == "paused", 3000));
		Assert.Equal(0, Index(screen));

		screen.sync = false;
		// The poll records each new contentsIndex. The change that makes two entries seen
		// (blue.png) stamps blueSince, and 300 ms later one screen pixel near the bottom-right of
		// the 400 × 300 client area is copied. Seven indices prove one full pass of 0 to 4 and a
		// restart.
		List<int> seen = new List<int> { 0 };
		Color blue = Color.Empty;
		int blueSince = 0;
		bool played = TestSupport.WaitFor(() =>
		{
			int i = Index(screen);
			if (i != seen[seen.Count - 1])
			{
				seen.Add(i);
				blueSince = seen.Count == 2 ? Environment.TickCount : blueSince;
			}
			if (seen.Count == 2 && blue.IsEmpty && Environment.TickCount - blueSince > 300)
			{
				using (Bitmap shot = new Bitmap(1, 1))
				using (Graphics g = Graphics.FromImage(shot))
				{
					g.CopyFromScreen(screen.PointToScreen(new Point(390, 290)), Point.Empty, new Size(1, 1));
					blue = shot.GetPixel(0, 0);
				}
			}
			return seen.Count >= 7;
		}, 15000);
		Assert.True(played, string.Join(",", seen));
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 0, 1 }, seen.GetRange(0, 7));
		Assert.Equal("playing", screen.status);
		// The blue entry has no transition, so a high blue channel and a low red one show it was
		// drawn across the client area.
		Assert.True(blue.B > 200 && blue.R < 50, blue.ToString());

		screen.Stop();
		Assert.Equal("stopped", screen.status);
		int at = Index(screen);
		// Waits 1.5 s, and the index must not move after Stop.
		TestSupport.WaitFor(() => false, 1500);
		Assert.Equal(at, Index(screen));
		screen.Close();
	}

	[Fact]
	public void PlaybackErrorIsLoggedAsItEndsTheScreensThread()
	{
		MultiScreen screen = Multi(Entry("web", "http://[bad", 1));
		screen.Show();
		screen.Start();
		System.Threading.Thread worker = TestSupport.Get<System.Threading.Thread>(screen, "thread");
		Assert.True(TestSupport.WaitFor(() => !worker.IsAlive, 3000));
		Assert.Contains("マルチスクリーンの再生でエラーが発生したため、再生を停止しました。Invalid URI",
			File.ReadAllText(Path.Combine(TestSupport.ProgramFolder, "screen.log")));
		screen.Close();
	}

	[Fact]
	public void WebEntryWithTransitionOpensItsWrittenPageAndDeletesItAfterwards()
	{
		string page = Path.Combine(TestSupport.ProgramFolder, "page.html");
		File.WriteAllText(page, "<html></html>");
		MultiScreen screen = Multi(Entry("web", page, 0.6, "FadeIn", "FadeOut"), Entry("web", page, 0.6), Entry("image", Image("red.png", Color.Red), 5));
		screen.Show();
		screen.Start();

		// The page is written just after webTrans is set.
		Assert.True(TestSupport.WaitFor(() => { WebTransition t = TestSupport.Get<WebTransition>(screen, "webTrans"); return t != null && t.TransFilePath != null; }, 3000));
		WebTransition first = TestSupport.Get<WebTransition>(screen, "webTrans");
		Assert.True(first.IsInitialized);
		string html = File.ReadAllText(first.TransFilePath);
		Assert.Contains("Page-Enter", html);
		Assert.Contains("Page-Exit", html);
		Assert.Contains(new Uri(page).AbsoluteUri, html);

		// Moving to entry 1 deletes the first transition page and leaves webTrans uninitialized.
		Assert.True(TestSupport.WaitFor(() => Index(screen) == 1, 3000));
		Assert.False(File.Exists(first.TransFilePath));
		Assert.False(TestSupport.Get<WebTransition>(screen, "webTrans").IsInitialized);
		screen.Stop();

		// The address that the browser is given for each entry.
		Assert.Equal(new Uri(page).AbsoluteUri, TestSupport.Call(screen, "GetUri"));
		TestSupport.Set(screen, "contentsIndex", 0);
		string withTransition = (string)TestSupport.Call(screen, "GetUri");
		WebTransition second = TestSupport.Get<WebTransition>(screen, "webTrans");
		Assert.Equal(new Uri(second.TransFilePath).AbsoluteUri, withTransition);
		second.DeleteFile();
		screen.Close();
	}

	[Fact]
	public void WebScreenOfAStageOpensTheProgramFoldersPageOnce()
	{
		TestSupport.ResetProgramFolder();
		TestSupport.Call(typeof(NsViewer), "CheckConfig");
		NsViewer viewer = TestSupport.Viewer();
		string stageFile = Path.Combine(TestSupport.Get<string>(viewer, "dataDirectory"), "stage", "web.xml");
		File.WriteAllText(stageFile, "<NextScreen><stage width=\"640\" height=\"480\"><layout>"
			+ "<screen id=\"w\" type=\"web\" x-position=\"10\" y-position=\"20\" z-index=\"1\" width=\"200\" height=\"100\" /></layout>"
			+ "<contents><screen id=\"w\"><object type=\"web\" uri=\"web\\a.html\" /></screen></contents></stage></NextScreen>");
		// The stage has one web screen at (10, 20) with a size of 200 × 100, placed relative to
		// the viewer's top-left corner.
		TestSupport.Set(viewer, "currentStageFile", stageFile);
		IntPtr handle = viewer.Handle;

		TestSupport.Call(viewer, "InitializeScreen");
		TestSupport.Call(viewer, "StartScreen");

		Screen[] screens = TestSupport.Get<Screen[]>(viewer, "screen");
		WebScreen web = Assert.IsType<WebScreen>(screens[0].NvHandle);
		Assert.True(web.Visible);
		Assert.Equal(new Rectangle(viewer.Left + 10, viewer.Top + 20, 200, 100), web.Bounds);
		Assert.Equal(FormBorderStyle.None, web.FormBorderStyle);
		AxWebBrowser browser = TestSupport.Get<AxWebBrowser>(web, "axWebBrowser");
		Assert.True(TestSupport.WaitFor(() => browser.LocationURL != null, 2000));
		// The browser opens NextScreenWeb.html in the startup folder rather than the entry's
		// web\a.html.
		Assert.Equal(Application.StartupPath + "\\NextScreenWeb.html", browser.LocationURL);

		// Clears LocationURL through its backing field. Staying null 500 ms later shows that the
		// page is not opened a second time.
		TestSupport.Set(browser, "<LocationURL>k__BackingField", null);
		TestSupport.WaitFor(() => false, 500);
		Assert.Null(browser.LocationURL);
		web.Stop();
		web.Close();
	}

	[Fact]
	public void CoverScreenCoversTheScreenAndHidesAgain()
	{
		NsViewer viewer = TestSupport.Viewer();
		CoverScreen cover = new CoverScreen("");
		TestSupport.Set(viewer, "coverScreen", cover);

		TestSupport.Call(viewer, "ShowCoverScreen");
		Assert.True(cover.Visible);
		Assert.True(cover.TopMost);
		// The cover spans SystemInformation.VirtualScreen, the bounds of all monitors together.
		Assert.Equal(SystemInformation.VirtualScreen, cover.Bounds);
		Assert.Equal(FormBorderStyle.None, cover.FormBorderStyle);

		TestSupport.Call(viewer, "HideCoverScreen");
		Assert.False(cover.Visible);
		cover.Close();
	}

	[Fact]
	public void FadeFramesAtStartMiddleAndEndUnknownTransitionDrawsNoneAndRepaintRunsBesideDrawing()
	{
		string red = Image("red.png", Color.Red);
		string blue = Image("blue.png", Color.Blue);
		using (Bitmap target = new Bitmap(8, 8))
		using (Graphics g = Graphics.FromImage(target))
		{
			NsDrawImage image = new NsDrawImage(null);
			// Traced through the waits, the first draw is mostly red, 0.5 s later red and blue are
			// mixed, about 1.2 s in the target is pure blue, about 2.2 s in the blue is fading,
			// and after about 2.7 s DoDraw returns false.
			image.Init(red, blue, "", NsDrawImage.TransInTypes.FadeIn, NsDrawImage.TransOutTypes.FadeOut, 1, 0.5, 1, g, new Rectangle(0, 0, 8, 8));
			Assert.True(image.DoDraw(false));
			Color start = target.GetPixel(4, 4);
			Assert.True(start.R > 200 && start.B < 60, start.ToString());
			TestSupport.WaitFor(() => false, 500);
			image.DoDraw(false);
			Color middle = target.GetPixel(4, 4);
			Assert.True(middle.R > 70 && middle.R < 190 && middle.B > 70 && middle.B < 190, middle.ToString());
			TestSupport.WaitFor(() => false, 700);
			image.DoDraw(false);
			Assert.Equal(Color.Blue.ToArgb(), target.GetPixel(4, 4).ToArgb());
			TestSupport.WaitFor(() => false, 1000);
			image.DoDraw(false);
			Color fadingOut = target.GetPixel(4, 4);
			Assert.True(fadingOut.B < 150, fadingOut.ToString());
			TestSupport.WaitFor(() => false, 500);
			Assert.False(image.DoDraw(false));

			// With unknown transition types, blue is drawn at once without a fade, and DoDraw
			// returns false once 0.4 s have passed.
			image.Init(red, blue, "", (NsDrawImage.TransInTypes)9999, (NsDrawImage.TransOutTypes)9999, 1, 0.3, 1, g, new Rectangle(0, 0, 8, 8));
			image.DoDraw(false);
			Assert.Equal(Color.Blue.ToArgb(), target.GetPixel(4, 4).ToArgb());
			TestSupport.WaitFor(() => false, 400);
			Assert.False(image.DoDraw(false));

			// The screen's thread draws each frame while the window thread repaints (Paint).
			image.Init(red, blue, "", NsDrawImage.TransInTypes.FadeIn, NsDrawImage.TransOutTypes.FadeOut, 1, 1, 1, g, new Rectangle(0, 0, 8, 8));
			Exception error = null;
			System.Threading.Thread screenThread = new System.Threading.Thread(() =>
			{
				try
				{
					for (int i = 0; i < 300; i++)
					{
						image.DoDraw(false);
					}
				}
				catch (Exception ex)
				{
					error = ex;
				}
			});
			screenThread.Start();
			while (screenThread.IsAlive)
			{
				image.DoDraw(true);
			}
			Assert.Null(error);
		}
	}

	[Fact]
	public void TimerWaitEndsAfterItsTicks()
	{
		TimerWait wait = new TimerWait();
		wait.WaitTick = 200;
		// The wait is on right after WaitTick is set to 200 and has ended after 250 ms.
		Assert.True(wait.IsWaitting());
		TestSupport.WaitFor(() => false, 250);
		Assert.False(wait.IsWaitting());
	}
}
