#!/usr/bin/env bash
# Stand-in for the home controller (the host device), not the controller. Builds and starts it
# under Mono on 127.0.0.1 (TCP 8001, UDP 8000, HTTP 8088; arguments such as --music DIR|a.mp3,b.mp3,
# --version 1.0.8 --package FILE go to it), with Debian's python3-pyftpdlib (/usr/bin/python3) as its FTP side on
# 127.0.0.1:21 (FTP_PORT, FTP_DIR, FTP_USER, FTP_PASSWORD change it).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build -v q -nologo HostDevice.csproj
FTP_DIR="${FTP_DIR:-$(mktemp -d)}"
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p "${FTP_PORT:-21}" -u "${FTP_USER:-admin}" -P "${FTP_PASSWORD:-admin}" -w -d "$FTP_DIR" &
FTP_PID=$!
trap 'kill $FTP_PID' EXIT
# The program uploads its database (db\zjdata) to FTP_DIR; the stand-in knows the devices in it.
mono bin/Debug/HostDevice.exe --database "$FTP_DIR/zjdata" "$@"
