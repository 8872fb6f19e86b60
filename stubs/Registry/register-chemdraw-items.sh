#!/usr/bin/env bash
# Stand-in setup for the Windows registry contents the Excel add-in (005) and the ChemDraw control
# stand-in read: registers ChemDraw's "ChemDraw Items Default Path"
# (HKLM\SOFTWARE\GalleVanInformatics\ChemDraw\22.0\General) in Mono's registry, which is kept in
# files and starts empty. The folder (argument 1, default stubs/ChemDraw/Items) holds the name
# list NameToStructure.dat: with it the add-in offers Name To Molecule and the control reads names.
# Mono keeps HKLM under $MONO_REGISTRY_PATH, or /etc/mono/registry when that is unset.
set -euo pipefail
folder="${1:-$(cd "$(dirname "$0")/../ChemDraw/Items" && pwd)}"
folder="${folder%/}"
[ -f "$folder/NameToStructure.dat" ] || { echo "no NameToStructure.dat in $folder" >&2; exit 1; }
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/gallevaninformatics/chemdraw/22.0/general"
mkdir -p "$key"
value="${folder//&/&amp;}"; value="${value//</&lt;}"
printf '<values>\n<value name="ChemDraw Items Default Path"\ntype="string">%s</value>\n</values>\n' "$value" > "$key/values.xml"
echo "ChemDraw Items folder registered at $folder"
