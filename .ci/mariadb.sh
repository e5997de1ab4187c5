#!/usr/bin/env bash
# Starts the local MariaDB if it is not running (no systemd needed) and (re)creates the `lep`
# catalogue from QuaraVel.Infrastructure.DataSet/sql/schema.sql and seed.sql, with user lep/lep.
# Run as root. Connection string for the tests:
#   server=127.0.0.1;port=3306;database=lep;uid=lep;pwd=lep;charset=utf8mb4;SslMode=None
set -euo pipefail
cd "$(dirname "$0")/.."
SQL=QuaraVel.Infrastructure.DataSet/sql

answers() { mariadb-admin --protocol=socket -uroot ping >/dev/null 2>&1; }

if ! answers; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  if ! service mariadb start </dev/null >/dev/null 2>&1; then
    nohup mariadbd-safe --user=mysql </dev/null >/tmp/mariadbd-safe.log 2>&1 &
  fi
  for i in $(seq 60); do answers && break; sleep 0.5; done
  answers || { echo "MariaDB did not start"; tail -n 20 /var/log/mysql/error.log /tmp/mariadbd-safe.log 2>/dev/null; exit 1; }
fi

mariadb --protocol=socket -uroot <<'EOF'
DROP DATABASE IF EXISTS lep;
CREATE DATABASE lep CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE USER IF NOT EXISTS 'lep'@'localhost' IDENTIFIED BY 'lep';
CREATE USER IF NOT EXISTS 'lep'@'127.0.0.1' IDENTIFIED BY 'lep';
ALTER USER 'lep'@'localhost' IDENTIFIED BY 'lep';
ALTER USER 'lep'@'127.0.0.1' IDENTIFIED BY 'lep';
GRANT ALL PRIVILEGES ON lep.* TO 'lep'@'localhost';
GRANT ALL PRIVILEGES ON lep.* TO 'lep'@'127.0.0.1';
FLUSH PRIVILEGES;
EOF
mariadb --protocol=socket -uroot --default-character-set=utf8mb4 lep < "$SQL/schema.sql"
mariadb --protocol=socket -uroot --default-character-set=utf8mb4 lep < "$SQL/seed.sql"
echo "MariaDB: database lep loaded ($(mariadb -h127.0.0.1 -P3306 -ulep -plep -N -e 'SELECT COUNT(*) FROM lep.elements') elements)"
