#!/usr/bin/env bash
# Builds EcoTool, the StarGate libraries, the patch helper and the stand-ins from stubs/ into out/.
#   bash build.sh          build only
#   bash build.sh test     build, then run all tests under Mono and Xvfb
#   bash build.sh start    build, then start the Surveyor stand-in and EcoTool.exe pointed at it
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD

dotnet build EcoTool.sln -c Release -nologo -v q -clp:ErrorsOnly
gcc -shared -fPIC -O2 -o out/libOSPowerUtils.so stubs/OSPowerUtils/OSPowerUtils.c
gcc -shared -fPIC -O2 -o out/libuser32.so stubs/user32/user32.c
cp stubs/msiexec/msiexec out/msiexec

export MONO_IOMAP=all            # the code joins paths with "\"
export PATH="$root/out:$PATH"    # msiexec stand-in

case "${1:-}" in
  test)
    # the runner runs from out/, so that Application.ExecutablePath finds the wattage tables there
    cp -r "$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')nunit.consolerunner/3.16.3/tools/." out/
    # a fresh home for the registry, settings, power schemes and buffers of this run
    home=$(mktemp -d)
    cd out
    HOME=$home TMPDIR=$home OSPOWERUTILS_FILE=$home/ospowerutils MSIEXEC_LOG=$home/msiexec.log \
      xvfb-run -a mono nunit3-console.exe EcoTool.exe EcoTool.Tests.dll --inprocess --domain=Multiple --noresult --work="$home"
    ;;
  start)
    port=${SURVEYOR_PORT:-18080}
    data=${SURVEYOR_DATA:-$HOME/surveyor-data}
    mono out/SurveyorServer.exe "$port" "$data" > "$data.log" 2>&1 &
    server=$!
    trap 'kill $server' EXIT
    # point the ServerURL setting at the stand-in
    sed -i "s#<value>http[^<]*</value>#<value>http://127.0.0.1:$port</value>#" out/EcoTool.exe.config
    cd out
    if [ -n "${DISPLAY:-}" ]; then mono EcoTool.exe; else xvfb-run -a mono EcoTool.exe; fi
    ;;
esac
