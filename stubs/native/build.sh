#!/usr/bin/env bash
# Builds the native stand-ins (see README.md) with gcc into an output directory
# (default: stubs/native/bin). Needs gcc and OpenSSL's libcrypto headers (Debian: libssl-dev).
# Usage: stubs/native/build.sh [outdir]
set -e
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
out="${1:-$here/bin}"
mkdir -p "$out"
CFLAGS="-O2 -Wall -Wextra -shared -fPIC"
# File names: .NET on Linux resolves DllImport("X.dll") to "X.dll.so" (first name it probes).
gcc $CFLAGS -o "$out/SolnoRoSecurity.dll.so" "$here/SolnoRoSecurity.c" -lcrypto
gcc $CFLAGS -o "$out/wininet.dll.so" "$here/wininet.c"
gcc $CFLAGS -o "$out/skegn.dll.so" "$here/skegn.c" -lm
echo "built into $out: SolnoRoSecurity.dll.so wininet.dll.so skegn.dll.so"
