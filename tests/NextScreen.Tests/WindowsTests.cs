/*
 * Exercises the viewer's Windows API wrappers and the demo screen. Calls through WinUser are
 * checked against fixed results. The process's native standard output is sent to a file with libc
 * calls, so the shutdown and reboot commands can be checked by the line printed for each
 * ExitWindowsEx call.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ralvanex.NextScreen.NextScreenViewer;
using Ralvanex.Utilites;
using Xunit;

/// <summary>
/// The Windows wrappers, run against the stand-in library (libwinstub.so) that Mono loads for
/// user32, gdi32 and advapi32.
/// </summary>
public class WindowsTests
{
	[DllImport("libc")]
	static extern int dup(int fd);

	[DllImport("libc")]
	static extern int dup2(int from, int to);

	[DllImport("libc")]
	static extern int open(string path, int flags, int mode);

	[DllImport("libc")]
	static extern int close(int fd);

	/// <summary>Runs action with the process's native standard output sent to a file; returns it.</summary>
	static string NativeOutput(Action action)
	{
		string file = Path.Combine(TestSupport.ProgramFolder, "stdout.txt");
		// Keeps a copy of descriptor 1 so standard output can be put back after the action.
		int saved = dup(1);
		// The permission mode is given as the string 644 and parsed in base 8.
		int fd = open(file, 0x241, Convert.ToInt32("644", 8));
		// Descriptor 1 now refers to the file; the descriptor from open is then closed because
		// descriptor 1 keeps the file open.
		dup2(fd, 1);
		close(fd);
		try
		{
			action();
		}
		finally
		{
			// Standard output is restored in finally, so an action that throws does not leave
			// output redirected.
			dup2(saved, 1);
			close(saved);
		}
		return File.ReadAllText(file);
	}

	[Fact]
	public void CallsTheViewerMakesAtStartAndInDisposeReachTheStandIn()
	{
		WinUser.HookProc proc = (code, w, l) => WinUser.CallNextHookEx(IntPtr.Zero, code, w, l);
		// Installs a keyboard hook on the current thread and expects a non-zero handle back; the
		// handle is released after HideTaskBar runs.
		IntPtr hook = WinUser.SetWindowsHookEx(WinUser.HookType.WH_KEYBOARD, proc, IntPtr.Zero, (uint)AppDomain.GetCurrentThreadId());
		Assert.NotEqual(IntPtr.Zero, hook);
		WinUser.HideTaskBar();
		Assert.True(WinUser.UnhookWindowsHookEx(hook));
		WinUser.ShowTaskBar();
		Assert.Equal(IntPtr.Zero, WinUser.FindWindow("#32770", "Microsoft Visual C++ Runtime Library"));
		Assert.True(WinUser.SetForegroundWindow(new IntPtr(1)));
		IntPtr pid;
		WinUser.GetWindowThreadProcessId(new IntPtr(1), out pid);
		Assert.Equal(0, pid.ToInt32());
		using (Form form = new Form())
		{
			// SetWindowLongPtr on a real form's handle is expected to return zero.
			Assert.Equal(IntPtr.Zero, WinUser.SetWindowLongPtr(new HandleRef(form, form.Handle), -8, new IntPtr(1)));
		}
	}

	[Fact]
	public void VRefreshIsTheDisplaysRefreshRate()
	{
		Assert.Equal(60, NsViewer.GetVRefresh());
	}

	[Fact]
	public void DemoScreenOpensDrawsItsBadgeAndStaysOnTop()
	{
		using (DemoScreen demo = new DemoScreen())
		{
			demo.Show();
			demo.TopMost = false;
			// The demo screen turns TopMost back on by itself after it is cleared, within 2000 ms.
			Assert.True(TestSupport.WaitFor(() => demo.TopMost, 2000));
			Assert.True(demo.Visible);
			Assert.NotNull(demo.BackgroundImage);
			Assert.NotNull(TestSupport.Get<LayeredWindow>(demo, "layeredWindow"));
			demo.Close();
		}
	}

	[Fact]
	public void ShutdownAndRebootCommandsAskWindowsWithTheirFlags()
	{
		TestSupport.ResetProgramFolder();
		TestSupport.Call(typeof(NsViewer), "CheckConfig");
		NsViewer viewer = TestSupport.Viewer();
		string answer = null;
		// Each command's ExitWindowsEx flags are read from the redirected output, and its reply
		// string is checked as well.
		Assert.Equal("ExitWindowsEx(0xc, 0x0)\n", NativeOutput(() => answer = viewer.DoCommand("shutdown")));
		Assert.Equal("OK. System shutdown....", answer);
		Assert.Equal("ExitWindowsEx(0x6, 0x0)\n", NativeOutput(() => answer = viewer.DoCommand("reboot")));
		Assert.Equal("OK. System reboot....", answer);
	}
}
