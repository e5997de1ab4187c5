#!/bin/bash
# Starts stubs/ServiceStub (stand-in for http://service.example, see its Program.cs) on port 80.
# Run as root. Serves $SERVICE_STUB_DIR/download under /images/download/, writes $SERVICE_STUB_DIR/data.
# Stop: kill "$(cat $SERVICE_STUB_DIR/stub.pid)" (before running the tests: they start their own on port 80).
set -e
cd "$(dirname "$0")/.."
DIR=${SERVICE_STUB_DIR:-/tmp/service-stub}
URL=http://service.example/images/download/
answers() { [ "$(curl -s -o /dev/null -w '%{http_code}' "$URL")" != 000 ]; }

grep -qE '^127\.0\.0\.1[[:space:]]+service\.example([[:space:]]|$)' /etc/hosts || echo '127.0.0.1 service.example' >> /etc/hosts
if answers; then echo "service.example already answers"; exit 0; fi

dotnet build stubs/ServiceStub/ServiceStub.csproj -c Release 2>&1 | grep -E "error|Build succeeded" | sort -u
mkdir -p "$DIR/download" "$DIR/data"
nohup mono stubs/ServiceStub/bin/Release/net48/ServiceStub.exe http://+:80/ "$DIR/download" "$DIR/data" \
  </dev/null >"$DIR/stub.log" 2>&1 &
echo $! > "$DIR/stub.pid"
for i in $(seq 50); do
  if answers; then echo "ServiceStub up (pid $(cat "$DIR/stub.pid"), folder $DIR)"; exit 0; fi
  kill -0 "$(cat "$DIR/stub.pid")" 2>/dev/null || break
  sleep 0.2
done
echo "ServiceStub did not start:"; cat "$DIR/stub.log"; exit 1
