#!/usr/bin/env bash
# Stand-in setup for the registry value the product's installer writes for the COEA property engines:
# HKLM\SOFTWARE\GalleVanInformatics\EvneRex\22.0\COEA, Directory = the folder of the engine drivers, in
# Mono's registry, which is kept in files and starts empty. The Excel add-in (005) creates an engine
# (CHEMPROPSTD_*, CHEMPROPPRO_*, CLOGP_DRIVER_*, MOLECULAR_NETWORKS_*, MOLECULAR_TOPOLOGY_* functions, Molecule
# Properties) for each driver file it finds there. The folder is the build output of stubs/COEA, which holds
# the driver stand-in under the five file names. Argument "remove" takes the value away again.
# Mono keeps HKLM under $MONO_REGISTRY_PATH, or /etc/mono/registry when that is unset.
set -euo pipefail
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/gallevaninformatics/evnerex/22.0/coea"
if [ "${1:-}" = "remove" ]; then
	rm -rf "$key"
	echo "COEA drivers removed"
	exit 0
fi
folder="$(cd "$(dirname "$0")/../COEA/bin/Debug/net48" 2>/dev/null && pwd)" ||
	{ echo "no driver folder (build stubs/COEA/COEADrivers.csproj first)" >&2; exit 1; }
mkdir -p "$key"
printf '<values>\n<value name="Directory"\ntype="string">%s</value>\n</values>\n' "$folder" > "$key/values.xml"
echo "COEA drivers registered at $folder"
