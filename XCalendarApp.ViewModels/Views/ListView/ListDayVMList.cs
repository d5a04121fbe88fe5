/*
 * A list of list-view days whose Equals compares the counts, then each day in order through
 * ListDayVM.Equals.
 */
namespace XCalendarApp.ViewModels.Views.ListView
{
    public class ListDayVMList : List<ListDayVM>
    {
        public bool Equals(ListDayVMList y)
        {
            var x = this;
            if (x.Count != y.Count) return false;
            for (var i = 0; i < x.Count; i++)
            {
                if (!x[i].Equals(y[i])) return false;
            }
            return true;
        }
    }
}
