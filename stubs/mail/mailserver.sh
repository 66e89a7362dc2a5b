#!/usr/bin/env bash
# Local stand-in setup for the studio's mail server (smtp.studio.example:587, STARTTLS), using Debian's aiosmtpd.
#
# src/Mail.cs sends with System.Net.Mail.SmtpClient to smtp.studio.example:587 with EnableSsl = true
# (STARTTLS) and credentials. This script makes that work on this machine, idempotently and quietly:
#   1. makes a self-signed certificate for smtp.studio.example once and adds it to the system
#      trust store with stubs/certificate.sh, so that .NET on Linux trusts the STARTTLS certificate;
#   2. installs python3-aiosmtpd with apt-get if missing;
#   3. maps smtp.studio.example to 127.0.0.1 in /etc/hosts;
#   4. starts aiosmtpd's own CLI on 127.0.0.1:587 with STARTTLS, storing every message with its
#      Mailbox handler as a Maildir in $MAIL_SPOOL (default /tmp/game-mail): $MAIL_SPOOL/new/<file>;
#   5. waits until the port answers.
# Files beside the spool: $MAIL_SPOOL.pid (server PID; stop with: kill "$(cat "$MAIL_SPOOL.pid")")
# and $MAIL_SPOOL.log (aiosmtpd's debug log: SMTP dialogue and each message's lines, Subject included).
#
# No AUTH handling is needed: aiosmtpd offers AUTH after STARTTLS but rejects .NET's "AUTH login ..."
# (504, it matches mechanism names case-sensitively); SmtpClient then goes on without AUTH and the
# server, which does not require AUTH, accepts the mail.
set -euo pipefail

HOST=smtp.studio.example
PORT=587
MAIL_SPOOL=${MAIL_SPOOL:-/tmp/game-mail}
MAIL_SPOOL=$(realpath -m -- "$MAIL_SPOOL")
PID_FILE=$MAIL_SPOOL.pid
LOG_FILE=$MAIL_SPOOL.log

# 1. Self-signed certificate, made once, trusted system-wide: this sets CERT and KEY and brings die,
# quietly and need.
source "$(dirname "$0")/../certificate.sh" "$HOST" studio-mail-stand-in

# 2. Packages.
need python3-aiosmtpd

# 3. Name resolution (appended, since /etc/hosts may be a bind mount that cannot be replaced).
if ! awk -v h="$HOST" '$1 !~ /^#/ { for (i = 2; i <= NF; i++) if ($i == h) found = 1 } END { exit !found }' /etc/hosts; then
    echo "127.0.0.1 $HOST" >> /etc/hosts
fi

# 4. The server, unless one is already listening.
port_open() { (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; }

if port_open; then
    pid=$(cat "$PID_FILE" 2>/dev/null || true)
    if [[ -n $pid ]] && grep -qzxF -- "$MAIL_SPOOL" "/proc/$pid/cmdline" 2>/dev/null; then
        exit 0
    fi
    die "127.0.0.1:$PORT is already in use, but not by an aiosmtpd started for MAIL_SPOOL=$MAIL_SPOOL"
fi

mkdir -p "$MAIL_SPOOL"/{cur,new,tmp}
# -n: stay root (it would otherwise switch to nobody before reading the key and writing the spool).
# -dd: log the dialogue and message lines to $LOG_FILE so a person can watch mail arrive.
setsid /usr/bin/aiosmtpd -n -dd -l "127.0.0.1:$PORT" --tlscert "$CERT" --tlskey "$KEY" \
    -c aiosmtpd.handlers.Mailbox "$MAIL_SPOOL" </dev/null >>"$LOG_FILE" 2>&1 &
pid=$!
echo "$pid" > "$PID_FILE"

# 5. Wait for the port (up to about 20 s).
for _ in $(seq 100); do
    port_open && exit 0
    kill -0 "$pid" 2>/dev/null || break
    sleep 0.2
done
tail -n 20 "$LOG_FILE" >&2
die "aiosmtpd did not start listening on 127.0.0.1:$PORT (log: $LOG_FILE)"
