/* Stand-in for user32.dll's HideCaret, for running EcoTool on Linux/Mono.
 * GrayEditBox calls it on every WM_PAINT; Mono's Windows Forms on X11 has no
 * Win32 caret to hide, so it only reports success (TRUE).
 * Mono reaches it through a dllmap entry in EcoTool.exe.config.
 * Build: gcc -shared -fPIC -O2 -o out/libuser32.so stubs/user32/user32.c
 */
int HideCaret(void *hWnd)
{
    (void)hWnd;
    return 1;
}
