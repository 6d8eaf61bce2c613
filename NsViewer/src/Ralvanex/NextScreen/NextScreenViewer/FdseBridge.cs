/*
 * Launches the external screen programs under the Fdse\x86 folder and talks to them only through
 * command-line runs. Each instance fixes the screen type and the argument string at construction.
 * ExecuteScreen starts the long-running screen. Each SendCommandToScreen starts another run of the
 * same program with the same arguments plus -c and the command name, and reads its standard
 * output. GetFdseExecPath maps a screen type to its program file, and QuitFdseScreen and the
 * startup check use it too.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	/// <summary>
	/// Fdse エンジンのスクリーンプログラムを起動し、コマンドを送る。
	/// コマンドはプログラムを "-c コマンド" 付きで実行し、その出力の最後の行 (結果コード、"0" で成功) を読む。
	/// </summary>
	public class FdseBridge
	{
		public enum ScreenTypes
		{
			Multi,
			Telop,
			Sync,
			Window,
		}

		public enum Commands
		{
			Start,
			StartNotWait,
			InitializeScreen,
			ZeroInitialize,
			GetStatus,
			Pause,
			Stop,
			Quit,
		}

		private readonly ScreenTypes screenType;
		private readonly string arguments;

		public FdseBridge(string stage, ScreenTypes screenType, int screenId, string uid)
		{
			this.screenType = screenType;
			// For example, stage a.xml, screen 2 and uid u1 give -s "a.xml" -i 2 -u u1.
			this.arguments = string.Format("-s \"{0}\" -i {1} -u {2}", stage, screenId, uid);
		}

		public FdseBridge(string stage, ScreenTypes screenType, List<int> screenIds, bool topMost, bool isPreview, bool autoRun, int x, int y, bool useOpenGL)
		{
			this.screenType = screenType;
			// Screen ids are comma-joined and booleans lowercased. For example, ids {1,2}, topMost
			// true, preview false, autoRun on, x 0, y 0 and no OpenGL give -s "stage" -i 1,2 -t
			// true -ip false -ar -x 0 -y 0.
			this.arguments = string.Format("-s \"{0}\" -i {1} -t {2} -ip {3}{4} -x {5} -y {6}{7}",
				stage, string.Join(",", screenIds.ConvertAll(delegate(int id) { return id.ToString(); }).ToArray()),
				topMost.ToString().ToLower(), isPreview.ToString().ToLower(), autoRun ? " -ar" : "", x, y, useOpenGL ? " -gl" : "");
		}

		/// <summary>
		/// スクリーンプログラムを起動し、そのウインドウを返す
		/// </summary>
		public IntPtr ExecuteScreen()
		{
			ProcessStartInfo psi = new ProcessStartInfo(GetFdseExecPath(Application.StartupPath, screenType), arguments);
			psi.UseShellExecute = false;
			Process p = Process.Start(psi);
			try
			{
				// This waits until the new process's message loop is idle so that MainWindowHandle
				// is likely set. A process without a message loop makes this throw; that is
				// ignored, and the returned handle may then be zero.
				p.WaitForInputIdle();
			}
			catch
			{
			}
			return p.MainWindowHandle;
		}

		public bool SendCommandToScreen(Commands command, ref string output)
		{
			output = string.Empty;
			try
			{
				// The enum name is appended as text, so Commands.Stop adds -c Stop.
				ProcessStartInfo psi = new ProcessStartInfo(GetFdseExecPath(Application.StartupPath, screenType), arguments + " -c " + command);
				psi.UseShellExecute = false;
				psi.CreateNoWindow = true;
				psi.RedirectStandardOutput = true;
				using (Process p = Process.Start(psi))
				{
					// All output is read before WaitForExit so that a full pipe cannot stall the
					// child.
					output = p.StandardOutput.ReadToEnd();
					p.WaitForExit();
				}
			}
			catch
			{
				return false;
			}
			// Only the last non-empty line counts: "busy\r\n0\r\n" is success, "0\r\n1" is
			// failure, and empty output is failure. In every case output still holds the full
			// text.
			string[] lines = output.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
			return lines.Length > 0 && lines[lines.Length - 1] == "0";
		}

		public void SendCommandToScreenAsync(Commands command)
		{
			// The command runs on a pool thread, and both result and output are discarded, so the
			// caller gets no success signal.
			ThreadPool.QueueUserWorkItem(delegate(object state)
			{
				string output = null;
				SendCommandToScreen(command, ref output);
			});
		}

		/// <summary>
		/// スクリーンの種類のプログラム。同期はテロップスクリーンへ、ウインドウは FdProcMon へ送る。
		/// </summary>
		public static string GetFdseExecPath(string folder, ScreenTypes screenType)
		{
			string name;
			switch (screenType)
			{
				case ScreenTypes.Multi:
					name = "FdseMulti.exe";
					break;
				case ScreenTypes.Telop:
				case ScreenTypes.Sync:
					name = "FdseTelop.exe";
					break;
				default:
					name = "FdProcMon.exe";
					break;
			}
			// For example, folder app with Telop gives app\Fdse\x86\FdseTelop.exe.
			return Path.Combine(Path.Combine(Path.Combine(folder, "Fdse"), "x86"), name);
		}

		/// <summary>
		/// 残っているスクリーンプロセスを終了させる
		/// </summary>
		public static void QuitFdseScreen(string folder)
		{
			// Sync shares FdseTelop.exe with Telop, so these two types cover both programs;
			// FdProcMon.exe is not stopped here.
			foreach (ScreenTypes screenType in new ScreenTypes[] { ScreenTypes.Multi, ScreenTypes.Telop })
			{
				// Process names exclude the .exe extension, so the file name is passed without it.
				string name = Path.GetFileNameWithoutExtension(GetFdseExecPath(folder, screenType));
				foreach (Process p in Process.GetProcessesByName(name))
				{
					try
					{
						// Errors, such as a process that has already exited, are ignored so that
						// the remaining processes are still tried.
						p.Kill();
						p.WaitForExit();
					}
					catch
					{
					}
				}
			}
		}
	}
}
