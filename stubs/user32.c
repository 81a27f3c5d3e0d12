/* Stand-in for Windows' user32.dll, built into libuser32.so beside the exe, where Mono finds it
   for [DllImport("user32.dll")]. There is no Windows shell here: each call is printed to stderr
   and returns what Windows returns on success. */
#include <stdio.h>
#include <stdint.h>

intptr_t SendMessageW(void *hWnd, int Msg, intptr_t wParam, intptr_t lParam)
{
    fprintf(stderr, "SendMessageW(%p, 0x%X, %p, 0x%lX)\n", hWnd, Msg, (void *)wParam, (long)lParam);
    return 1;
}

int ShowWindow(void *hWnd, int nCmdShow)
{
    fprintf(stderr, "ShowWindow(%p, %d)\n", hWnd, nCmdShow);
    return 1;
}

int SetForegroundWindow(void *hWnd)
{
    fprintf(stderr, "SetForegroundWindow(%p)\n", hWnd);
    return 1;
}
