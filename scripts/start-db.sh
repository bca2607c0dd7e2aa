#!/usr/bin/env bash
# Installs MariaDB from Debian's packages where it is missing, starts it on 127.0.0.1:3306 and
# creates the database and user of appsettings.json. Safe to run twice.
set -euo pipefail
if ! command -v mysqld_safe >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mysqladmin ping --silent 2>/dev/null; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe --bind-address=127.0.0.1 --port=3306 >/dev/null 2>&1 &)
  for _ in $(seq 1 60); do mysqladmin ping --silent 2>/dev/null && break; sleep 1; done
fi
mysql -uroot <<'SQL'
-- MariaDB's split-materialized plan applies a paged derived table's LIMIT/OFFSET per joined group, which breaks the monthly lists after page 1.
SET GLOBAL optimizer_switch='split_materialized=off';
CREATE DATABASE IF NOT EXISTS weeklyreport CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'weeklyreport'@'localhost' IDENTIFIED BY 'weeklyreport';
CREATE USER IF NOT EXISTS 'weeklyreport'@'127.0.0.1' IDENTIFIED BY 'weeklyreport';
GRANT ALL PRIVILEGES ON *.* TO 'weeklyreport'@'localhost';
GRANT ALL PRIVILEGES ON *.* TO 'weeklyreport'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL
