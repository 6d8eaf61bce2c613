/*
 * Stand-in for Windows' user32, gdi32 and advapi32, which these machines lack. Mono loads it for
 * those DLL names (dllmap in NsViewer.exe.config). Each call answers as Windows does on success;
 * GetDeviceCaps(VREFRESH) gives 60, the hook never calls back, FindWindow finds no window, and
 * ExitWindowsEx only prints what it was asked.
 */
#include <stdio.h>
#include <stdint.h>

typedef intptr_t handle;

/* user32 */
handle SetWindowsHookEx(int idHook, void *proc, handle hmod, unsigned int threadId) { return 1; }
int UnhookWindowsHookEx(handle hhk) { return 1; }
intptr_t CallNextHookEx(handle hhk, int code, intptr_t wParam, intptr_t lParam) { return 0; }
handle FindWindow(const void *className, const void *windowName) { return 0; }
int SetForegroundWindow(handle hWnd) { return 1; }
int ShowWindow(handle hWnd, int cmdShow) { return 1; }
intptr_t SetWindowLongPtr(handle hWnd, int index, intptr_t value) { return 0; }
int SetWindowLong(handle hWnd, int index, int value) { return 0; }
unsigned int GetWindowThreadProcessId(handle hWnd, intptr_t *processId) { if (processId) *processId = 0; return 0; }
handle GetDesktopWindow(void) { return 1; }
handle GetDC(handle hWnd) { return 1; }
int ReleaseDC(handle hWnd, handle hdc) { return 1; }
int UpdateLayeredWindow(handle hWnd, handle hdcDst, void *pptDst, void *psize, handle hdcSrc, void *pptSrc,
	unsigned int crKey, void *pblend, unsigned int flags) { return 1; }

int ExitWindowsEx(unsigned int flags, unsigned int reason)
{
	printf("ExitWindowsEx(0x%x, 0x%x)\n", flags, reason);
	fflush(stdout);
	return 1;
}

/* gdi32 */
int GetDeviceCaps(handle hdc, int index) { return index == 116 ? 60 : 0; }
handle CreateCompatibleDC(handle hdc) { return 1; }
handle SelectObject(handle hdc, handle obj) { return 1; }
int DeleteObject(handle obj) { return 1; }
int DeleteDC(handle hdc) { return 1; }
int BitBlt(handle dst, int x, int y, int cx, int cy, handle src, int x1, int y1, unsigned int rop) { return 1; }

/* advapi32 */
int OpenProcessToken(handle process, unsigned int access, handle *token) { if (token) *token = 1; return 1; }
int LookupPrivilegeValue(const void *system, const void *name, int64_t *luid) { if (luid) *luid = 1; return 1; }
int AdjustTokenPrivileges(handle token, int disableAll, void *newState, unsigned int len, void *prev, void *retLen) { return 1; }
