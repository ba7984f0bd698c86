#!/usr/bin/env bash
# Stand-in array's certificate: makes a small CA and a certificate for "localhost" signed by it
# (once), and has Mono trust the CA. Safe to run again. The keys are not committed.
set -euo pipefail
dir="$(cd "$(dirname "$0")" && pwd)/cert"
mkdir -p "$dir"
cd "$dir"
if [ ! -f localhost.pfx ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Galvorio stand-in CA $(openssl rand -hex 4)" \
    -keyout ca.key -out ca.crt -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout localhost.key -out localhost.csr 2>/dev/null
  printf 'subjectAltName=DNS:localhost\nextendedKeyUsage=serverAuth\nbasicConstraints=CA:FALSE\n' > localhost.ext
  openssl x509 -req -in localhost.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -extfile localhost.ext -out localhost.crt 2>/dev/null
  openssl pkcs12 -export -out localhost.pfx -inkey localhost.key -in localhost.crt -certfile ca.crt -passout pass:galvorio
fi
if command -v cert-sync >/dev/null; then
  cert-sync --quiet --user ca.crt
fi
