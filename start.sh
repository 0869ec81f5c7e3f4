#!/bin/bash
# Starts the stand-in fax service on 127.0.0.1:$PORT (data in $DATA) and fax.exe under Mono,
# with fax.exe.config pointing the API and geolocation settings at the service.
# Usage: bash start.sh [fax.exe arguments]   (needs a display: run under xvfb-run -a or an X session)
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8089}
DATA=${DATA:-/tmp/dorrolor-data}
export MONO_IOMAP=all TMP=${TMP:-/tmp} PATH="$PWD/stubs/Browser:$PATH"
dotnet build DorroLor.sln -v q -nologo > /dev/null
BIN=fax/bin/Debug/net48
sed -i "s|<appSettings>.*</appSettings>|<appSettings><add key=\"ApiUrl\" value=\"http://127.0.0.1:$PORT/\" /><add key=\"GeoLocationUrl\" value=\"http://127.0.0.1:$PORT/xml/\" /></appSettings>|; s|<appSettings */>|<appSettings></appSettings>|" $BIN/fax.exe.config
if ! (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null; then
  mono stubs/FaxService/bin/Debug/net48/FaxService.exe $PORT "$DATA" &
  sleep 2
fi
# Mono names every other Mono process after its runtime binary; a copy of it named fax lets a
# later fax.exe find this one by name (Program.CheckRunning) and hand its arguments over.
[ -x $BIN/fax ] || cp "$(readlink -f "$(command -v mono)")" $BIN/fax
exec $BIN/fax $BIN/fax.exe "$@"
