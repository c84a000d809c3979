#!/usr/bin/env bash
# MariaDB for the library's database tests: installs MariaDB, unixODBC and the MariaDB ODBC
# driver (Debian packages) when missing, starts the server, makes the test database and user.
# Idempotent; source it to get RALVAVIK_ODBC (the tests' connection string).
set -euo pipefail
pkgs="mariadb-server unixodbc odbc-mariadb"
if [ "$(dpkg-query -W -f='${Status}\n' $pkgs 2>/dev/null | grep -c 'install ok installed')" != 3 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $pkgs >/dev/null
fi
if ! mysqladmin ping >/dev/null 2>&1; then
  rm -f /run/mysqld/mysqld.pid /run/mysqld/mysqld.sock   # left by a server that was killed
  service mariadb start >/dev/null
  for _ in $(seq 30); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -uroot <<'SQL'
CREATE DATABASE IF NOT EXISTS ralvavik_test;
CREATE USER IF NOT EXISTS 'ralvavik'@'localhost' IDENTIFIED BY 'ralvavik';
GRANT ALL ON ralvavik_test.* TO 'ralvavik'@'localhost';
SQL
export RALVAVIK_ODBC="Driver={MariaDB Unicode};Server=localhost;Database=ralvavik_test;User=ralvavik;Password=ralvavik;"
