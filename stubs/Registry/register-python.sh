#!/usr/bin/env bash
# Stand-in setup for the Windows registry contents AutoDock (001) reads: registers a Python 2.5
# install (HKLM\SOFTWARE\Python\PythonCore\2.5\InstallPath) in Mono's registry, which is kept in
# files and starts empty. Without it the docking window says "Please install python 2.5" and
# closes. The folder (argument 1, default /usr/bin/) only goes into the scripts the window writes
# ("<folder>python.exe ..."); nothing runs it, since Mono cannot start those batch files.
# Mono keeps HKLM under $MONO_REGISTRY_PATH, or /etc/mono/registry when that is unset.
set -euo pipefail
folder="${1:-/usr/bin/}"
case "$folder" in */) ;; *) folder="$folder/" ;; esac
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/python/pythoncore/2.5/installpath"
mkdir -p "$key"
folder="${folder//&/&amp;}"; folder="${folder//</&lt;}"
printf '<values>\n<value name=""\ntype="string">%s</value>\n</values>\n' "$folder" > "$key/values.xml"
echo "Python 2.5 registered at $folder"
