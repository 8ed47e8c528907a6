/* Stand-in for Windows' user32: the five functions StandaloneRendererWindow calls, for Linux, where no Win32 windows exist. */
#include <stdint.h>

typedef intptr_t (*HookProcedure)(int code, intptr_t wParam, intptr_t lParam);

static HookProcedure hooks[64];

uint32_t GetWindowThreadProcessId(intptr_t hWnd, uint32_t *processId)
{
    if (processId) *processId = 0;
    return hWnd ? 1 : 0;
}

intptr_t SetWindowsHookExW(int hookType, HookProcedure hookProcedure, intptr_t module, uint32_t threadId)
{
    for (int i = 0; i < 64; i++)
        if (!hooks[i]) { hooks[i] = hookProcedure; return i + 1; }
    return 0;
}

intptr_t CallNextHookEx(intptr_t hook, int code, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

int SetWindowPos(intptr_t hWnd, intptr_t hWndInsertAfter, int X, int Y, int cx, int cy, uint32_t uFlags)
{
    return hWnd != 0;
}

int UnhookWindowsHookEx(intptr_t hook)
{
    if (hook < 1 || hook > 64 || !hooks[hook - 1]) return 0;
    hooks[hook - 1] = 0;
    return 1;
}
