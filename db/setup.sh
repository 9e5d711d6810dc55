#!/usr/bin/env bash
# Starts MariaDB (if it does not answer yet), creates the database and its user, loads db/schema.sql.
set -euo pipefail
cd "$(dirname "$0")"
if ! mysqladmin ping --silent 2>/dev/null; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  [ -d /var/lib/mysql/mysql ] || mysql_install_db --user=mysql >/dev/null
  (mysqld_safe --user=mysql >/dev/null 2>&1 &)
  for i in $(seq 1 60); do mysqladmin ping --silent 2>/dev/null && break; sleep 1; done
  mysqladmin ping --silent
fi
mysql -uroot <<SQL
CREATE DATABASE IF NOT EXISTS homecare CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'homecare'@'localhost' IDENTIFIED BY 'homecare';
GRANT ALL ON homecare.* TO 'homecare'@'localhost';
CREATE DATABASE IF NOT EXISTS personal CHARACTER SET utf8mb4;
GRANT ALL ON personal.* TO 'homecare'@'localhost';
SQL
mysql -uroot homecare < schema.sql
