/* Stand-in for Windows' user32.dll, built into libuser32.so beside the exe, where Mono finds it
   for [DllImport("user32.dll")]. There is no Windows shell here: each call is printed to stderr,
   or appended to the file named in USER32_LOG where that is set, and returns what Windows
   returns on success. */
#include <stdarg.h>
#include <stdio.h>
#include <stdint.h>
#include <stdlib.h>

static void melden(const char *format, ...)
{
    const char *name = getenv("USER32_LOG");
    FILE *aus = name ? fopen(name, "a") : stderr;
    va_list werte;
    va_start(werte, format);
    vfprintf(aus, format, werte);
    va_end(werte);
    if (aus != stderr) fclose(aus);
}

intptr_t SendMessageW(void *hWnd, int Msg, intptr_t wParam, intptr_t lParam)
{
    melden("SendMessageW(%p, 0x%X, %p, 0x%lX)\n", hWnd, Msg, (void *)wParam, (long)lParam);
    return 1;
}

int ShowWindow(void *hWnd, int nCmdShow)
{
    melden("ShowWindow(%p, %d)\n", hWnd, nCmdShow);
    return 1;
}

int SetForegroundWindow(void *hWnd)
{
    melden("SetForegroundWindow(%p)\n", hWnd);
    return 1;
}
