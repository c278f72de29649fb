/* 替身：代替 Windows 的 user32.dll（Linux 上的 Mono 没有）。按 Windows 的返回值返回，不做其他事。 */
#include <stdint.h>

int ReleaseCapture(void) { return 1; }
intptr_t SendMessage(void *hWnd, int msg, int wParam, int lParam) { return 0; }
int SetWindowPos(void *hWnd, void *hWndInsertAfter, int x, int y, int cx, int cy, int flags) { return 1; }
