#!/usr/bin/env bash
# One command for everything: installs what is missing, starts MariaDB, the SQL Server stand-in
# (stubs/SqlServer) and CUPS with its PDF printer, loads the database, builds, then
#   ./run.sh test    loads a fresh database and runs the tests under Xvfb
#   ./run.sh start   keeps the database if it exists (its saved invoices stay), loads it otherwise,
#                    and starts the program, signed in as the seeded user (user 1, password synotia)
set -euo pipefail
cd "$(dirname "$0")"
mode=${1:-test}
PORT=14333
DB=NorvivexCo

packages="mono-devel libmono-system-windows-forms4.0-cil libgdiplus xvfb xauth mariadb-server cups printer-driver-cups-pdf poppler-utils fonts-dejavu-core"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi

# MariaDB, with the program's SQL login and the database holding the schema and the seed rows:
# loaded fresh for the tests, and for the program only when it does not exist yet
if ! mariadb -e 'SELECT 1' >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (mysqld_safe --user=mysql >/dev/null 2>&1 &)
    for i in $(seq 60); do mariadb -e 'SELECT 1' >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "CREATE USER IF NOT EXISTS 'synotia'@'localhost' IDENTIFIED BY 'synotia';
    CREATE USER IF NOT EXISTS 'synotia'@'127.0.0.1' IDENTIFIED BY 'synotia';
    GRANT ALL ON $DB.* TO 'synotia'@'localhost'; GRANT ALL ON $DB.* TO 'synotia'@'127.0.0.1';"
if [ "$mode" = test ] || ! mariadb -e "USE $DB" 2>/dev/null; then
    mariadb -e "DROP DATABASE IF EXISTS $DB; CREATE DATABASE $DB CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;"
    mariadb --default-character-set=utf8mb4 $DB < db/schema.sql
    mariadb --default-character-set=utf8mb4 $DB < stubs/SqlServer/seed.sql
fi

# The printer's stand-in: CUPS with Debian's PDF printer (pages go to ~/PDF/)
if ! lpstat -r 2>/dev/null | grep 'is running' >/dev/null; then
    (cupsd >/dev/null 2>&1 || true)
    for i in $(seq 20); do lpstat -r 2>/dev/null | grep 'is running' >/dev/null && break; sleep 1; done
fi
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d PDF

dotnet build -c Release -v q -nologo stubs/SqlServer/SqlServer.csproj
dotnet build -c Release -v q -nologo tests/SynoTia.Tests/SynoTia.Tests.csproj

# The SQL Server stand-in on 127.0.0.1:$PORT, handing each statement to MariaDB
if ! (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null; then
    (nohup dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll $PORT > /tmp/synotia-sqlserver.log 2>&1 &)
    for i in $(seq 30); do grep -q listening /tmp/synotia-sqlserver.log 2>/dev/null && break; sleep 1; done
fi

display() { if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a -s "-screen 0 1280x1024x24" "$@"; fi; }
case "$mode" in
    test)
        runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
        set +e
        display mono "$runner" tests/SynoTia.Tests/bin/Release/net48/SynoTia.Tests.dll -parallel none | tee /tmp/synotia-tests.log
        rc=${PIPESTATUS[0]}
        set -e
        total=$(grep -o 'Total: [0-9]*' /tmp/synotia-tests.log | tail -1 | grep -o '[0-9]*' || echo 0)
        failed=$(grep -o 'Failed: [0-9]*' /tmp/synotia-tests.log | tail -1 | grep -o '[0-9]*' || echo 0)
        echo "tests: $((total - failed)) passed, $failed failed"
        exit $rc ;;
    start)
        display mono src/bin/Release/net48/SynoTia.exe 1 synotia ;;
    *)
        echo "usage: ./run.sh test|start" >&2; exit 2 ;;
esac
