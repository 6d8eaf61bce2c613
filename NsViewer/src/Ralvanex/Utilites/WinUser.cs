/*
 * Declares the user32 and gdi32 calls that other classes make directly, for hooks, window lookup,
 * device contexts and blits. It also wraps a few of them: SetWindowLongPtr picks its entry point
 * by pointer size, and the taskbar methods find the taskbar window and show or hide it. Callers
 * keep the usual GDI order, as LayeredWindow does: a DC from GetDC is released with ReleaseDC, and
 * the old object is selected back before DeleteObject.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralvanex.Utilites
{
	/// <summary>
	/// user32 の呼び出し
	/// </summary>
	public class WinUser
	{
		/// <summary>
		/// A delegate passed to SetWindowsHookEx must stay referenced until UnhookWindowsHookEx, or
		/// the garbage collector may collect it while Windows still calls it.
		/// </summary>
		public delegate int HookProc(int code, IntPtr wParam, IntPtr lParam);

		public enum HookType : int
		{
			WH_JOURNALRECORD = 0,
			WH_JOURNALPLAYBACK = 1,
			WH_KEYBOARD = 2,
			WH_GETMESSAGE = 3,
			WH_CALLWNDPROC = 4,
			WH_CBT = 5,
			WH_SYSMSGFILTER = 6,
			WH_MOUSE = 7,
			WH_HARDWARE = 8,
			WH_DEBUG = 9,
			WH_SHELL = 10,
			WH_FOREGROUNDIDLE = 11,
			WH_CALLWNDPROCRET = 12,
			WH_KEYBOARD_LL = 13,
			WH_MOUSE_LL = 14,
		}

		private const int SW_HIDE = 0;
		private const int SW_SHOW = 5;

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SetWindowsHookEx(HookType code, HookProc func, IntPtr hInstance, uint threadId);

		[DllImport("user32.dll")]
		public static extern bool UnhookWindowsHookEx(IntPtr hhk);

		[DllImport("user32.dll")]
		public static extern int CallNextHookEx(IntPtr hhk, int code, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr FindWindow(string className, string windowName);

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

		[DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Unicode)]
		private static extern IntPtr SetWindowLongPtr64(HandleRef hWnd, int index, IntPtr newLong);

		[DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Unicode)]
		private static extern int SetWindowLong32(HandleRef hWnd, int index, int newLong);

		[DllImport("user32.dll")]
		public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out IntPtr processId);

		[DllImport("user32.dll")]
		public static extern IntPtr GetDesktopWindow();

		[DllImport("user32.dll")]
		public static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hdc);

		/// <summary>
		/// 64 ビットでは SetWindowLongPtr、32 ビットでは SetWindowLong を呼ぶ
		/// </summary>
		public static IntPtr SetWindowLongPtr(HandleRef hWnd, int index, IntPtr newLong)
		{
			// IntPtr.Size of 8 means a 64-bit process. 32-bit user32 exports no SetWindowLongPtr,
			// so SetWindowLong gets the value cut to 32 bits, which holds all of a 32-bit pointer.
			if (IntPtr.Size == 8)
			{
				return SetWindowLongPtr64(hWnd, index, newLong);
			}
			return new IntPtr(SetWindowLong32(hWnd, index, newLong.ToInt32()));
		}

		public static void HideTaskBar()
		{
			// Shell_TrayWnd is the window class of the Windows taskbar. SW_HIDE hides it, and
			// ShowTaskBar's SW_SHOW brings it back.
			ShowWindow(FindWindow("Shell_TrayWnd", null), SW_HIDE);
		}

		public static void ShowTaskBar()
		{
			ShowWindow(FindWindow("Shell_TrayWnd", null), SW_SHOW);
		}
	}

	/// <summary>
	/// gdi32 の呼び出し
	/// </summary>
	public class WinGDI
	{
		/// <summary>
		/// The raster operation for BitBlt that copies the source pixels unchanged.
		/// </summary>
		public const int SRCCOPY = 0x00CC0020;

		[DllImport("gdi32.dll")]
		public static extern int GetDeviceCaps(IntPtr hdc, int index);

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr obj);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		public static extern bool BitBlt(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop);
	}

	public enum DeviceCaps
	{
		/// <summary>
		/// An index for GetDeviceCaps, which then returns the display's vertical refresh rate in
		/// hertz.
		/// </summary>
		VREFRESH = 116,
	}
}
