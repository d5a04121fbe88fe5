namespace XCalendarApp.Native.Droid
{
    /// <summary>
    /// Resource ids of one appointment row in a day tile of the week view (layout
    /// calendar_item_cell): the time, the text and the view that carries the appointment colour.
    /// </summary>
    public static class CalendarItemCellResources
    {
        public static class Layout
        {
            public const int Id = Resource.Layout.calendar_item_cell;
        }

        public static class Time
        {
            public const int Id = Resource.Id.txtCalendarItemTime;
        }

        public static class Text
        {
            public const int Id = Resource.Id.txtCalendarItemText;
        }

        public static class Color
        {
            public const int Id = Resource.Id.layoutCalendarItemColor;
        }
    }
}
