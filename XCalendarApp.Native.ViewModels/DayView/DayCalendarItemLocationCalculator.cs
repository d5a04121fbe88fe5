/*
 * Lays out overlapping items of one day side by side by writing each item's horizontal offset and
 * width as fractions of the full width. Items are sorted by start and packed greedily into
 * columns. Each item is linked to the item in the column on its left that is running when it
 * starts, and to the items in the column on its right that start while it runs. From those links
 * it gets an offset and a width. Calculate must run these steps in this order, because each step
 * reads what the step before it stored on the wrappers and in the columns. The wrapper writes the
 * end time, offset and width straight back to the caller's items.
 */
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Timezones;

namespace XCalendarApp.Native.ViewModels.DayView
{
    class DayCalendarItemLocationCalculator
    {
        /// <summary>
        /// Fits compares only with the last item, which is enough because items arrive sorted by
        /// start. For example, a last item ending at 10:00 lets an item starting at 10:00 join.
        /// </summary>
        class CalendarItemColumn : List<DayCalendarItemLocationWrapper>
        {
            public bool Fits(DayCalendarItemLocationWrapper calendarItem)
            {
                if (this.Count == 0)
                {
                    return true;
                }
                DayCalendarItemLocationWrapper lastItem = this.Last();
                return lastItem.AppEndDateTime <= calendarItem.AppStartDateTime;
            }

            /// <summary>
            /// Returns the first item in this column that is still running at the moment the given
            /// item starts, using the rule start &lt;= its start &lt; end, or null if there is
            /// none.
            /// </summary>
            public DayCalendarItemLocationWrapper FindFirstParent(DayCalendarItemLocationWrapper calendarItem)
            {
                return this.Where(a => a.AppStartDateTime <= calendarItem.AppStartDateTime).Where(a => a.AppEndDateTime > calendarItem.AppStartDateTime).FirstOrDefault();
            }
            /// <summary>
            /// Returns the items in this column that start within the given item's [start, end)
            /// span.
            /// </summary>
            public List<DayCalendarItemLocationWrapper> FindChildren(DayCalendarItemLocationWrapper calendarItem)
            {
                return this.Where(a => a.AppStartDateTime >= calendarItem.AppStartDateTime).Where(a => a.AppStartDateTime < calendarItem.AppEndDateTime).ToList();
            }
            /// <summary>
            /// Unlike FindFirstParent, this needs a strictly earlier start, so an item starting at
            /// the same moment does not count.
            /// </summary>
            public IDayCalendarItemLocation FindStartOverlap(IDayCalendarItemLocation calendarItem)
            {
                return this.Where(a => a.AppStartDateTime < calendarItem.AppStartDateTime).Where(a => a.AppEndDateTime > calendarItem.AppStartDateTime).FirstOrDefault();
            }
        }
        /// <summary>
        /// Forwards times, width and offset to the wrapped item so the results land on the caller's
        /// objects, and adds the bookkeeping used only during layout.
        /// </summary>
        class DayCalendarItemLocationWrapper : IDayCalendarItemLocation
        {
            private IDayCalendarItemLocation calendarItem;
            public DayCalendarItemLocationWrapper(IDayCalendarItemLocation calendarItem)
            {
                this.calendarItem = calendarItem;
            }

            #region IDayCalendarItemLocation Members

            public AppDateTime AppStartDateTime
            {
                get { return calendarItem.AppStartDateTime; }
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

            #endregion

            public int ColumnNumber { get; set; }
            public IDayCalendarItemLocation FirstParent { get; set; }
            public List<DayCalendarItemLocationWrapper> Children { get; set; }
            public double RelativeWidth
            {
                get
                {
                    return calendarItem.RelativeWidth;
                }
                set
                {
                    calendarItem.RelativeWidth = value;
                }
            }

            public double RelativeLocationX
            {
                get
                {
                    return calendarItem.RelativeLocationX;
                }
                set
                {
                    calendarItem.RelativeLocationX = value;
                }
            }

            /// <summary>
            /// Returns the longest chain of children toward the right. If A has child B and B has
            /// child C, then A returns 2.
            /// </summary>
            public int GetChildDepth()
            {
                if (Children == null || Children.Count == 0)
                {
                    return 0;
                }
                else
                {
                    return Children.Max(c => c.GetChildDepth()) + 1;
                }
            }
        }

        List<CalendarItemColumn> columns = new List<CalendarItemColumn>();
        List<DayCalendarItemLocationWrapper> calendarItems;
        public void Calculate(List<IDayCalendarItemLocation> calendarItems)
        {
            // Ties on start put the later end first, so the longer item of two that start together
            // gets the lower column.
            this.calendarItems = calendarItems.Select(ci => new DayCalendarItemLocationWrapper(ci)).OrderBy(a => a.AppStartDateTime).ThenByDescending(a => a.AppEndDateTime).ToList();
            FixMinimumDuration(this.calendarItems);
            FillMatrix();
            SetFirstParents();
            SetChildren();
            SetLocationsAndSizes();
        }

        /// <summary>
        /// Items shorter than 30 minutes are stretched to 30 minutes on the caller's item as well.
        /// One that would cross midnight is cut at the next midnight, so a 23:50 start ends at
        /// 00:00 and keeps only 10 minutes.
        /// </summary>
        private void FixMinimumDuration(List<DayCalendarItemLocationWrapper> calendarItems)
        {
            foreach (DayCalendarItemLocationWrapper calendarItem in calendarItems)
            {
                if ((calendarItem.AppEndDateTime - calendarItem.AppStartDateTime).TotalMinutes < 30)
                {
                    calendarItem.AppEndDateTime = calendarItem.AppStartDateTime.AddMinutes(30);
                    if (calendarItem.AppEndDateTime.Date > calendarItem.AppStartDateTime.Date)
                    {
                        calendarItem.AppEndDateTime = calendarItem.AppEndDateTime.Date;
                    }
                }
            }
        }

        /// <summary>
        /// Example: A 9:00–11:00 goes to column 0. B 9:30–10:00 fails column 0 and opens column 1.
        /// C 10:00–12:00 fails column 0, where A ends at 11:00, and fits column 1, where B ends at
        /// 10:00.
        /// </summary>
        private void FillMatrix()
        {
            foreach (DayCalendarItemLocationWrapper calendarItem in this.calendarItems)
            {
                bool fits = false;
                for (int columnIndex = 0; columnIndex < columns.Count; columnIndex++)
                {
                    if (columns[columnIndex].Fits(calendarItem))
                    {
                        columns[columnIndex].Add(calendarItem);
                        calendarItem.ColumnNumber = columnIndex;
                        fits = true;
                        break;
                    }
                }
                if (!fits)
                {
                    columns.Add(new CalendarItemColumn { calendarItem });
                    calendarItem.ColumnNumber = columns.Count - 1;
                }
            }
        }

        /// <summary>
        /// A parent is looked for only in the column directly to the left. Items in column 0 keep a
        /// null parent.
        /// </summary>
        private void SetFirstParents()
        {
            foreach (DayCalendarItemLocationWrapper calendarItem in this.calendarItems)
            {
                if (calendarItem.ColumnNumber > 0)
                {
                    CalendarItemColumn parentColumn = columns[calendarItem.ColumnNumber - 1];
                    calendarItem.FirstParent = parentColumn.FindFirstParent(calendarItem);
                }
            }
        }

        /// <summary>
        /// Children are looked for only in the column directly to the right. Items in the last
        /// column keep a null list, which GetChildDepth treats as depth 0.
        /// </summary>
        private void SetChildren()
        {
            foreach (var calendarItem in this.calendarItems)
            {
                if (calendarItem.ColumnNumber < columns.Count - 1)
                {
                    calendarItem.Children = columns[calendarItem.ColumnNumber + 1].FindChildren(calendarItem);
                }
            }
        }


        /// <summary>
        /// Each item starts where its parent ends, or at 0 without a parent. It then splits the
        /// space up to the next known offset evenly with its chain of descendants. With nothing to
        /// the right, the space ends at 1, so an item at 0 with child depth 2 gets a width of 1/3.
        /// </summary>
        private void SetLocationsAndSizes()
        {
            foreach (DayCalendarItemLocationWrapper calendarItem in this.calendarItems)
            {
                calendarItem.RelativeLocationX = calendarItem.FirstParent == null ? 0 : calendarItem.FirstParent.RelativeLocationX + calendarItem.FirstParent.RelativeWidth;
                double nextLocationRelative = GetNextKnownLocationRelative(calendarItem);
                calendarItem.RelativeWidth = (nextLocationRelative - calendarItem.RelativeLocationX) / (calendarItem.GetChildDepth() + 1);
            }
        }

        /// <summary>
        /// Scans the columns to the right for an item that began earlier and is still running when
        /// this item starts, and takes that item's offset as the limit. Such an item starts
        /// earlier, so it comes earlier in the sorted list. If none is found, 1, the right edge, is
        /// the limit.
        /// </summary>
        private double GetNextKnownLocationRelative(DayCalendarItemLocationWrapper calendarItem)
        {
            for (int i = calendarItem.ColumnNumber + 1; i < columns.Count; i++)
            {
                var nextItem = columns[i].FindStartOverlap(calendarItem);
                if(nextItem != null)
                {
                    return nextItem.RelativeLocationX;
                }
            }
            return 1;
        }
    }
}
