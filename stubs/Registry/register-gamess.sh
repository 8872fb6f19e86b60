#!/usr/bin/env bash
# Stand-in setup for the GAMESS install the GAMESS driver (009) looks up: makes a GAMESS folder
# (argument 1, default ~/GAMESS) holding the stand-in programs gamess.2022.2.exe (stubs/Gamess) and
# cmd.exe (stubs/Gamess/Rungms), parameters.gms and the auxdata, tmp and scr folders, and registers
# GAMESS and MS-MPI under HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall in Mono's
# registry, which is kept in files and starts empty. The driver runs "cmd.exe" from that folder.
# Mono keeps HKLM under $MONO_REGISTRY_PATH, or /etc/mono/registry when that is unset.
set -euo pipefail
here="$(cd "$(dirname "$0")/../.." && pwd)"
folder="${1:-$HOME/GAMESS}"
folder="${folder%/}"
for p in stubs/Gamess/Stubs.Gamess.csproj stubs/Gamess/Rungms/Stubs.Cmd.csproj; do
	dotnet build -v q -nologo "$here/$p" >/dev/null
done
mkdir -p "$folder/auxdata" "$folder/tmp" "$folder/scr"
cp "$here/stubs/Gamess/bin/Debug/net48/gamess.exe" "$folder/gamess.2022.2.exe"
cp "$here/stubs/Gamess/Rungms/bin/Debug/net48/cmd.exe" "$folder/cmd.exe"
chmod +x "$folder/gamess.2022.2.exe" "$folder/cmd.exe"
# The driver compares AUXDATADIR and SCRATCHDIR with "<folder>\auxdata" and "<folder>\tmp" as text.
printf 'GAMESSDIR=%s\nAUXDATADIR=%s\\auxdata\nSCRATCHDIR=%s\\tmp\nRESTARTDIR=%s/scr\n' "$folder" "$folder" "$folder" "$folder" > "$folder/parameters.gms"

uninstall="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/microsoft/windows/currentversion/uninstall"
entry() {	# subkey, display name, version, major, minor
	mkdir -p "$uninstall/$1"
	local loc="${folder//&/&amp;}"; loc="${loc//</&lt;}"
	printf '<values>\n<value name="DisplayName"\ntype="string">%s</value>\n<value name="InstallLocation"\ntype="string">%s</value>\n<value name="DisplayVersion"\ntype="string">%s</value>\n<value name="VersionMajor"\ntype="int">%s</value>\n<value name="VersionMinor"\ntype="int">%s</value>\n</values>\n' \
		"$2" "$loc" "$3" "$4" "$5" > "$uninstall/$1/values.xml"
}
entry gamess "GAMESS 64-bit 2022 R2 (stand-in)" 2022.2 2022 2
entry msmpi "Microsoft MPI (stand-in)" 10.1.12498.18 10 1
echo "GAMESS stand-in installed in $folder and registered"
