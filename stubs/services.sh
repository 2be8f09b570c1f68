#!/usr/bin/env bash
# Stands in for the servers the product runs against: SQL Server (a private MariaDB on 127.0.0.1:3307
# with the ListasNegras schema loaded through SqlHelper's T-SQL rewrite), and the SAT site, validation
# web service and SMTP receiver (SatSite.exe on 8089/2525). Also prepares the run folder .services/run.
# Usage: bash stubs/services.sh start|stop   (builds nothing: build the solution first)
set -euo pipefail

ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
SVC="$ROOT/.services"
SOCK="$SVC/mysql.sock"
CS="Server=127.0.0.1;Port=3307;Database=ListasNegras;Uid=lorvavex;Pwd=lorvavex;AllowUserVariables=True;AllowLoadLocalInfile=True"
LOADER="$ROOT/stubs/SqlClient/LoadSchema/bin/Debug/net48/LoadSchema.exe"
SATSITE="$ROOT/stubs/SatSite/bin/Debug/net48/SatSite.exe"
BL="$ROOT/ListasNegras"

running() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }

wait_for() { # wait_for <description> <command...>
    local what="$1"; shift
    for _ in $(seq 1 60); do "$@" >/dev/null 2>&1 && return 0; sleep 1; done
    echo "services: $what did not start" >&2; return 1
}

start() {
    mkdir -p "$SVC"
    # MariaDB, standing in for SQL Server (identifiers case-insensitive, as there).
    MYSQLD_OPTS=(--no-defaults --datadir="$SVC/mysql" --lower-case-table-names=1)
    if [ "$(id -u)" = 0 ]; then MYSQLD_OPTS+=(--user=root); fi
    if [ ! -d "$SVC/mysql/mysql" ]; then
        mariadb-install-db "${MYSQLD_OPTS[@]}" --skip-test-db --auth-root-authentication-method=socket >"$SVC/mysql-install.log" 2>&1
    fi
    if ! running "$SVC/mysql.pid"; then
        nohup mariadbd "${MYSQLD_OPTS[@]}" --port=3307 --bind-address=127.0.0.1 --socket="$SOCK" \
            --pid-file="$SVC/mysql.pid" --log-error="$SVC/mysql.log" >/dev/null 2>&1 &
    fi
    # mariadb-install-db gives the OS user running it a socket-authenticated admin account.
    wait_for "MariaDB" mariadb-admin --socket="$SOCK" -u"$(id -un)" ping
    mariadb --socket="$SOCK" -u"$(id -un)" <<'SQL'
DROP DATABASE IF EXISTS ListasNegras;
CREATE DATABASE ListasNegras CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS 'lorvavex'@'127.0.0.1' IDENTIFIED BY 'lorvavex';
CREATE USER IF NOT EXISTS 'lorvavex'@'localhost' IDENTIFIED BY 'lorvavex';
GRANT ALL PRIVILEGES ON ListasNegras.* TO 'lorvavex'@'127.0.0.1';
GRANT ALL PRIVILEGES ON ListasNegras.* TO 'lorvavex'@'localhost';
FLUSH PRIVILEGES;
SQL
    mono "$LOADER" "$CS" "$BL"/Database/*.sql

    # SAT site, validation web service and SMTP receiver.
    if [ -f "$SATSITE" ] && ! running "$SVC/satsite.pid"; then
        mkdir -p "$SVC/mail"
        MONO_IOMAP=all nohup mono "$SATSITE" "$ROOT/stubs/SatSite/www" 8089 2525 "$SVC/mail" "$CS" >"$SVC/satsite.log" 2>&1 &
        echo $! >"$SVC/satsite.pid"
        wait_for "SatSite" bash -c 'exec 3<>/dev/tcp/127.0.0.1/8089'
    fi

    # Run folder, as tests/ListasNegras.Tests/TestEnvironment.cs prepares it. The plain settings file is
    # encrypted in place by GetSettingLN on the first run.
    RUN="$SVC/run"
    rm -rf "$RUN"
    for d in Descargas Historial LogErrores CSV CSVTMP Publicacion Config; do mkdir -p "$RUN/$d"; done
    for f in DownloadExcel.xml XML_ART_69.xml XML_ART_69B.xml; do
        if [ -f "$BL/Resources/$f" ]; then cp "$BL/Resources/$f" "$RUN/Config/"; fi
    done
    cp "$BL/Resources/UpdateOrInsertLN.sql" "$RUN/Config/UpdateOrInsertLN_TMP.sql"
    cp "$BL/Resources/UpdateOrInsertLN.sql" "$RUN/Config/UpdateOrInsertLN.sql"
    cp "$BL/Resources/ConfigListasNegrasLORVAVEX.xml" "$RUN/"
    if [ -d "$BL/Files" ]; then find "$BL/Files" -maxdepth 1 -type f -exec cp {} "$RUN/Config/" \;; fi
    echo "services: MariaDB 127.0.0.1:3307$( [ -f "$SVC/satsite.pid" ] && echo ", SatSite 127.0.0.1:8089 (SMTP 2525)"), run folder $RUN"
}

stop() {
    for name in satsite mysql; do
        if running "$SVC/$name.pid"; then
            pid="$(cat "$SVC/$name.pid")"
            kill "$pid" 2>/dev/null || true
            for _ in $(seq 1 30); do kill -0 "$pid" 2>/dev/null || break; sleep 1; done
        fi
        rm -f "$SVC/$name.pid"
    done
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
