#!/usr/bin/env bash
# Writes the install path into Mono's file-based registry, as an installer would on Windows:
# HKLM\SOFTWARE\SelsaRo\WF\V8.700\Install\CurrentInstPath (default value).
# Usage: bash .ci/set-install-path.sh DIR
set -e
dir=$(mkdir -p "$1" && cd "$1" && pwd)
reg=/etc/mono/registry/LocalMachine/software/selsaro/wf/v8.700/install/currentinstpath
mkdir -p "$reg"
printf '<values>\n<value name=""\ntype="string">%s</value>\n</values>\n' "$dir" > "$reg/values.xml"
echo "install path: $dir"
