#!/usr/bin/env bash
# Starts RALVAVIK on this machine: the stand-in controller (stubs/B10Device) on 127.0.0.1:4002, wired as the preset
# books expect (R0.0-7 to Q1.0-7, R0.8-15 to Q2.0-7, R0.16-18 to the dimmer enables Q3.HEN, Q3.LEN, Q3.HEN, the
# dimmer on Q3 reporting in R3), and the app in the stand-in Android host (stubs/AndroidHost).
# The app's data folder (LocalApplicationData, $XDG_DATA_HOME here) is run/: the first start puts stubs/config,
# which points the app at 127.0.0.1, in run/dataFolder/config, where the app reads and saves it.
#   stubs/start.sh [ios]        (type help in the host for its commands; rm -r run starts afresh)
set -euo pipefail
cd "$(dirname "$0")/.."
stubs/netsetup.sh
mkdir -p run/dataFolder
[ -e run/dataFolder/config ] || cp stubs/config run/dataFolder/config
dotnet build stubs/AndroidHost -nologo -v q > run/build.log || { cat run/build.log; exit 1; }
dotnet build stubs/B10Device -nologo -v q > run/build.log || { cat run/build.log; exit 1; }
wiring="$(for i in $(seq 0 15); do printf 'R0.%d=Q%d.%d ' "$i" $((i / 8 + 1)) $((i % 8)); done)R0.16=Q3.HEN R0.17=Q3.LEN R0.18=Q3.HEN Q3=R3"
dotnet stubs/B10Device/bin/Debug/net10.0/B10Device.dll 127.0.0.1 4002 $wiring > run/device.log 2>&1 &
device=$!
trap 'kill $device' EXIT
# the About page's version check stays on this machine: nothing listens on port 9
http_proxy=http://127.0.0.1:9 XDG_DATA_HOME="$PWD/run" dotnet stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll "$@"
