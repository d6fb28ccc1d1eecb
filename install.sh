#!/usr/bin/env bash
# Installs from Debian what the build, the tests and a run need beside the .NET SDK:
# Mono with Windows Forms (libgdiplus), Xvfb for a display, gcc for the native stand-ins.
set -euo pipefail
missing=""
for package in mono-complete libgdiplus xvfb xauth gcc; do
  dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing
fi
