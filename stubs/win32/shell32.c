/* Stand-in for the Windows shell32.dll: only SHGetFolderPath, which the parts call for the
 * per-user application-data folder (CSIDL_APPDATA). It answers $XDG_CONFIG_HOME, else
 * $HOME/.config, creating it when CSIDL_FLAG_CREATE is given. */
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>

#define CSIDL_APPDATA 0x001A
#define CSIDL_FLAG_CREATE 0x8000
#define MAX_PATH 260
#define E_INVALIDARG 0x80070057

int SHGetFolderPath(void *hwnd, int csidl, void *token, unsigned flags, char *path)
{
	const char *base = getenv("XDG_CONFIG_HOME");
	const char *home = getenv("HOME");

	if ((csidl & 0xFF) != CSIDL_APPDATA || !path)
		return (int)E_INVALIDARG;
	if (base && *base)
		snprintf(path, MAX_PATH, "%s", base);
	else
		snprintf(path, MAX_PATH, "%s/.config", home ? home : "/tmp");
	if (csidl & CSIDL_FLAG_CREATE)
		mkdir(path, 0700);
	return 0;
}
