#!/usr/bin/env bash
# Builds BackEnd.slnx and serves both web parts with Mono's FastCGI server behind nginx on
# 127.0.0.1:$PORT (8080 unless set). "./start.sh test" also runs the tests against them.
set -e
cd "$(dirname "$0")"
root=$(pwd)
export PORT=${PORT:-8080} MONO_IOMAP=all
dotnet build BackEnd.slnx
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run; fastcgi_temp_path $run; proxy_temp_path $run;
  server {
    listen 127.0.0.1:$PORT;
    location / { fastcgi_pass 127.0.0.1:9001; include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO ""; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; }
  }
}
CONF
fastcgi-mono-server4 /applications=/InfoAPI:$root/InfoAPI/src/,/InfoRestAPI:$root/InfoRestAPI/src/ /socket=tcp:127.0.0.1:9001 &
nginx -p "$run" -c "$run/nginx.conf" &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
until (: > /dev/tcp/127.0.0.1/9001 && : > /dev/tcp/127.0.0.1/$PORT) 2>/dev/null; do sleep 1; done
echo "Serving http://127.0.0.1:$PORT/InfoAPI/ and http://127.0.0.1:$PORT/InfoRestAPI/"
if [ "$1" = test ]; then
  dotnet test BackEnd.slnx --no-build
else
  wait
fi
