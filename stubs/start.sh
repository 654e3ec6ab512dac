#!/bin/bash
# Starts EldeTor on a socat pseudo-terminal whose other end is the stand-in device
# (stubs/DeviceStandIn.cs), with the modem-line shim (stubs/ptyshim.c) preloaded.
cd "$(dirname "$0")/.."
[ -f stubs/ptyshim.so ] || gcc -shared -fPIC -o stubs/ptyshim.so stubs/ptyshim.c -ldl
[ -f stubs/DeviceStandIn.exe ] || mcs -out:stubs/DeviceStandIn.exe stubs/DeviceStandIn.cs
socat pty,raw,echo=0,link=/tmp/eldetor-tty EXEC:"mono stubs/DeviceStandIn.exe" &
socat_pid=$!
while [ ! -e /tmp/eldetor-tty ]; do sleep 0.1; done
LD_PRELOAD=$PWD/stubs/ptyshim.so mono src/bin/Debug/net48/EldeTor.exe /tmp/eldetor-tty
kill $socat_pid
