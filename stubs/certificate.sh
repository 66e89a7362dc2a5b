#!/usr/bin/env bash
# Certificate for a local server stand-in: certificate.sh HOST NAME
#
# Makes a self-signed certificate for HOST once and adds it to the system trust store, which .NET
# uses on Linux to check a server's certificate, idempotently and quietly:
#   1. installs openssl and ca-certificates with apt-get if missing;
#   2. makes the certificate (subjectAltName DNS:HOST) and key once:
#      /usr/local/share/ca-certificates/NAME/HOST.crt and /etc/ssl/private/NAME/HOST.key;
#   3. runs update-ca-certificates unless the certificate is trusted already.
# Run for stubs/GameServer (game-backend.example, https):
#   bash stubs/certificate.sh game-backend.example game-backend-stand-in
# and sourced by stubs/mail/mailserver.sh (smtp.studio.example, STARTTLS), which then uses its
# CERT, KEY, die, quietly and need.
set -euo pipefail

HOST=$1
CERT=/usr/local/share/ca-certificates/$2/$HOST.crt
KEY=/etc/ssl/private/$2/$HOST.key
BUNDLE=/etc/ssl/certs/ca-certificates.crt

die() { echo "$(basename "$0"): $*" >&2; exit 1; }

# Run a command, showing its output only if it fails.
quietly() {
    local out
    if ! out=$("$@" 2>&1); then
        printf '%s\n' "$out" >&2
        die "failed: $*"
    fi
}

# Install the packages named that are missing (apt-get update only when something has to be installed).
need() {
    local missing=() pkg
    for pkg in "$@"; do
        dpkg-query -W -f='${Status}' "$pkg" 2>/dev/null | grep -q 'ok installed' || missing+=("$pkg")
    done
    if ((${#missing[@]})); then
        export DEBIAN_FRONTEND=noninteractive
        quietly apt-get update -q
        quietly apt-get install -y -q --no-install-recommends "${missing[@]}"
    fi
}

# 1. Packages.
need openssl ca-certificates

# 2. Self-signed certificate, made once.
if [[ ! -s $CERT || ! -s $KEY ]]; then
    mkdir -p "$(dirname "$CERT")" "$(dirname "$KEY")"
    chmod 700 "$(dirname "$KEY")"
    (umask 077 && quietly openssl req -x509 -newkey rsa:2048 -nodes -days 3650 \
        -subj "/CN=$HOST" -addext "subjectAltName=DNS:$HOST" \
        -keyout "$KEY" -out "$CERT")
    chmod 644 "$CERT"
fi

# 3. Trusted system-wide.
if ! openssl verify -CAfile "$BUNDLE" "$CERT" >/dev/null 2>&1; then
    quietly update-ca-certificates
fi
