#!/usr/bin/env bash
# Builds BTSerialPorts and runs it under Mono on the WMI dump and registry beside this script.
cd "$(dirname "$0")/.." || exit 1
dotnet build src -nologo -v q || exit 1
exe=$PWD/src/bin/Debug/net48/BTSerialPorts.exe
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
export MONO_REGISTRY_PATH=$PWD/tests/registry
passed=0 failed=0
check() {
    if diff "$work/BTSerialPorts.txt" -; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi
}

(cd "$work" && WMI_DIR=$OLDPWD/tests mono "$exe")
check "lists paired Bluetooth ports with registry names" <<'END'
HC-05, COM5
Phone, COM7
, COM8
HC-05, 
END

echo old > "$work/BTSerialPorts.txt"
: > "$work/Win32_PnPEntity.txt"
(cd "$work" && WMI_DIR=$work mono "$exe")
check "a dump with no Bluetooth port leaves an empty file" < /dev/null

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
