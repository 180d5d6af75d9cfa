#!/bin/sh
# Stand-in for the OS's address handling, set up for a run: links each address to stubs/Opener/opened
# under build/Opener, or OPENER_DIR when set (the folder the start command puts first on PATH). The
# addresses: the ones given, every address among the registry values of stubs/Registry, and the string
# table's FEEDBACK_URL.
root=$(cd "$(dirname "$0")/../.." && pwd)
dir="${OPENER_DIR:-$root/build/Opener}"
{
    for a in "$@"; do echo "$a"; done
    grep -rhoE '>[A-Za-z]+://[^<]*<' "$root/stubs/Registry" | sed 's/^>//; s/<$//'
    grep -o 'name="FEEDBACK_URL"[^<]*<value>[^<]*' "$root/002_AutodeskAutoCAD/src/Windows/Resources/StringResource.resx" | sed 's/.*<value>//'
} | while read -r address; do
    [ -n "$address" ] || continue
    mkdir -p "$(dirname "$dir/$address")"
    ln -sf "$root/stubs/Opener/opened" "$dir/$address"
done
