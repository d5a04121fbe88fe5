#!/usr/bin/env bash
# Lists the resource names the Android code uses (Resource.Id.x, Resource.Layout.x, ... and the
# _Microsoft.Android.Resource.Designer.Resource.Kind.x spelling; Android.Resource.* framework names are not app
# names and are left out) that the class written by gen-resource.sh lacks.
#
#   stubs/Android/resources/check-names.sh RESOURCE.cs [-x EXCLUDED] [PATH...]
#
# PATH...: folders or .cs files to search, relative to the repository root (default: BraneLin.Apps.Common.Droid
# PrideTia.Apps.Native.Droid XCalendarApp.Common.Droid XCalendarApp.Native.Droid). EXCLUDED: a file whose
# lines (first tab-separated column; '#' lines skipped) name files or folders left out of the build; they are
# not searched. Prints "missing: Kind.Name" for each name not found and exits 1 if there is any.
set -euo pipefail

if [ $# -lt 1 ]; then
    echo "usage: $0 RESOURCE.cs [-x EXCLUDED] [PATH...]" >&2
    exit 2
fi
resource_cs=$(realpath "$1")
shift
excluded=/dev/null
if [ "${1:-}" = -x ]; then
    excluded=$(realpath "$2")
    shift 2
fi
root=$(cd "$(dirname "$0")/../../.." && pwd)
cd "$root"
[ $# -gt 0 ] || set -- BraneLin.Apps.Common.Droid PrideTia.Apps.Native.Droid XCalendarApp.Common.Droid XCalendarApp.Native.Droid

find "$@" -name '*.cs' | sort | perl -e '
    my ($excluded, $resource_cs) = @ARGV;
    open(my $x, "<", $excluded) or die;
    my @out = grep { length } map { chomp; s/\t.*//; /^#/ ? () : ($_) } <$x>;
    my %defined;
    open(my $r, "<", $resource_cs) or die;
    my $kind;
    while (<$r>) {
        $kind = $1 if /^        public partial class (\w+)/;
        $defined{"$kind.$1"} = 1 if $kind && /public (?:const int|static int\[\]) \@?(\w+) =/;
    }
    my (%used, $missing);
    while (my $file = <STDIN>) {
        chomp $file;
        next if grep { $file eq $_ || index($file, /[\/_]$/ ? $_ : "$_/") == 0 } @out;
        open(my $f, "<", $file) or die "$file: $!";
        local $/;
        my $text = <$f>;
        while ($text =~ /([\w.]*)\bResource\.(Id|Layout|Menu|Drawable|Color|Dimension|Styleable|Style|Animation|Animator|Mipmap|Xml|Attribute|Array|String|Boolean|Integer|Plurals|Raw|Font|Interpolator)\.(\w+)/g) {
            next if $1 eq "Android.";
            $used{"$2.$3"} = 1;
        }
    }
    for (sort keys %used) {
        next if $defined{$_};
        print "missing: $_\n";
        $missing++;
    }
    printf "%d names used, %d missing\n", scalar(keys %used), $missing // 0;
    exit($missing ? 1 : 0);
' "$excluded" "$resource_cs"
