/*
 * Gathers the Android resource ids of the search page into nested static classes, one per layout
 * or view. Search code can then name them as, for example,
 * SearchViewResources.Layout.SearchViewFragment or SearchViewResources.Search.Id. Each value is a
 * compile-time constant taken from the generated Resource class, so a renamed or removed resource
 * makes this class fail to compile rather than fail at run time.
 */
namespace XCalendarApp.Native.Droid
{
    /// <summary>
    /// Resource ids of the search page (layout SearchViewFragment) and of its result rows (layout
    /// SearchViewItem).
    /// </summary>
    public static class SearchViewResources
    {
        public static class Layout
        {
            public const int SearchViewFragment = Resource.Layout.SearchViewFragment;
            public const int SearchViewItem = Resource.Layout.SearchViewItem;
        }

        public static class Title
        {
            public const int Id = Resource.Id.txtTitle;
        }

        public static class Search
        {
            public const int Id = Resource.Id.txtSearch;
        }

        public static class Tab
        {
            public const int Id = Resource.Id.tabSearch;
        }

        public static class List
        {
            public const int Id = Resource.Id.searchResults;
        }

        public static class ResultsText
        {
            public const int Id = Resource.Id.lblResultsText;
        }

        public static class SearchItem
        {
            public const int Id = Resource.Id.txtSearchItem;
        }

        public static class ItemDate
        {
            public const int Id = Resource.Id.txtSearchItemDate;
        }

        public static class ItemLocation
        {
            public const int Id = Resource.Id.txtSearchItemLocation;
        }
    }
}
