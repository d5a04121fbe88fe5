#!/usr/bin/env bash
# Compiles the app's Android resources with Debian's aapt and writes the C# resource designer class the code
# reads its resource ids from.
#
#   stubs/Android/resources/gen-resource.sh OUT.cs
#
# Resource folders (repository-relative, in this order; a folder that does not exist is skipped):
#   XCalendarApp.Native.Droid/Resources  PrideTia.Apps.Native.Droid/Resources  BraneLin.Apps.Common.Droid/Resources
# with the manifest XCalendarApp.Native.Droid/AndroidManifest.xml (package biz.branelin.dallalin) and the framework
# resources of /usr/share/android-framework-res/framework-res.apk (packages aapt and android-framework-res,
# installed with apt-get when missing).
#
# Writes:
#   OUT.cs                       namespace _Microsoft.Android.Resource.Designer, public partial class Resource with
#                                nested public partial classes Animation, Attribute, Color, Dimension, Drawable, Id,
#                                Layout, Menu, Mipmap, String, Style, Styleable, Xml (as far as there are such
#                                resources): "public const int Name = 0x7f......;" for every resource, and for each
#                                styleable "public static int[] Name = new int[] { attr ids };" plus
#                                "public const int Name_attr = index;". Names are the ones the code uses
#                                (Resource.Layout.DialogAbout, Resource.Style.MyTheme_NoActionBar, ...).
#   ResourceFiles.cs (beside OUT.cs)
#                                _Microsoft.Android.Resource.Designer.ResourceFiles:
#                                  string[] Directories            the resource folders above, repository-relative,
#                                                                  in aapt's order (the first one wins);
#                                  Dictionary<int, string> Files   resource id -> its file, repository-relative
#                                                                  (layout/, menu/, xml/, drawable/, mipmap/, anim/...).
#                                The values (strings, colours, dimensions, styles) are read from the values/*.xml
#                                files of those folders.
#   resource-names.tsv (beside OUT.cs)
#                                kind <TAB> name aapt saw <TAB> name the code uses <TAB> file, one line per
#                                resource file (see below).
#
# File names: aapt accepts only [a-z0-9_.] in resource file names, but the code names some layouts and drawables
# with capitals (Resource.Layout.DialogAbout, Resource.Drawable.emoji_google_Flags). The folders keep the files
# under the names the code uses; this script copies them to a temporary folder under lower-case names, rewrites
# references to them ("@layout/widgetIcon") to match, runs aapt there, and writes each constant back under the
# file's own name. Ids, strings and other values keep their case in aapt, so they need no mapping.
set -euo pipefail

if [ $# -ne 1 ]; then
    echo "usage: $0 OUT.cs" >&2
    exit 2
fi
out_cs=$(realpath -m "$1")
out_dir=$(dirname "$out_cs")
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../../.." && pwd)
framework=/usr/share/android-framework-res/framework-res.apk
manifest=XCalendarApp.Native.Droid/AndroidManifest.xml

if ! command -v aapt >/dev/null 2>&1 || [ ! -f "$framework" ]; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get install -y -q aapt android-framework-res >/dev/null 2>&1 ||
        { apt-get update -q >/dev/null && apt-get install -y -q aapt android-framework-res >/dev/null; }
fi

dirs=()
for d in XCalendarApp.Native.Droid/Resources PrideTia.Apps.Native.Droid/Resources BraneLin.Apps.Common.Droid/Resources; do
    [ -d "$root/$d" ] && dirs+=("$d")
done

work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
mkdir -p "$work/gen" "$out_dir"

# Copy each folder under lower-case file names and list the files: kind, aapt's name, code's name, file.
: > "$work/names.tsv"
n=0
for d in "${dirs[@]}"; do
    stage="$work/res$n"
    n=$((n + 1))
    (cd "$root/$d" && find . -type f | sort) | while read -r f; do
        f=${f#./}
        sub=${f%%/*}
        file=${f#*/}
        lower=$(printf '%s' "$file" | tr 'A-Z' 'a-z')
        if [ -e "$stage/$sub/$lower" ]; then
            echo "gen-resource.sh: $d/$f and another file differ only in case" >&2
            exit 1
        fi
        mkdir -p "$stage/$sub"
        cp "$root/$d/$f" "$stage/$sub/$lower"
        if [ "${sub%%-*}" != values ]; then
            printf '%s\t%s\t%s\t%s\n' "${sub%%-*}" "${lower%%.*}" "${file%%.*}" "$d/$f" >> "$work/names.tsv"
        fi
    done
done
cp "$root/$manifest" "$work/AndroidManifest.xml"

# References to renamed files: @kind/Name -> @kind/name.
perl -i -pe '
    BEGIN {
        open(my $t, "<", "'"$work"'/names.tsv") or die;
        while (<$t>) { chomp; my ($k, $l, $c) = split /\t/; $map{"$k/$c"} = $l if $l ne $c; }
    }
    s{\@(\+?)(?:([\w.]+):)?(\w+)/([\w.]+)}{ my $m = $map{"$3/$4"}; (defined $m && !defined $2) ? "\@$1$3/$m" : $& }ge;
' "$work/AndroidManifest.xml" $(find "$work" -path "$work/res*" -name '*.xml')

sources=()
for ((i = 0; i < n; i++)); do
    sources+=(-S "$work/res$i")
done
aapt package -f -m -J "$work/gen" -M "$work/AndroidManifest.xml" "${sources[@]}" -I "$framework" --auto-add-overlay

rjava=$(find "$work/gen" -name R.java)
perl "$here/r-to-cs.pl" "$rjava" "$work/names.tsv" "$out_cs" "$out_dir/ResourceFiles.cs" "${dirs[@]}"
cp "$work/names.tsv" "$out_dir/resource-names.tsv"
echo "gen-resource.sh: wrote $out_cs, $out_dir/ResourceFiles.cs and $out_dir/resource-names.tsv"
