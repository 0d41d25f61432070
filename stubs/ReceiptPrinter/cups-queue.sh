#!/bin/sh
# Richtet für Tests eine rohe CUPS-Warteschlange zum Bondrucker-Stand-in (ReceiptPrinter) ein.
# Gehört zum Stand-in für einen Netzwerk-Bondrucker (roher JetDirect-Socket), kein echtes Gerät.
# Aufruf: cups-queue.sh <queue> <port>   (als root; wiederholbar; startet cupsd, falls er nicht läuft)
# Danach: lp -d <queue> <datei>  →  Bytes unverändert an socket://127.0.0.1:<port>.
set -e
queue="$1"; port="$2"
if [ -z "$queue" ] || [ -z "$port" ]; then
    echo "Aufruf: $0 <queue> <port>" >&2; exit 2
fi

# cupsd starten, falls er nicht läuft (ohne systemd: direkt als Dämon).
running() { LC_ALL=C lpstat -r 2>/dev/null | grep -q "scheduler is running"; }
if ! running; then
    cupsd || service cups start
    i=0
    until running; do
        i=$((i + 1)); [ "$i" -gt 50 ] && { echo "cupsd startet nicht" >&2; exit 1; }
        sleep 0.2
    done
fi

# Ohne -m/-P legt lpadmin eine rohe Warteschlange an (keine PPD, keine Filter): die Daten gehen Byte für Byte durch.
# (-m raw täte dasselbe, meldet unter CUPS 2.4 aber "Raw queues are deprecated".)
lpadmin -p "$queue" -E -v "socket://127.0.0.1:$port" -o printer-is-shared=false
cupsenable "$queue"
cupsaccept "$queue"
