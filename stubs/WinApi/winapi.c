/*
 * Stand-in for the Windows user32.dll/kernel32.dll entry points that the C# code declares with
 * DllImport. Built with gcc during the build (WinApi.targets) and mapped in by Mono's <dllmap>.
 *
 * user32 system menu (AutoDock.cs: "Always on Top"): each window gets one menu, a small table of
 * items kept in memory, so appending and checking items behave as on Windows.
 */
#include <stdint.h>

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
