#!/bin/bash
# Builds, tests and starts the program under Mono.
#   ./fortius.sh test           build everything and run the tests
#   ./fortius.sh start [args]   build, install the stand-in programs into the run folder and start
#                               Fortius.exe there (under Xvfb when no DISPLAY is set)
# Both load stubs/iomap (see its top comment) so that the code's backslash paths work.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
run=$here/001_Fortius/bin/Debug/net48
iomap=$here/stubs/iomap/bin/libiomap.so
mkdir -p "$(dirname "$iomap")"
gcc -shared -fPIC -O2 -o "$iomap" "$here/stubs/iomap/iomap.c" -ldl
export MONO_IOMAP=all
case "${1:-}" in
test)
	LD_PRELOAD=$iomap dotnet test "$here/Fortius.sln"
	;;
start)
	shift
	dotnet build "$here/Fortius.sln" >/dev/null
	recorder=$here/stubs/Recorder/bin/Debug/net48/Recorder.exe
	# the programs the menu starts, and the desktop's opener (xdg-open, which Mono calls for URLs and documents)
	for name in executor.exe FortiusBotServer.exe catalyst/Catalyst_Fortius.exe analyser/analyser.exe opener/xdg-open.exe; do
		mkdir -p "$run/$(dirname "$name")"
		cp "$recorder" "$run/$name"
	done
	printf '#!/bin/sh\nexec mono "$(dirname "$0")/xdg-open.exe" "$@"\n' > "$run/opener/xdg-open"
	chmod +x "$run/opener/xdg-open"
	cd "$run"
	export PATH=$run/opener:$PATH LD_PRELOAD=$iomap
	if [ -n "${DISPLAY:-}" ]; then exec mono Fortius.exe "$@"; fi
	exec xvfb-run -a -s "-screen 0 1280x1024x24" mono Fortius.exe "$@"
	;;
*)
	echo "usage: $0 test | start [arguments]" >&2
	exit 2
	;;
esac
