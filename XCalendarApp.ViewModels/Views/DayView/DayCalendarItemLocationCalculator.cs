/*
 * Lays out one day's overlapping timed items side by side, writing each item's horizontal position
 * and width as fractions of the day column. Calculate wraps the items, sorts them by start time
 * with longer items first on ties, and stretches very short items. It then packs them first-fit
 * into columns of non-overlapping items, and links each item to an overlapping item in the column
 * on its left and to items starting inside it in the column on its right. Finally it derives
 * positions from those links. The steps must run in this order because each one reads what the
 * earlier steps stored on the wrappers and in the shared columns list.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Views.DayView;

namespace XCalendarApp.ViewModels.Views.DayView;

internal class DayCalendarItemLocationCalculator
{
    /// <summary>
    /// Wrapped items in sorted order, which every later step walks; layout results pass through the
    /// wrappers to the caller's items.
    /// </summary>
    private List<DayCalendarItemLocationWrapper> calendarItems;

    public void Calculate(System.Collections.Generic.List<IDayCalendarItemLocation> calendarItems)
    {
        // Sorting by start means that any item reached by a later step which started strictly
        // earlier has already been positioned.
        this.calendarItems = calendarItems.Select(ci =>
        {
            return new DayCalendarItemLocationWrapper(ci);
        }).OrderBy(a => a.AppStartDateTime).ThenByDescending(a => a.AppEndDateTime).ToList();

        // Runs before packing, so the stretched end times decide which items overlap.
        FixMinimumDuration(this.calendarItems);

        FillMatrix();

        SetFirstParents();

        SetChildren();

        SetLocationsAndSizes();
    }

    private void FixMinimumDuration(List<DayCalendarItemLocationWrapper> calendarItems)
    {
        foreach (var calendarItem in calendarItems)
        {
            // For example, an item from 10:00 to 10:10 becomes 10:00 to 10:30, which gives it
            // enough height to show.
            if ((calendarItem.AppEndDateTime - calendarItem.AppStartDateTime).TotalMinutes < 30)
            {
                calendarItem.AppEndDateTime = calendarItem.AppStartDateTime.AddMinutes(30);

                // An item starting at 23:45 would end at 00:15 the next day, so its end is clamped
                // to that midnight.
                if (calendarItem.AppEndDateTime.Date > calendarItem.AppStartDateTime.Date)
                    calendarItem.AppEndDateTime = calendarItem.AppEndDateTime.Date;
            }
        }
    }

    private void FillMatrix()
    {
        foreach (var calendarItem in calendarItems)
        {
            bool columnFound = false;

            // First fit: the item goes into the lowest-numbered column whose last item has ended
            // by the time this one starts.
            for (int i = 0; i < columns.Count; i++)
            {
                if (columns[i].Fits(calendarItem))
                {
                    columns[i].Add(calendarItem);
                    calendarItem.ColumnNumber = i;
                    columnFound = true;
                    break;
                }
            }

            // No existing column fits, so a new column is opened on the right.
            if (!columnFound)
            {
                columns.Add(new CalendarItemColumn() { calendarItem });
                calendarItem.ColumnNumber = columns.Count - 1;
            }
        }
    }

    private void SetFirstParents()
    {
        foreach (var calendarItem in calendarItems)
        {
            if (calendarItem.ColumnNumber > 0)
            {
                // The parent is the item in the column directly to the left that is still running
                // at this item's start; items in column 0 keep no parent.
                var column = columns[calendarItem.ColumnNumber - 1];
                calendarItem.FirstParent = column.FindFirstParent(calendarItem);
            }
        }
    }

    private void SetChildren()
    {
        foreach (var calendarItem in calendarItems)
        {
            if (calendarItem.ColumnNumber < columns.Count - 1)
            {
                // Children are the items in the next column to the right that start within this
                // item's span; items in the last column get none.
                calendarItem.Children = columns[calendarItem.ColumnNumber + 1].FindChildren(calendarItem);
            }
        }
    }

    private void SetLocationsAndSizes()
    {
        foreach (var calendarItem in calendarItems)
        {
            // An item begins where its parent's box ends, or at the left edge when it has no
            // parent.
            calendarItem.RelativeLocationX = calendarItem.FirstParent == null ? 0 : calendarItem.FirstParent.RelativeLocationX + calendarItem.FirstParent.RelativeWidth;

            var nextKnownLocationRelative = GetNextKnownLocationRelative(calendarItem);

            // The space up to the next known boundary is shared by this item and its chain of
            // children. Example: X = 0, a boundary of 1 and a child depth of 2 give a width of
            // 1/3.
            calendarItem.RelativeWidth = (nextKnownLocationRelative - calendarItem.RelativeLocationX) / (calendarItem.GetChildDepth() + 1);
        }
    }

    /// <summary>
    /// Searches the columns to the right for an item that started earlier and is still running at
    /// this item's start. That item is already positioned, so its X limits the space available;
    /// with no such item the space runs to 1, the right edge.
    /// </summary>
    private double GetNextKnownLocationRelative(DayCalendarItemLocationWrapper calendarItem)
    {
        for (int i = calendarItem.ColumnNumber + 1; i < columns.Count; i++)
        {
            var childToFind = columns[i].FindStartOverlap(calendarItem);

            if (childToFind != null)
                return childToFind.RelativeLocationX;
        }

        return 1;
    }

    private List<CalendarItemColumn> columns = new List<CalendarItemColumn>();

    /// <summary>
    /// A column holds items added in start order that never overlap, so its last item always has
    /// the latest end time.
    /// </summary>
    private class CalendarItemColumn : System.Collections.Generic.List<DayCalendarItemLocationWrapper>
    {
        public bool Fits(DayCalendarItemLocationWrapper calendarItem)
        {
            if (this.Count == 0)
                return true;

            // Touching items, where one ends exactly as the next starts, may share a column.
            return this.Last().AppEndDateTime <= calendarItem.AppStartDateTime;
        }

        public DayCalendarItemLocationWrapper FindFirstParent(DayCalendarItemLocationWrapper calendarItem)
        {
            // Returns the first item in this column whose span covers the given item's start, or
            // null.
            return this.Where(a => a.AppStartDateTime <= calendarItem.AppStartDateTime).Where(a => a.AppEndDateTime > calendarItem.AppStartDateTime).FirstOrDefault();
        }

        public List<DayCalendarItemLocationWrapper> FindChildren(DayCalendarItemLocationWrapper calendarItem)
        {
            // Collects items that start at or after the given item's start and before its end.
            return this.Where(a => a.AppStartDateTime >= calendarItem.AppStartDateTime).Where(a => a.AppStartDateTime < calendarItem.AppEndDateTime).ToList();
        }

        public IDayCalendarItemLocation FindStartOverlap(IDayCalendarItemLocation calendarItem)
        {
            // Unlike FindFirstParent, this requires a strictly earlier start, so items with an
            // equal start are not treated as boundaries.
            return this.Where(a => a.AppStartDateTime < calendarItem.AppStartDateTime).Where(a => a.AppEndDateTime > calendarItem.AppStartDateTime).FirstOrDefault();
        }
    }

    /// <summary>
    /// Forwards times and layout values to the wrapped item and adds column and link data that is
    /// used only during the calculation.
    /// </summary>
    private class DayCalendarItemLocationWrapper : IDayCalendarItemLocation
    {
        private IDayCalendarItemLocation calendarItem;

        public DayCalendarItemLocationWrapper(IDayCalendarItemLocation calendarItem)
        {
            this.calendarItem = calendarItem;
        }

        public AppDateTime AppStartDateTime
        {
            get
            {
                return calendarItem.AppStartDateTime;
            }
        }

        public AppDateTime AppEndDateTime
        {
            get
            {
                return calendarItem.AppEndDateTime;
            }

            set
            {
                calendarItem.AppEndDateTime = value;
            }
        }

        public int ColumnNumber { get; set; }

        public IDayCalendarItemLocation FirstParent { get; set; }

        public System.Collections.Generic.List<DayCalendarItemLocationWrapper> Children { get; set; }

        public double RelativeWidth
        {
            get
            {
                return this.calendarItem.RelativeWidth;
            }

            set
            {
                this.calendarItem.RelativeWidth = value;
            }
        }

        public double RelativeLocationX
        {
            get
            {
                return this.calendarItem.RelativeLocationX;
            }

            set
            {
                this.calendarItem.RelativeLocationX = value;
            }
        }

        /// <summary>
        /// Counts the longest chain of children below this item. For example, a child that itself
        /// has children gives a depth of 2.
        /// </summary>
        public int GetChildDepth()
        {
            if (this.Children == null || Children.Count == 0)
                return 0;
            return this.Children.Max(c => c.GetChildDepth()) + 1;
        }
    }
}
