#!/usr/bin/env bash
# Starts the example web application under Mono's ASP.NET (fastcgi-mono-server4) with nginx in
# front of it, both on 127.0.0.1, and stops both when it ends (Ctrl+C or a TERM to its pid).
# Usage: example/run.sh [port]    nginx listens on port (default 8080), FastCGI on port+1.
set -eu

here=$(cd "$(dirname "$0")" && pwd)
port=${1:-8080}
fcgiport=$((port + 1))
tmp=$(mktemp -d)
pids=""

stop() {
    [ -n "$pids" ] && kill $pids 2>/dev/null || true
    wait 2>/dev/null || true
    rm -rf "$tmp"
}
trap stop EXIT
trap 'exit 0' INT TERM

fastcgi-mono-server4 /applications=/:"$here"/ /socket=tcp:127.0.0.1:"$fcgiport" >"$tmp/fastcgi.log" 2>&1 &
pids="$!"

user=""
[ "$(id -u)" = 0 ] && user="user root;"
mkdir -p "$tmp/temp"
cat >"$tmp/nginx.conf" <<CONF
$user
daemon off;
worker_processes 1;
pid $tmp/nginx.pid;
error_log $tmp/error.log;
events {}
http {
    include /etc/nginx/mime.types;
    access_log off;
    client_body_temp_path $tmp/temp/body;
    fastcgi_temp_path $tmp/temp/fastcgi;
    proxy_temp_path $tmp/temp/proxy;
    uwsgi_temp_path $tmp/temp/uwsgi;
    scgi_temp_path $tmp/temp/scgi;
    server {
        listen 127.0.0.1:$port;
        root $here;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$fcgiport;
        }
    }
}
CONF
nginx -c "$tmp/nginx.conf" -p "$tmp" &
pids="$pids $!"

echo "Example running at http://127.0.0.1:$port/"
wait
