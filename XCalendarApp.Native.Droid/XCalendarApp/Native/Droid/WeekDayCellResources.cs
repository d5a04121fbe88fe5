namespace XCalendarApp.Native.Droid
{
    /// <summary>
    /// Resource id of the day tile of the week view (layout week_day_cell).
    /// </summary>
    public static class WeekDayCellResources
    {
        public static class Layout
        {
            public const int Id = Resource.Layout.week_day_cell;
        }
    }
}
