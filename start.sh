#!/usr/bin/env bash
# Starts the app as a person uses it: CyvolinApi on 127.0.0.1 (its log in the data folder), then the
# Phone pointed at it; the server stops when the Phone ends.   ./start.sh [DATA_DIR] [PORT]
set -euo pipefail
cd "$(dirname "$0")"
data="${1:-data}"; port="${2:-5080}"
mkdir -p "$data"
dotnet build stubs/CyvolinApi/CyvolinApi.csproj -v q -nologo
dotnet build stubs/Phone/Phone.csproj -v q -nologo
dotnet stubs/CyvolinApi/bin/Debug/net10.0/CyvolinApi.dll --urls "http://127.0.0.1:$port" \
  --seed stubs/CyvolinApi/seed.json > "$data/api.log" 2>&1 &
api=$!
trap 'kill $api 2>/dev/null' EXIT
for _ in $(seq 50); do grep -q "Now listening" "$data/api.log" 2>/dev/null && break; sleep 0.2; done
dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll --data "$data" --api "http://127.0.0.1:$port/"
