#!/usr/bin/env bash
# Installs what the build, the programs and the tests need (Debian packages; NuGet packages come with `dotnet restore`).
set -euo pipefail
need=(mono-complete libsqlite3-0 libgtk2.0-cil-dev libdbus2.0-cil libmono-upnp-cil xvfb xauth imagemagick libxtst6)
missing=()
for p in "${need[@]}"; do dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p"); done
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi
echo "install: ok"
