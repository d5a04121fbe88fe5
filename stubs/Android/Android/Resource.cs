// Stands in for Mono.Android's Android.Resource (the framework's android.R) with the names the app uses;
// the values are those of the framework (aapt dump of framework-res.apk).
namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int ColorBackground = 0x01010031;
            public const int SelectableItemBackground = 0x0101030e;
            public const int StateChecked = 0x010100a0;
            public const int TextAppearanceListItemSecondary = 0x01010432;
            public const int TextColorPrimary = 0x01010036;
            public const int TextColorSecondary = 0x01010038;
            public const int TextColorTertiary = 0x01010212;
        }

        public sealed class Id
        {
            public const int Content = 0x01020002;
            public const int Home = 0x0102002c;
            public const int Text1 = 0x01020014;
            public const int Text2 = 0x01020015;
        }

        public sealed class Layout
        {
            public const int SimpleDropDownItem1Line = 0x0109000a;
            public const int SimpleListItem2 = 0x01090004;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }

        public sealed class Style
        {
            public const int TextAppearance = 0x0103003e;
            public const int TextAppearanceLarge = 0x01030042;
            public const int TextAppearanceSmall = 0x01030046;
        }
    }

    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}
