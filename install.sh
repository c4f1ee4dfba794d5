#!/usr/bin/env bash
# Installs what building, running and testing need, idempotently (../shared/RUNTIME.md):
# Debian's Mono and WinForms libraries, Xvfb, the 32-bit native libraries, and a 32-bit Mono
# runtime with libgdiplus unpacked into .runtime/ (ignored by git) with its own config file.
set -euo pipefail
cd "$(dirname "$0")"
DIR="$PWD/.runtime"
case "$(uname -m)" in
  aarch64|arm64) ARCH=armhf ;;
  *) ARCH=i386 ;;
esac
export DEBIAN_FRONTEND=noninteractive
[ "$(id -u)" = 0 ] && SUDO= || SUDO=sudo

if [ -x "$DIR/usr/bin/mono-sgen" ] && [ -f "$DIR/config" ] && [ -f "$DIR/.done" ]; then
  exit 0
fi

$SUDO dpkg --add-architecture "$ARCH"
$SUDO apt-get update -qq
$SUDO apt-get install -y -qq mono-devel libmono-system-windows-forms4.0-cil xvfb imagemagick hunspell-en-us >/dev/null
LIBS="libc6 libgssapi-krb5-2 zlib1g libcairo2 libexif12 libfontconfig1 libgif7 libglib2.0-0
  libharfbuzz0b libjpeg62-turbo libpango-1.0-0 libpangocairo-1.0-0 libpng16-16 libtiff6 libx11-6
  libdevil1c2"
$SUDO apt-get install -y -qq $(for l in $LIBS; do echo "$l:$ARCH"; done) >/dev/null

mkdir -p "$DIR/deb"
( cd "$DIR/deb" && apt-get download "mono-runtime-sgen:$ARCH" "mono-runtime-common:$ARCH" "libgdiplus:$ARCH" )
for f in "$DIR"/deb/*.deb; do dpkg -x "$f" "$DIR"; done
[ -e "$DIR/usr/lib/libmono-native.so" ] || ln -s libmono-native.so.0.0.0 "$DIR/usr/lib/libmono-native.so"
sed -e "s#\$mono_libdir/#$DIR/usr/lib/#g" \
    -e "s#target=\"[^\"]*libgdiplus.so[^\"]*\"#target=\"$DIR/usr/lib/libgdiplus.so.0\"#g" \
    /etc/mono/config > "$DIR/config"
touch "$DIR/.done"
