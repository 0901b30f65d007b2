#!/bin/sh
# Stands in for IIS's HTTPS binding: starts the ObroFen host (AppHost.Main) on https://127.0.0.1:<port>/ under Mono.
# Usage: start-host.sh [port (8443)] [config file (Web.config beside ObroFenHost.exe)]; OBROFEN_HOST_EXE overrides the exe.
# Mono's HttpListener takes the certificate for port N from ~/.config/.mono/httplistener/N.cer (DER) and its key from
# N.pvk; a self-signed pair is made when there is none (or its key is one Mono can't load, see good_key).
set -e
port="${1:-8443}"
here="$(cd "$(dirname "$0")" && pwd)"
exe="${OBROFEN_HOST_EXE:-$(ls -t "$here"/bin/*/net48/ObroFenHost.exe 2>/dev/null | head -n 1)}"
[ -f "$exe" ] || { echo "ObroFenHost.exe not found: dotnet build $here/ObroFenHost.csproj" >&2; exit 1; }
config="${2:-$(dirname "$exe")/Web.config}"
dir="$HOME/.config/.mono/httplistener"

# Mono 6.8 hands the key to BoringSSL as DER with the PVK's fixed-length fields, so a private exponent (or CRT field)
# shorter than its field gets a leading zero byte that BoringSSL refuses ("Assigning private key failed"): about one
# key in twenty. Keep only keys whose d is 256 and dp, dq, qinv are 128 bytes long (2048-bit RSA).
good_key() { # $1: key file, $2: its format (PEM or PVK)
  openssl rsa -inform "$2" -in "$1" -outform DER -traditional 2>/dev/null | openssl asn1parse -inform DER 2>/dev/null | awk '
    /INTEGER/ { n++; match($0, / l= *[0-9]+/); len = substr($0, RSTART + 3, RLENGTH - 3) + 0
                if ((n == 4 && len < 256) || (n >= 7 && len < 128)) bad = 1 }
    END { exit bad || n != 9 }'
}

if [ ! -f "$dir/$port.cer" ] || [ ! -f "$dir/$port.pvk" ] || ! good_key "$dir/$port.pvk" PVK; then
  mkdir -p "$dir"
  tmp="$(mktemp -d)"
  i=0
  until [ -f "$tmp/key.pem" ] && good_key "$tmp/key.pem" PEM; do
    i=$((i + 1)); [ $i -le 50 ] || { echo "could not make a usable key" >&2; exit 1; }
    openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=127.0.0.1 -days 365 -keyout "$tmp/key.pem" -out "$tmp/cert.pem" 2>/dev/null
  done
  openssl x509 -in "$tmp/cert.pem" -outform DER -out "$dir/$port.cer"
  openssl rsa -in "$tmp/key.pem" -outform PVK -pvk-none -out "$dir/$port.pvk" 2>/dev/null
  rm -rf "$tmp"
fi
MONO_IOMAP=all exec mono "$exe" "$port" "$config"
