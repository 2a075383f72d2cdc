#!/usr/bin/env bash
# Builds PhotoFrame, starts the gallery stand-in (its settings are this script's arguments), then the
# program in the plug-in stand-in, which reaches the gallery through the proxy setting. Type commands.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
for project in Plugin GalleryServer; do
  out=$(dotnet build "$root/stubs/$project" -nologo -v q) || { echo "$out" >&2; exit 1; }
done
log=$(mktemp)
dotnet "$root/stubs/GalleryServer/bin/Debug/net10.0/GalleryServer.dll" --port 0 "$@" > "$log" &
gallery=$!
trap 'kill $gallery; rm -f "$log"' EXIT
until port=$(sed -n 's/^listening 127.0.0.1://p' "$log") && [ -n "$port" ]; do sleep 0.1; done
http_proxy=http://127.0.0.1:$port dotnet "$root/stubs/Plugin/bin/Debug/net10.0/Plugin.dll"
