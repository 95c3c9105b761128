#!/usr/bin/env bash
# Starts the battery management unit's stand-in (stubs/BmsUnit) on one end of a socat pty pair and
# the program (Update_Window) beside it, and prints the port path to type into the port box.
# Options given to this script go to the stand-in after its defaults, e.g. --barcode "" (a unit
# without barcode), --refuse-update yes, --nak-frame 3 or --break-frame 5.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
gcc -shared -fPIC -o stubs/ptyshim.so stubs/ptyshim.c -ldl
dotnet build BmsUpdate.slnx -v q -nologo > /dev/null
dir=$(mktemp -d /tmp/bms.XXXXXX)
socat pty,raw,echo=0,link="$dir/program" pty,raw,echo=0,link="$dir/unit" &
pids=$!
trap 'kill $pids 2> /dev/null' EXIT
while [ ! -e "$dir/program" ] || [ ! -e "$dir/unit" ]; do sleep 0.1; done
export LD_PRELOAD="$root/stubs/ptyshim.so" MONO_IOMAP=all

# The firmware folder GetUpdatefile picks for the stand-in's board version (seventh character D),
# holding one generated image.
bin=src/BmsUpdate/bin/Debug/net48
folder=$(sed -n 's/.*p += @"\\\(.*\)";/\1/p' src/BmsUpdate/Update_Window.cs | head -n 1)
mkdir -p "$bin/Update file/$folder"
[ -e "$bin/Update file/$folder/firmware.bin" ] || head -c 20000 /dev/urandom > "$bin/Update file/$folder/firmware.bin"

mono stubs/BmsUnit/bin/Debug/net48/BmsUnit.exe --port "$dir/unit" --image "$dir/kept.bin" --barcode SN20261214 "$@" &
pids="$pids $!"
echo "Port to type into the port box: $dir/program"
echo "An uploaded image is kept in: $dir/kept.bin"
cd "$bin" && mono BmsUpdate.exe
