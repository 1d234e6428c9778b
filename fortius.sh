#!/bin/bash
# Builds, tests and starts the program under Mono.
#   ./fortius.sh test           build everything and run the tests
#   ./fortius.sh start [args]   build, install the stand-in programs into the run folder and start
#                               Fortius.exe there (under Xvfb when no DISPLAY is set)
# The run folder is the build's output, or the folder FORTIUS_RUN names (the build is copied there);
# it also holds the program's registry (MONO_REGISTRY_PATH) and the master server stand-in's data.
# FORTIUS_ARTIFACTS, when set, is the folder the build writes to (dotnet's --artifacts-path).
# Both load stubs/iomap (see its top comment) so that the code's backslash paths work.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
bin() { if [ -n "${FORTIUS_ARTIFACTS:-}" ]; then echo "$FORTIUS_ARTIFACTS/bin/$2/debug"; else echo "$here/$1/bin/Debug/net48"; fi; }
out=$(bin 001_Fortius Fortius)
run=${FORTIUS_RUN:-$out}
iomap=$here/stubs/iomap/bin/libiomap.so
mkdir -p "$(dirname "$iomap")"
gcc -shared -fPIC -O2 -o "$iomap" "$here/stubs/iomap/iomap.c" -ldl
export MONO_IOMAP=all
# the master server and LAN discovery: the stand-ins on this machine, never the fixed outside address
export FORTIUS_MASTER_URL=${FORTIUS_MASTER_URL:-http://127.0.0.1:8123/} FORTIUS_LAN_ADDRESS=${FORTIUS_LAN_ADDRESS:-127.0.0.1}
case "${1:-}" in
test)
	# the program's window needs an X server: Xvfb when no DISPLAY is set; a registry of the run's own
	x=(); [ -n "${DISPLAY:-}" ] || x=(xvfb-run -a -s "-screen 0 1280x1024x24")
	export MONO_REGISTRY_PATH=$(mktemp -d)
	trap 'rm -rf "$MONO_REGISTRY_PATH"' EXIT
	# the tests start the master stand-in on a free port of their own, not on that of a running program
	unset FORTIUS_MASTER_URL
	LD_PRELOAD=$iomap "${x[@]}" dotnet test "$here/Fortius.sln"
	;;
start)
	shift
	# quiet, but a failed build shows its errors
	dotnet build "$here/Fortius.sln" ${FORTIUS_ARTIFACTS:+--artifacts-path "$FORTIUS_ARTIFACTS"} -nologo -v q -clp:ErrorsOnly
	# -u: a file is copied where the run folder has none or an older one, so what the program saved there
	# (users, teams, settings) stays until the build's copy changes, and a file it removed comes back
	if [ "$run" != "$out" ]; then mkdir -p "$run"; cp -ru "$out/." "$run/"; fi
	export MONO_REGISTRY_PATH=${MONO_REGISTRY_PATH:-$run/registry}
	recorder=$(bin stubs/Recorder Recorder)/Recorder.exe
	# the programs the menu starts, and the desktop's opener (xdg-open, which Mono calls for URLs and
	# documents); the training programs only where their folder has been installed
	for name in executor.exe FortiusBotServer.exe analyser/analyser.exe opener/xdg-open.exe catalyst/Catalyst_Fortius.exe soldetro/soldetro.exe; do
		case $name in catalyst/*|soldetro/*) [ -d "$run/$(dirname "$name")" ] || continue ;; esac
		mkdir -p "$run/$(dirname "$name")"
		cp "$recorder" "$run/$name"
	done
	printf '#!/bin/sh\nexec mono "$(dirname "$0")/xdg-open.exe" "$@"\n' > "$run/opener/xdg-open"
	chmod +x "$run/opener/xdg-open"
	mkdir -p "$run/master"
	port=${FORTIUS_MASTER_URL##*:}; port=${port%%/*}
	mono "$(bin stubs/MasterServer MasterServer)/MasterServer.exe" "$port" "$run/master" >"$run/master/log.txt" 2>&1 &
	trap 'kill $! 2>/dev/null' EXIT
	cd "$run"
	export PATH=$run/opener:$PATH LD_PRELOAD=$iomap
	if [ -n "${DISPLAY:-}" ]; then mono Fortius.exe "$@"; else xvfb-run -a -s "-screen 0 1280x1024x24" mono Fortius.exe "$@"; fi
	;;
*)
	echo "usage: $0 test | start [arguments]" >&2
	exit 2
	;;
esac
