/*
 * P/Invoke declarations for user32 that install and chain a CBT hook, read a window's thread and
 * process ids, and change a window's z-order.
 */
using System.Runtime.InteropServices;

namespace Eltador.AvaloniaTheme.WindowsInterop;

public static class User32
{
    /// <summary>
    /// The caller must keep a reference to the delegate passed to SetWindowsHookEx while the hook
    /// is installed. Otherwise the garbage collector may free it while native code still calls it.
    /// </summary>
    public delegate nint HookProcedure(int code, nint wParam, nint lParam);

    public enum WindowsHookType
    {
        CbtHook = 5,
    }

    public enum CbtHookAction
    {
        Activate = 5,
        ClickSkipped = 6,
    }

    /// <summary>
    /// Sequential layout mirrors the native struct so it can be read from a hook's lParam pointer.
    /// X and Y take the place of the native POINT.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MOUSEHOOKSTRUCT
    {
        public int X;
        public int Y;
        public nint hwnd;
        public uint wHitTestCode;
        public nint dwExtraInfo;
    }

    /// <summary>
    /// The flags combine with |. NOSIZE | NOMOVE | NOACTIVATE (0x0013) changes only the z-order and
    /// does not activate the window.
    /// </summary>
    public const nint SetWindowPos_HWND_TOP = 0;
    public const uint SetWindowPos_SWP_NOSIZE = 0x0001;
    public const uint SetWindowPos_SWP_NOMOVE = 0x0002;
    public const uint SetWindowPos_SWP_NOACTIVATE = 0x0010;

    [DllImport("user32")]
    public static extern uint GetWindowThreadProcessId(nint hWnd, out uint processId);

    [DllImport("user32", EntryPoint = "SetWindowsHookExW")]
    public static extern nint SetWindowsHookEx(WindowsHookType hookType, HookProcedure hookProcedure, nint module = 0, uint threadId = 0);

    /// <summary>
    /// Reorders the arguments so the hook handle comes last and can be omitted, defaulting to 0.
    /// </summary>
    public static nint CallNextHookEx(int code, nint wParam, nint lParam, nint hook = 0) => CallNextHookEx(hook, code, wParam, lParam);

    [DllImport("user32")]
    private static extern nint CallNextHookEx(nint hook, int code, nint wParam, nint lParam);

    [DllImport("user32")]
    public static extern bool SetWindowPos(nint hWnd, nint hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("user32")]
    public static extern bool UnhookWindowsHookEx(nint hook);
}
