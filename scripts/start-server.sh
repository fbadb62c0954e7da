#!/usr/bin/env bash
# Starts the Touch Apps Server: PostgreSQL with the ERP stand-in's seed, build, the web root under
# build/web (Web.config, Global.asax, Downlink.svc, the portal's markup, bin/, Apps/ with the example app,
# App_Data/ with the admin database), the first service order and system of a fresh admin database, then
# fastcgi-mono-server4 and nginx on 127.0.0.1. Prints the URL. A server this script started before is
# stopped first (scripts/stop-server.sh).
#   TAS_PORT          port nginx listens on (default 8080)
#   TAS_FASTCGI_PORT  port of fastcgi-mono-server4 behind it (default TAS_PORT + 1)
#   TAS_SYSTEM_ID     the first system's ID (default: the machine name in lower case, as the installer)
#   TAS_ERP_URL       its ERP application server URL (default http://localhost:58080, as the installer)
#   TAS_CLOUD_URL     the WELTADOR Cloud's URL, setting CloudBaseUrl (default http://127.0.0.1:TAS_PORT + 2, where
#                     the cloud stand-in stubs/WeltadorCloud is started when nothing answers there)
#   TAS_AUTHENTICATE_URL  the machine's Authenticate service (the portal's local administrators; default
#                     http://127.0.0.1:TAS_PORT + 3/Authenticate.svc, where the stand-in stubs/Authenticate is started
#                     when nothing answers there)
#   TAS_CACHE_SECRET  the secret of CacheItem calls, setting CacheSecret (default: a new random one)
#   TAS_TWO_FACTOR_SECRET  the secret the two-factor registrations are encrypted with, setting TwoFactorSecret (default:
#                     a random one made at the first start and kept in build/two-factor-secret)
#   TAS_ERP_USER, TAS_ERP_PASSWORD  the system's ERP user, as the installer's customer step takes it (default
#                     IFSMOBILITY/ifsmobility, a user of the ERP seed): the server registers its downlink URL with the ERP
#   TAS_UPLOAD_USAGE_LOG=1  upload the usage log to the WELTADOR Cloud (the installer's "Upload Usage Log")
#   TAS_SKIP_BUILD=1  lay out what is built already
set -euo pipefail
cd "$(dirname "$0")/.."
root="$(pwd)"
port="${TAS_PORT:-8080}"
fastcgi_port="${TAS_FASTCGI_PORT:-$((port + 1))}"
system_id="${TAS_SYSTEM_ID:-$(hostname | tr '[:upper:]' '[:lower:]')}"
erp_url="${TAS_ERP_URL:-http://localhost:58080}"
cloud_url="${TAS_CLOUD_URL:-http://127.0.0.1:$((port + 2))}"
authenticate_url="${TAS_AUTHENTICATE_URL:-http://127.0.0.1:$((port + 3))/Authenticate.svc}"
cache_secret="${TAS_CACHE_SECRET:-$(cat /proc/sys/kernel/random/uuid)}"
if [ -z "${TAS_TWO_FACTOR_SECRET:-}" ] && [ ! -s build/two-factor-secret ]; then
   mkdir -p build && cat /proc/sys/kernel/random/uuid > build/two-factor-secret
fi
two_factor_secret="${TAS_TWO_FACTOR_SECRET:-$(cat build/two-factor-secret)}"
erp_user="${TAS_ERP_USER:-IFSMOBILITY}"
erp_password="${TAS_ERP_PASSWORD:-ifsmobility}"
upload_usage_log=false
if [ "${TAS_UPLOAD_USAGE_LOG:-}" = "1" ]; then upload_usage_log=true; fi
url="http://127.0.0.1:${port}"
web="$root/build/web"
run="$root/build/run"
log="$root/build/log"
bin="$root/build/bin"

bash scripts/stop-server.sh

# The ERP stand-in: PostgreSQL with the seed (loaded when the database, the example app's view or a user is missing).
bash scripts/start-postgresql.sh
if [ "$(runuser -u postgres -- psql -X -tA -d weltador_erp -c "SELECT to_regclass('example_order') IS NOT NULL AND EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'ifsmobility')" 2>/dev/null || true)" != "t" ]; then
   bash stubs/Weltador.Fnd/load-erp-seed.sh
fi

if [ "${TAS_SKIP_BUILD:-}" != "1" ]; then
   dotnet build -nologo -v q 014_ServerRole/Weltador.TouchApps.OnPremise.ServerRole.csproj
   dotnet build -nologo -v q 014_ServerRole/FirstSystem/Weltador.TouchApps.OnPremise.FirstSystem.csproj
   dotnet build -nologo -v q tests/ExampleApp/ExampleApp.csproj
   dotnet build -nologo -v q stubs/WeltadorCloud/WeltadorCloud.csproj
   dotnet build -nologo -v q stubs/Authenticate/Authenticate.csproj
fi

# The web root: markup and config, the web application's assemblies in bin/, the apps in Apps/.
mkdir -p "$web/App_Data" "$web/Apps" "$web/AppsDownload" "$web/Downloads" "$run" "$log"
rm -rf "$web/bin"
cp -r "$bin/Weltador.TouchApps.OnPremise.ServerRole/Debug" "$web/bin"
rm -f "$web/bin/"*.pdb
cp 014_ServerRole/web/Global.asax 014_ServerRole/web/Downlink.svc "$web/"
# The admin portal's markup (pages, user controls, the master page), its style sheets and scripts, and any
# folders beside them (images, scripts).
find 014_ServerRole/web -maxdepth 1 -type f \( -name '*.aspx' -o -name '*.ascx' -o -name '*.Master' \
   -o -name '*.css' -o -name '*.js' \) -exec cp {} "$web/" \;
find 014_ServerRole/web -mindepth 1 -maxdepth 1 -type d -exec cp -r {} "$web/" \;
sed -e "s|@BASE_URL@|$url|g" -e "s|@CLOUD_URL@|$cloud_url|g" \
   -e "s|@AUTHENTICATE_URL@|$authenticate_url|g" \
   -e "s|@CACHE_SECRET@|$cache_secret|g" -e "s|@TWO_FACTOR_SECRET@|$two_factor_secret|g" -e "s|@MAIL_DIRECTORY@|$root/build/mail|g" 014_ServerRole/web/Web.config > "$web/Web.config"
rm -f "$web/Apps/"*.dll
cp "$bin/ExampleApp/Debug/ExampleApp.dll" "$web/Apps/"

# The first service order and system, as the installer makes them.
mono "$bin/Weltador.TouchApps.OnPremise.FirstSystem/Debug/Weltador.TouchApps.OnPremise.FirstSystem.exe" "$web/App_Data" "$system_id" "$erp_url" \
   "$erp_user" "$erp_password" "$upload_usage_log"

# fastcgi-mono-server4 serves the web root; nginx passes the requests on. For Downlink.svc nginx
# - sets the Content-Type application/octet-stream: Mono's WCF then hands the body raw to the Stream
#   parameter (a JSON Content-Type sends it to the JSON serializer, which fails and takes the process down);
#   the older operations under resources/ read a JSON Call, so they get application/json;
# - passes on only the methods and paths that ICloudService has operations for;
# - writes the dots of the resource name as '+', the Downlink's own replacement (Global.DOT_REPLACE_CHAR,
#   turned back by Downlink.TransformResourceName): Global.Application_BeginRequest would rewrite a path
#   with dots for IIS, and Mono's rewritten path repeats the resource part, which no operation matches.
# Debian's fastcgi_params without REQUEST_URI and CONTENT_TYPE, which each location sets itself.
grep -v -E "^fastcgi_param +(REQUEST_URI|CONTENT_TYPE) " /etc/nginx/fastcgi_params > "$run/fastcgi_params"
cat >> "$run/fastcgi_params" <<'PARAMS'
fastcgi_param  PATH_INFO          "";
fastcgi_param  SCRIPT_FILENAME    $document_root$fastcgi_script_name;
PARAMS
cat > "$run/nginx.conf" <<NGINX
worker_processes 1;
pid $run/nginx.pid;
error_log $log/nginx-error.log;
events { worker_connections 256; }
http {
  access_log $log/nginx-access.log;
  client_body_temp_path $run/nginx-body;
  fastcgi_temp_path $run/nginx-fastcgi;
  proxy_temp_path $run/nginx-proxy;
  uwsgi_temp_path $run/nginx-uwsgi;
  scgi_temp_path $run/nginx-scgi;
  client_max_body_size 64m;
  server {
    listen 127.0.0.1:$port;
    root $web;
    location / {
      fastcgi_pass 127.0.0.1:$fastcgi_port;
      include $run/fastcgi_params;
      fastcgi_param REQUEST_URI \$request_uri;
      fastcgi_param CONTENT_TYPE \$content_type;
    }
    location ~* ^/downlink\.svc/resources/[^/]+$ {
      if (\$request_method !~ ^(POST|PUT|DELETE)$) { return 405; }
      rewrite "^(/[^/]+/[^/]+/[^.]*)\.(.*)\$" \$1+\$2 last;
      fastcgi_pass 127.0.0.1:$fastcgi_port;
      include $run/fastcgi_params;
      fastcgi_param REQUEST_URI \$uri\$is_args\$args;
      fastcgi_param CONTENT_TYPE application/json;
    }
    location ~* ^/downlink\.svc/resource/[^/]+$ {
      if (\$request_method !~ ^(POST|PUT|DELETE|OPTIONS)$) { return 405; }
      rewrite "^(/[^/]+/[^/]+/[^.]*)\.(.*)\$" \$1+\$2 last;
      fastcgi_pass 127.0.0.1:$fastcgi_port;
      include $run/fastcgi_params;
      fastcgi_param REQUEST_URI \$uri\$is_args\$args;
      fastcgi_param CONTENT_TYPE application/octet-stream;
    }
    location ~* ^/downlink\.svc/binaryresource/[^/]+$ {
      if (\$request_method !~ ^(GET|PUT|OPTIONS)$) { return 405; }
      rewrite "^(/[^/]+/[^/]+/[^.]*)\.(.*)\$" \$1+\$2 last;
      fastcgi_pass 127.0.0.1:$fastcgi_port;
      include $run/fastcgi_params;
      fastcgi_param REQUEST_URI \$uri\$is_args\$args;
      fastcgi_param CONTENT_TYPE application/octet-stream;
    }
    # What ICloudService has no operation for never reaches Mono's WCF: the fault it would write takes the
    # fastcgi process down.
    location ~* ^/downlink\.svc(/|\$) {
      return 404;
    }
  }
}
NGINX

# Mono's WCF cannot write the fault of a request that no operation takes (e.g. one without its query
# arguments) and ends the process: it is started again, as IIS starts a failed worker process again. It runs in
# build/log, where Mono writes its crash reports (mono_crash.*.json).
export web fastcgi_port log
setsid bash -c 'cd "$log"; while true; do fastcgi-mono-server4 /applications=/:"$web" /socket=tcp:127.0.0.1:"$fastcgi_port" \
   /logfile="$log/fastcgi.log" /loglevels=Standard; sleep 1; done' >> "$log/fastcgi.out" 2>&1 < /dev/null &
echo $! > "$run/fastcgi.pid"
# The WELTADOR Cloud stand-in at CloudBaseUrl (registration, app download, usage-log upload), unless one answers.
if ! curl -s -o /dev/null "$cloud_url/"; then
   mkdir -p "$root/build/cloud-apps"
   setsid mono "$bin/WeltadorCloud/Debug/WeltadorCloud.exe" --url "$cloud_url/" --data "$web/App_Data/weltador-cloud.json" \
      --apps "$root/build/cloud-apps" --customer "WELTADOR Customer ID" >> "$log/cloud.out" 2>&1 < /dev/null &
   echo $! > "$run/cloud.pid"
fi
# The machine's Authenticate service at the client endpoint's address (local administrators), unless one answers.
if ! curl -s -o /dev/null "$authenticate_url"; then
   setsid mono "$bin/Authenticate/Debug/Authenticate.exe" --url "$authenticate_url" >> "$log/authenticate.out" 2>&1 < /dev/null &
   echo $! > "$run/authenticate.pid"
fi
nginx -c "$run/nginx.conf" -p "$run" -g "daemon on;" > "$log/nginx.out" 2>&1 < /dev/null

# Ready when the Downlink answers (the first request runs Application_Start: the apps are loaded).
for i in $(seq 1 120); do
   code=$(curl -s -o /dev/null -w '%{http_code}' -X OPTIONS "$url/Downlink.svc/resource/ping" || true)
   if [ "$code" = "200" ]; then
      echo "Touch Apps Server: $url (system '$system_id'; REST API $url/Downlink.svc)"
      exit 0
   fi
   if ! kill -0 "$(cat "$run/fastcgi.pid")" 2>/dev/null; then
      echo "fastcgi-mono-server4 stopped; see $log/fastcgi.out" >&2
      exit 1
   fi
   sleep 1
done
echo "The server did not answer at $url; see $log/" >&2
exit 1
