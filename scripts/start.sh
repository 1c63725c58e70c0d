#!/usr/bin/env bash
# Builds the Schema Manager and starts it: PostgreSQL (scripts/db.sh), fastcgi-mono-server4 on 127.0.0.1:9000 with src/
# as the web root, and nginx on 127.0.0.1:8080 passing every request to it. Prints the address of the Schema Manager.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run="$root/.run"
mkdir -p "$run"
dotnet build "$root/src/SchemaManager.csproj" -nologo -v q >"$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }
bash "$root/scripts/db.sh" "$@"
for pidfile in "$run/fastcgi.pid" "$run/nginx.pid"; do
	[ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null || true
done
sleep 1
export MONO_IOMAP=all
nohup fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"
cat >"$run/nginx.conf" <<CONF
daemon on;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
	access_log off;
	client_body_temp_path $run/client_body;
	fastcgi_temp_path $run/fastcgi_temp;
	proxy_temp_path $run/proxy_temp;
	uwsgi_temp_path $run/uwsgi_temp;
	scgi_temp_path $run/scgi_temp;
	include /etc/nginx/mime.types;
	server {
		listen 127.0.0.1:8080;
		root $root/src;
		location / {
			fastcgi_pass 127.0.0.1:9000;
			include /etc/nginx/fastcgi_params;
			fastcgi_param PATH_INFO "";
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
		}
	}
}
CONF
nginx -c "$run/nginx.conf"
url="http://127.0.0.1:8080/Applet.axd?Moniker=Welririx.MetaData.MetaDataApplet"
for i in $(seq 1 60); do
	curl -s -o /dev/null "http://127.0.0.1:8080/" && break
	sleep 1
done
echo "Schema Manager: $url"
