#!/bin/sh
# Builds the Windows API stand-in libwin32.so from win32.c, and maps user32.dll and gdi32.dll to it
# in the Presenter.exe.config of each directory given (e.g. src/bin/Debug/net48): the <dllmap>
# lines go into the config that the build wrote there (its binding redirects are kept), or into
# a new one. Run it again after each build that rewrites Presenter.exe.config.
set -e
here=$(cd "$(dirname "$0")" && pwd)
lib="$here/libwin32.so"
gcc -std=gnu99 -O2 -Wall -shared -fPIC -fvisibility=hidden -o "$lib" "$here/win32.c" \
    -lX11 -lXfixes -lXRes -l:libgdiplus.so.0 -lpthread
maps=""
for dll in user32.dll user32 gdi32.dll gdi32; do maps="$maps  <dllmap dll=\"$dll\" target=\"$lib\"/>\n"; done
for dir in "$@"; do
    cfg="$dir/Presenter.exe.config"
    [ -f "$cfg" ] || printf '<configuration>\n</configuration>\n' > "$cfg"
    sed -i -e '/<dllmap dll="\(user32\|gdi32\)/d' -e "s|</configuration>|$maps</configuration>|" "$cfg"
done
