#!/bin/bash
# Builds the site and starts it: MariaDB, fastcgi-mono-server4 and nginx, all on 127.0.0.1.
# The page is then at http://127.0.0.1:8080/ejinvoicelist.aspx
set -e
cd "$(dirname "$0")"
mkdir -p .run
dotnet build src/EJournal.csproj -nologo -v quiet

service mariadb start
mariadb -e "CREATE DATABASE IF NOT EXISTS ejournal;
  CREATE USER IF NOT EXISTS 'ejournal'@'localhost' IDENTIFIED BY 'ejournal';
  CREATE USER IF NOT EXISTS 'ejournal'@'127.0.0.1' IDENTIFIED BY 'ejournal';
  GRANT ALL ON ejournal.* TO 'ejournal'@'localhost';
  GRANT ALL ON ejournal.* TO 'ejournal'@'127.0.0.1';"
if [ -z "$(mariadb -N ejournal -e "SHOW TABLES LIKE 'productlevel'")" ]; then
  mariadb ejournal < db/schema.sql
fi

pkill -f fastcgi-mono-server4 || true
nginx -p "$PWD" -c host/nginx.conf -e .run/nginx-error.log -s stop 2>/dev/null || true
nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > .run/fastcgi.log 2>&1 &
nginx -p "$PWD" -c host/nginx.conf -e .run/nginx-error.log

# The first request compiles the page: wait for it.
for i in $(seq 60); do
  curl -sf -o /dev/null http://127.0.0.1:8080/ejinvoicelist.aspx && exit 0
  sleep 2
done
echo "the page did not answer; see .run/fastcgi.log" >&2
exit 1
