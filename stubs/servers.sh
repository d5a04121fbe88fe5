#!/bin/bash
# Starts or stops the servers the runs and tests talk to:
#   bash stubs/servers.sh start   installs what is missing (apt), makes a CA and a server certificate,
#                                 trusts the CA, maps the provider host names to 127.0.0.1 in
#                                 /etc/hosts, builds and starts the stand-in server (stubs/Servers,
#                                 HTTPS 443 + HTTP 80) and Radicale (stubs/radicale, HTTPS 5232),
#                                 waits until both answer and prints what is where. Idempotent.
#   bash stubs/servers.sh stop    stops both.
# State (certificates, build, Radicale users and storage, logs, pids) lives in $XCAL_STATE
# (default /tmp/xcal-servers), outside the repository. Needs root (ports 80/443, /etc/hosts, CA store).
set -e
STUBS="$(cd "$(dirname "$0")" && pwd)"
STATE="${XCAL_STATE:-/tmp/xcal-servers}"
DAV_PORT=5232
DAV_USER=test
DAV_PASSWORD=test
HOSTS="config.example payment-service.example identity.licensing-service.example api.licensing-service.example
account.licensing-service.example www.pushserver.example webcal.test accounts.google.com www.googleapis.com
content-people.googleapis.com people.googleapis.com login.microsoftonline.com graph.microsoft.com
outlook.office.com stubs.test dav.test exchange.test autodiscover.exchange.test
caldav.icloud.com contacts.icloud.com dav.mailbox.org caldav.gmx.net caldav.calendar.yahoo.com"
# The users of the fixed CalDAV servers (iCloud, mailbox.org, GMX, Yahoo; the stand-in server hands their requests to
# Radicale), as their connect dialogs ask: EMAIL:PASSWORD (iCloud's is an app password).
FIXED_DAV_USERS="anna@icloud.com:abcd-efgh-ijkl-mnop anna@mailbox.org:mailbox anna@gmx.de:gmx anna@yahoo.com:yahoo"

# Prints the pid in FILE when that process is still running with WORD in its command line.
running() {
  local pid
  pid="$(cat "$1" 2>/dev/null)" || return 1
  [ -n "$pid" ] && grep -qa -- "$2" "/proc/$pid/cmdline" 2>/dev/null && echo "$pid"
}

stop_one() {
  local pid
  if pid="$(running "$1" "$2")"; then
    kill "$pid"
    for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
  fi
  rm -f "$1"
}

# Waits until COMMAND succeeds (60 s at most).
wait_for() {
  for _ in $(seq 120); do
    if eval "$1" >/dev/null 2>&1; then return 0; fi
    sleep 0.5
  done
  echo "servers.sh: $2 did not answer; see $STATE/*.log" >&2
  return 1
}

install_missing() {
  local missing=""
  command -v radicale >/dev/null || missing="$missing radicale"
  command -v htpasswd >/dev/null || missing="$missing apache2-utils"
  command -v openssl >/dev/null || missing="$missing openssl"
  command -v curl >/dev/null || missing="$missing curl"
  command -v sqlite3 >/dev/null || missing="$missing sqlite3"
  command -v update-ca-certificates >/dev/null || missing="$missing ca-certificates"
  if [ -n "$missing" ]; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -qq
    apt-get install -y -qq $missing >/dev/null
  fi
}

make_certificates() {
  mkdir -p "$STATE"
  cd "$STATE"
  if [ ! -f ca.key ] || [ ! -f ca.crt ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 -keyout ca.key -out ca.crt \
      -subj "/CN=XCalendarApp stand-in CA" \
      -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
    rm -f server.crt
  fi
  local san="DNS:localhost,IP:127.0.0.1"
  for host in $HOSTS; do san="$san,DNS:$host"; done
  if [ ! -f server.crt ] || [ "$(cat server.san 2>/dev/null)" != "$san" ]; then
    printf 'basicConstraints=CA:FALSE\nkeyUsage=critical,digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\nsubjectAltName=%s\n' "$san" > server.ext
    openssl req -newkey rsa:2048 -nodes -keyout server.key -out server.csr -subj "/CN=XCalendarApp stand-ins" 2>/dev/null
    openssl x509 -req -sha256 -days 825 -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial \
      -extfile server.ext -out server.crt 2>/dev/null
    echo "$san" > server.san
  fi
  if ! cmp -s ca.crt /usr/local/share/ca-certificates/xcalendarapp-stand-in-ca.crt; then
    cp ca.crt /usr/local/share/ca-certificates/xcalendarapp-stand-in-ca.crt
    update-ca-certificates >/dev/null 2>&1
  fi
  cd - >/dev/null
}

map_hosts() {
  for host in $HOSTS; do
    grep -qE "^127\.0\.0\.1[[:space:]]+(.*[[:space:]])?${host//./\\.}([[:space:]]|$)" /etc/hosts || echo "127.0.0.1 $host" >> /etc/hosts
  done
}

start_stand_ins() {
  dotnet build "$STUBS/Servers/Stubs.Servers.csproj" -c Release -o "$STATE/build" -nologo -v q > "$STATE/build.log" 2>&1 \
    || { cat "$STATE/build.log" >&2; exit 1; }
  if running "$STATE/servers.pid" Stubs.Servers.dll >/dev/null && cmp -s "$STATE/build/Stubs.Servers.dll" "$STATE/server/Stubs.Servers.dll"; then
    return
  fi
  stop_one "$STATE/servers.pid" Stubs.Servers.dll
  rm -rf "$STATE/server"
  cp -r "$STATE/build" "$STATE/server"
  cd "$STUBS/Servers"
  XCAL_CERT="$STATE/server.crt" XCAL_KEY="$STATE/server.key" \
    XCAL_CONFIG_DIR="$STUBS/Servers/config" XCAL_WEBCAL_DIR="$STUBS/Servers/webcal" \
    setsid dotnet "$STATE/server/Stubs.Servers.dll" > "$STATE/servers.log" 2>&1 < /dev/null &
  echo $! > "$STATE/servers.pid"
  cd - >/dev/null
}

start_radicale() {
  mkdir -p "$STATE/radicale/collections"
  htpasswd -bcm "$STATE/radicale/users" "$DAV_USER" "$DAV_PASSWORD" 2>/dev/null
  for user in $FIXED_DAV_USERS; do htpasswd -bm "$STATE/radicale/users" "${user%%:*}" "${user#*:}" 2>/dev/null; done
  if running "$STATE/radicale.pid" radicale >/dev/null; then
    return
  fi
  setsid radicale --config "$STUBS/radicale/config" --server-hosts "127.0.0.1:$DAV_PORT" \
    --server-certificate "$STATE/server.crt" --server-key "$STATE/server.key" \
    --auth-htpasswd-filename "$STATE/radicale/users" --storage-filesystem-folder "$STATE/radicale/collections" \
    > "$STATE/radicale.log" 2>&1 < /dev/null &
  echo $! > "$STATE/radicale.pid"
}

# A user's calendar and address book (USER PASSWORD), made once with the server's own MKCALENDAR / MKCOL; a new
# calendar of a fixed server's user gets a weekly event, and iCloud's and mailbox.org's address books two birthdays.
make_dav_collections() {
  local user="$1" password="$2" base="https://dav.test:$DAV_PORT/$1" event vcard
  if [ "$(curl -s -o /dev/null -w '%{http_code}' -u "$user:$password" -X PROPFIND -H 'Depth: 0' "$base/calendar/")" = 404 ]; then
    curl -sf -o /dev/null -u "$user:$password" -X MKCALENDAR -H 'Content-Type: application/xml' "$base/calendar/" --data \
      '<?xml version="1.0"?><C:mkcalendar xmlns:D="DAV:" xmlns:C="urn:ietf:params:xml:ns:caldav"><D:set><D:prop><D:displayname>Calendar</D:displayname><C:supported-calendar-component-set><C:comp name="VEVENT"/></C:supported-calendar-component-set></D:prop></D:set></C:mkcalendar>'
    if [ "$user" != "$DAV_USER" ]; then
      event="BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//stubs//servers.sh//EN\r\nBEGIN:VEVENT\r\nUID:weekly-${user%%@*}\r\nDTSTAMP:20260101T000000Z\r\n"
      event="${event}DTSTART:$(date -u +%Y%m%d)T100000Z\r\nDTEND:$(date -u +%Y%m%d)T110000Z\r\nRRULE:FREQ=WEEKLY\r\nSUMMARY:Weekly call (${user#*@})\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n"
      printf "$event" | curl -sf -o /dev/null -u "$user:$password" -X PUT -H 'Content-Type: text/calendar' "$base/calendar/weekly.ics" --data-binary @-
    fi
  fi
  if [ "$(curl -s -o /dev/null -w '%{http_code}' -u "$user:$password" -X PROPFIND -H 'Depth: 0' "$base/contacts/")" = 404 ]; then
    curl -sf -o /dev/null -u "$user:$password" -X MKCOL -H 'Content-Type: application/xml' "$base/contacts/" --data \
      '<?xml version="1.0"?><D:mkcol xmlns:D="DAV:" xmlns:CR="urn:ietf:params:xml:ns:carddav"><D:set><D:prop><D:resourcetype><D:collection/><CR:addressbook/></D:resourcetype><D:displayname>Contacts</D:displayname></D:prop></D:set></D:mkcol>'
    case "$user" in *@icloud.com|*@mailbox.org)
      for vcard in "ada:Ada Lovelace:1815-12-10" "grace:Grace Hopper:--1209"; do
        IFS=: read -r uid name bday <<< "$vcard"
        printf "BEGIN:VCARD\r\nVERSION:3.0\r\nUID:$uid\r\nFN:$name\r\nN:${name#* };${name%% *};;;\r\nBDAY:$bday\r\nEND:VCARD\r\n" |
          curl -sf -o /dev/null -u "$user:$password" -X PUT -H 'Content-Type: text/vcard' "$base/contacts/$uid.vcf" --data-binary @-
      done
    esac
  fi
}

case "$1" in
  start)
    install_missing
    make_certificates
    map_hosts
    start_stand_ins
    start_radicale
    wait_for "curl -sf https://stubs.test/" "the stand-in server"
    wait_for "curl -s -o /dev/null -w '%{http_code}' -u $DAV_USER:$DAV_PASSWORD -X PROPFIND -H 'Depth: 0' https://dav.test:$DAV_PORT/$DAV_USER/ | grep -q 207" "Radicale"
    make_dav_collections "$DAV_USER" "$DAV_PASSWORD"
    for user in $FIXED_DAV_USERS; do make_dav_collections "${user%%:*}" "${user#*:}"; done
    cat <<INFO
Servers are running (state, logs and pids in $STATE; CA $STATE/ca.crt is trusted system-wide).
  CalDAV/CardDAV (Radicale): https://dav.test:$DAV_PORT/  user $DAV_USER / password $DAV_PASSWORD
      calendar https://dav.test:$DAV_PORT/$DAV_USER/calendar/  address book https://dav.test:$DAV_PORT/$DAV_USER/contacts/
  Fixed CalDAV servers (iCloud, mailbox.org, GMX, Yahoo) through the stand-in server to Radicale, users
      $(echo $FIXED_DAV_USERS | sed 's/:/ \/ /g; s/ anna/, anna/g')
  Stand-ins (HTTPS 443, HTTP 80) for: $(echo $HOSTS | sed 's/ dav.test//')
      WebCal files: https://webcal.test/NAME.ics (also http://) from $STUBS/Servers/webcal
      config files: https://config.example/NAME.json from $STUBS/Servers/config
      test-only control: https://stubs.test/ (see the first comment of each file in $STUBS/Servers)
  Stop with: bash $STUBS/servers.sh stop
INFO
    ;;
  stop)
    stop_one "$STATE/servers.pid" Stubs.Servers.dll
    stop_one "$STATE/radicale.pid" radicale
    echo "Servers stopped."
    ;;
  *)
    echo "usage: bash stubs/servers.sh start|stop" >&2
    exit 2
    ;;
esac
