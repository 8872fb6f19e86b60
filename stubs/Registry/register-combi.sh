#!/usr/bin/env bash
# Stand-in setup for the registry value the product's installer writes when it installs the
# combinatorial chemistry tools of the Excel add-in (005): HKLM\Software\GalleVanInformatics\CSXL\22.0\Combi,
# Installed = True, in Mono's registry, which is kept in files and starts empty. With it (and the
# ChemScript assembly beside the add-in) the add-in keeps the ribbon's combinatorial group. The
# licence is not touched: those commands stay disabled in the ribbon until EvneRex is activated.
# Argument "remove" takes the value away again.
# Mono keeps HKLM under $MONO_REGISTRY_PATH, or /etc/mono/registry when that is unset.
set -euo pipefail
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/gallevaninformatics/csxl/22.0/combi"
if [ "${1:-}" = "remove" ]; then
	rm -rf "$key"
	echo "Combi install removed"
	exit 0
fi
mkdir -p "$key"
printf '<values>\n<value name="Installed"\ntype="string">True</value>\n</values>\n' > "$key/values.xml"
echo "Combi registered as installed"
