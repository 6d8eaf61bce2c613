/*
 * Shuts down or restarts Windows by force. ExitWindows first enables the shutdown privilege on the
 * current process token through advapi32, then calls ExitWindowsEx with the chosen flags.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Ralvanex.NextScreen.NextScreenViewer
{
	/// <summary>
	/// OS の電源操作
	/// </summary>
	public class OperateLocalSystem
	{
		/// <summary>
		/// The structure is a count followed by a single LUID and its attributes, packed so the
		/// 8-byte LUID sits right after the 4-byte count.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct TokenPrivileges
		{
			public int Count;
			public long Luid;
			public int Attributes;
		}

		private const int TOKEN_QUERY = 0x0008;
		private const int TOKEN_ADJUST_PRIVILEGES = 0x0020;
		private const int SE_PRIVILEGE_ENABLED = 0x0002;
		private const int EWX_REBOOT = 0x0002;
		private const int EWX_FORCE = 0x0004;
		private const int EWX_POWEROFF = 0x0008;

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern bool LookupPrivilegeValue(string systemName, string name, out long luid);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TokenPrivileges newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool ExitWindowsEx(int flags, int reason);

		public void PowerOff()
		{
			// EWX_FORCE ends applications without waiting for them to close.
			ExitWindows(EWX_POWEROFF | EWX_FORCE);
		}

		public void Reboot()
		{
			ExitWindows(EWX_REBOOT | EWX_FORCE);
		}

		private void ExitWindows(int flags)
		{
			// シャットダウンの特権を有効にする
			IntPtr token;
			OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token);
			TokenPrivileges tp = new TokenPrivileges();
			tp.Count = 1;
			tp.Attributes = SE_PRIVILEGE_ENABLED;
			LookupPrivilegeValue(null, "SeShutdownPrivilege", out tp.Luid);
			// Count 1 tells AdjustTokenPrivileges that the structure carries one privilege; a zero
			// buffer length and null pointers request no previous state.
			AdjustTokenPrivileges(token, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
			// Reason 0 passes no shutdown reason code.
			ExitWindowsEx(flags, 0);
		}
	}
}
