#!/bin/bash
# Installs (Debian's firebird3.0-server, and firebird3.0-utils for gbak) and starts the Firebird server that the entity tests use.
# The tests read VALRERIX_FB_SERVER (default localhost), VALRERIX_FB_PASSWORD (default: the SYSDBA
# password Debian wrote into /etc/firebird/3.0/SYSDBA.password) and VALRERIX_FB_DATA (default
# /var/lib/firebird/3.0/data, a folder the firebird user can write).
set -e
if [ ! -x /usr/sbin/fbguard ] || [ ! -x /usr/bin/gbak ]; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -qq
    apt-get install -y -qq firebird3.0-server firebird3.0-utils >/dev/null
fi
if ! pidof fbguard >/dev/null; then
    /etc/init.d/firebird3.0 start
fi
for i in $(seq 1 30); do
    if (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; then exit 0; fi
    sleep 1
done
echo "Firebird does not listen on port 3050" >&2
exit 1
