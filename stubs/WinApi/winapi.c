/*
 * Stand-in for the Windows user32.dll/kernel32.dll entry points that the C# code declares with
 * DllImport. Built with gcc during the build (WinApi.targets) and mapped in by Mono's <dllmap>.
 *
 * user32 system menu (AutoDock.cs: "Always on Top"): each window gets one menu, a small table of
 * items kept in memory, so appending and checking items behave as on Windows.
 *
 * The Excel add-in (005): kernel32 GetCommandLine gives the process's command line; user32
 * clipboard format names get ids from 0xC000 up (the same name, ignoring case, the same id); the
 * clipboard viewer chain is one window kept here. The clipboard itself is Mono's (managed):
 * IsClipboardFormatAvailable asks System.Windows.Forms.Clipboard.ContainsData for the format's
 * registered name, through Mono's embedding API (exported by the mono executable; outside Mono it
 * answers "not available"). No clipboard change message is ever sent.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <stdlib.h>

#define MF_CHECKED 0x8
#define MAX_MENUS 64
#define MAX_ITEMS 32

typedef struct
{
	intptr_t window;
	int count;
	intptr_t ids[MAX_ITEMS];
	int flags[MAX_ITEMS];
} Menu;

static Menu menus[MAX_MENUS];
static int menuCount;

static Menu *find_menu(intptr_t handle)
{
	return handle > 0 && handle <= menuCount ? &menus[handle - 1] : 0;
}

/* The menu handle is the table index + 1. bRevert resets the window's menu and returns 0. */
intptr_t GetSystemMenu(intptr_t hWnd, int bRevert)
{
	int i;
	for (i = 0; i < menuCount; i++)
	{
		if (menus[i].window == hWnd)
		{
			if (bRevert)
			{
				menus[i].count = 0;
				return 0;
			}
			return i + 1;
		}
	}
	if (bRevert || menuCount == MAX_MENUS)
		return 0;
	menus[menuCount].window = hWnd;
	menus[menuCount].count = 0;
	return ++menuCount;
}

int AppendMenu(intptr_t hMenu, int uFlags, intptr_t uIDNewItem, const void *lpNewItem)
{
	Menu *menu = find_menu(hMenu);
	(void)lpNewItem;
	if (menu == 0 || menu->count == MAX_ITEMS)
		return 0;
	menu->ids[menu->count] = uIDNewItem;
	menu->flags[menu->count] = uFlags;
	menu->count++;
	return 1;
}

/* Returns the item's previous check state, or -1 when the item does not exist. */
int CheckMenuItem(intptr_t hmenu, int uIDCheckItem, int uCheck)
{
	Menu *menu = find_menu(hmenu);
	int i;
	if (menu == 0)
		return -1;
	for (i = 0; i < menu->count; i++)
	{
		if (menu->ids[i] == uIDCheckItem)
		{
			int previous = menu->flags[i] & MF_CHECKED;
			menu->flags[i] = (menu->flags[i] & ~MF_CHECKED) | (uCheck & MF_CHECKED);
			return previous;
		}
	}
	return -1;
}

/* The command line of this process: its arguments (/proc/self/cmdline) joined by spaces. */
const char *GetCommandLine(void)
{
	static char line[32768];
	FILE *f;
	size_t n, i;
	if (line[0] != 0)
		return line;
	f = fopen("/proc/self/cmdline", "rb");
	if (f == 0)
		return line;
	n = fread(line, 1, sizeof(line) - 1, f);
	fclose(f);
	for (i = 0; i + 1 < n; i++)
		if (line[i] == 0)
			line[i] = ' ';
	line[n] = 0;
	return line;
}

#define MAX_FORMATS 256
static char *formatNames[MAX_FORMATS];
static int formatCount;

/* Registered formats are numbered from 0xC000 in the order first asked for; 0 when the table is full. */
int RegisterClipboardFormat(const char *name)
{
	int i;
	for (i = 0; i < formatCount; i++)
		if (strcasecmp(formatNames[i], name) == 0)
			return 0xC000 + i;
	if (formatCount == MAX_FORMATS)
		return 0;
	formatNames[formatCount] = strdup(name);
	return 0xC000 + formatCount++;
}

/* Mono's embedding API, found in the mono executable when it loads this library. */
typedef struct _Mono Mono;
extern Mono *mono_assembly_name_new(const char *name) __attribute__((weak));
extern Mono *mono_assembly_loaded(Mono *name) __attribute__((weak));
extern Mono *mono_assembly_get_image(Mono *assembly) __attribute__((weak));
extern Mono *mono_class_from_name(Mono *image, const char *name_space, const char *name) __attribute__((weak));
extern Mono *mono_class_get_method_from_name(Mono *klass, const char *name, int param_count) __attribute__((weak));
extern Mono *mono_domain_get(void) __attribute__((weak));
extern Mono *mono_string_new(Mono *domain, const char *text) __attribute__((weak));
extern Mono *mono_runtime_invoke(Mono *method, void *obj, void **params, Mono **exc) __attribute__((weak));
extern void *mono_object_unbox(Mono *obj) __attribute__((weak));
extern void *mono_threads_enter_gc_unsafe_region(void **stackdata) __attribute__((weak));
extern void mono_threads_exit_gc_unsafe_region(void *cookie, void **stackdata) __attribute__((weak));

/*
 * Whether the managed clipboard holds data of the registered format (Clipboard.ContainsData(name)).
 * The managed objects are handled inside a GC-unsafe region, where the collector sees (and keeps in
 * place) what this frame points at.
 */
int IsClipboardFormatAvailable(unsigned int format)
{
	static Mono *containsData;
	Mono *result, *exc = 0;
	void *args[1], *stackdata, *cookie;
	int available = 0;
	if (format < 0xC000 || format >= 0xC000u + formatCount || mono_runtime_invoke == 0 || mono_threads_enter_gc_unsafe_region == 0)
		return 0;
	cookie = mono_threads_enter_gc_unsafe_region(&stackdata);
	if (containsData == 0)
	{
		Mono *forms = mono_assembly_loaded(mono_assembly_name_new("System.Windows.Forms"));
		Mono *clipboard = forms == 0 ? 0 : mono_class_from_name(mono_assembly_get_image(forms), "System.Windows.Forms", "Clipboard");
		containsData = clipboard == 0 ? 0 : mono_class_get_method_from_name(clipboard, "ContainsData", 1);
	}
	if (containsData != 0)
	{
		args[0] = mono_string_new(mono_domain_get(), formatNames[format - 0xC000]);
		result = mono_runtime_invoke(containsData, 0, args, &exc);
		available = exc == 0 && result != 0 && *(unsigned char *)mono_object_unbox(result);
	}
	mono_threads_exit_gc_unsafe_region(cookie, &stackdata);
	return available;
}

static intptr_t clipboardViewer;

/* Makes the window the first clipboard viewer and returns the one before it. */
intptr_t SetClipboardViewer(intptr_t hWndNewViewer)
{
	intptr_t previous = clipboardViewer;
	clipboardViewer = hWndNewViewer;
	return previous;
}

/* Takes the window out of the chain (the next viewer takes its place). */
int ChangeClipboardChain(intptr_t hWndRemove, intptr_t hWndNewNext)
{
	if (clipboardViewer == hWndRemove)
		clipboardViewer = hWndNewNext;
	return 1;
}

/* Mono's windows get their messages through Mono itself; nothing is delivered from here. */
intptr_t SendMessage(intptr_t hWnd, int msg, intptr_t wParam, intptr_t lParam)
{
	(void)hWnd; (void)msg; (void)wParam; (void)lParam;
	return 0;
}
