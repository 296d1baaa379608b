/* Stand-in for the Windows user32.dll: GetForegroundWindow only. There is no Windows desktop
 * here, so no window is in the foreground and it answers 0 (a message box then has no owner). */
void *GetForegroundWindow(void)
{
	return 0;
}
