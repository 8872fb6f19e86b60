#!/usr/bin/env bash
# Stand-in setup for the Windows registry contents the Gaussian driver (004) reads: registers the
# Gaussian stand-in (stubs/Gaussian: g16w.exe, g09w.exe, formchk.exe, cubegen.exe) as Gaussian 16W
# under HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\G16W.EXE, where the driver looks
# for an installed Gaussian, in Mono's registry (kept in files; it starts empty). Gaussian still
# counts as not installed, since the licence stand-in never activates EvneRex Professional, so the
# script also sets the driver's own "AlwaysShowMenus" setting (HKCU ...\Gaussian Interface\22.0),
# which lists the file commands (create input, parse output) in that case.
# Argument 1: the stand-in's folder (default: its Debug build output).
set -euo pipefail
folder="${1:-$(cd "$(dirname "$0")/../Gaussian/bin/Debug/net48" && pwd)}"
folder="${folder%/}"
[ -f "$folder/g16w.exe" ] || { echo "no g16w.exe in $folder (build stubs/Gaussian first)" >&2; exit 1; }
csharp -e "
var app = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\G16W.EXE\");
app.SetValue(\"\", \"$folder/g16w.exe\");
app.Close();
var menus = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@\"Software\GalleVanInformatics\EvneRex\COEA\Gaussian Interface\22.0\");
menus.SetValue(\"AlwaysShowMenus\", \"True\");
menus.Close();
"
echo "Gaussian 16W stand-in registered at $folder/g16w.exe"
