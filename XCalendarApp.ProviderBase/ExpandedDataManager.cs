/*
 * Reads and updates the store of expanded calendar items and the saved expansion range. Each
 * method opens its own UnitOfWork and disposes it before returning, so no state is kept between
 * calls. Range updates read, change, write and commit inside one transaction and return the
 * updated entity. Queries and searches drop the view's excluded categories and keep only the RSVP
 * states that the ShowUnansweredInvites setting selects.
 */
namespace XCalendarApp.ProviderBase
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.Settings;
    using Common.Timezones;
    using Model.Data;
    using Model.ExpandedData;
    using Model.Settings;
    using SQLite;

    public class ExpandedDataManager : IExpandedDataManager
    {
        private static List<RsvpType> queryRsvpStatusNoUnanswered = new List<RsvpType>{RsvpType.NotResponded, RsvpType.YesRsvp, RsvpType.NoRsvp};

        /// <summary>
        /// The same as the first list, plus UnansweredInvite.
        /// </summary>
        private static List<RsvpType> queryRsvpStatusWithUnanswered = new List<RsvpType> { RsvpType.NotResponded, RsvpType.YesRsvp, RsvpType.NoRsvp, RsvpType.UnansweredInvite };

        public IExpansionRange GetCurrentRange()
        {
            using (var unitOfWork = new UnitOfWork(false, false, "GetCurrentRange"))
            {
                return unitOfWork.CIExpandedSettings.Get();
            }
        }

        public IExpansionRange UpdateStartDateTime(UtcDateTime expandedStartDateTime)
        {
            using (var unitOfWork = new UnitOfWork(false, false, "UpdateStartDateTime"))
            using (var trans = unitOfWork.StartTransaction("UpdateStartDateTime"))
            {
                // Only the start is changed; the stored end date is written back as it was read,
                // in the same transaction.
                var entity = unitOfWork.CIExpandedSettings.Get();
                entity.UtcExpandedStartDateTime = expandedStartDateTime;
                unitOfWork.CIExpandedSettings.Update(entity);
                trans.Commit();
                return entity;
            }
        }

        public IExpansionRange UpdateEndDateTime(UtcDateTime expandedEndDateTime)
        {
            using (var unitOfWork = new UnitOfWork(false, false, "UpdateEndDateTime"))
            using (var trans = unitOfWork.StartTransaction("UpdateEndDateTime"))
            {
                var entity = unitOfWork.CIExpandedSettings.Get();
                entity.UtcExpandedEndDateTime = expandedEndDateTime;
                unitOfWork.CIExpandedSettings.Update(entity);
                trans.Commit();
                return entity;
            }
        }

        public UtcDateTime GetNewEndDateTime()
        {
            // Twenty-five months from today, then moved to the first of that month: from the 15th
            // of month M the result is the 1st of month M+25.
            var result = UtcDateTime.Today.AddMonths(25);
            result = result.GetFirstDayOfMonth();
            return result;
        }

        private static List<RsvpType> queryRsvpStatus
        {
            // Chosen on every call, so a change to ShowUnansweredInvites applies to the next
            // query.
            get { return ApplicationSettings.Instance.ShowUnansweredInvites ? queryRsvpStatusWithUnanswered : queryRsvpStatusNoUnanswered; }
        }

        public List<ICalendarItem> QueryCalendarItems(UtcDateTime dayStartDate, UtcDateTime dayEndDate, ViewSettings viewSettings, bool widgetFilter)
        {
            using (var unitOfWork = new UnitOfWork(true, false, "QueryCalendarItems"))
            {
                // ToList builds the result list while the UnitOfWork is still open, before the
                // using block disposes it.
                return unitOfWork.CIExpanded.Query(dayStartDate, dayEndDate, viewSettings.ExcludedCategories.ToList(), queryRsvpStatus, widgetFilter).ToList();
            }
        }

        public List<ICalendarItem> SearchCalendarItems(string queryText, ViewSettings viewSettings, bool future, int maxResults)
        {
            using (var unitOfWork = new UnitOfWork(true, false, "SearchCalendarItems"))
            {
                // Search results are capped by maxResults and filtered the same way as
                // QueryCalendarItems.
                return unitOfWork.CIExpanded.Search(queryText, viewSettings.ExcludedCategories.ToList(), queryRsvpStatus, future, maxResults).ToList();
            }
        }

        public List<int> GetUsedCategories()
        {
            using (var unitOfWork = new UnitOfWork(true, false, "GetUsedCategories"))
            {
                return unitOfWork.CIExpanded.GetUsedCategories();
            }
        }

        public Guid GetAccountIdForModelId(UniqueModelID uniqueModelID)
        {
            using (var unitOfWork = new UnitOfWork(true, false, "GetAccountIdForModelId"))
            {
                // Appointment items are tried before contact items; Guid.Empty means neither table
                // has the id.
                var ai = unitOfWork.AppointmentItems.Get(uniqueModelID.ID);
                if (ai != null)
                {
                    return ai.AccountID;
                }

                var ci = unitOfWork.ContactItems.Get(uniqueModelID.ID);
                if (ci != null)
                {
                    return ci.AccountID;
                }

                return Guid.Empty;
            }
        }

        public ICalendarItem GetCalendarItemFromExpanded(UniqueModelID uniqueModelID)
        {
            using (var unitOfWork = new UnitOfWork(true, false, "GetCalendarItemFromExpanded"))
            {
                // The expanded store is looked up by the string form of the id.
                return unitOfWork.CIExpanded.GetByUniqueModelID((uniqueModelID).ToString());
            }
        }

        public List<string> GetSubjectSuggestions(string searchText, int maxRows)
        {
            using (var unitOfWork = new UnitOfWork(true, false, "GetSubjectSuggestions"))
            {
                return unitOfWork.CIExpanded.GetSubjectSuggestions(searchText, maxRows);
            }
        }

        public List<string> GetLocationSuggestions(string searchText, int maxRows)
        {
            using (var unitOfWork = new UnitOfWork(true, false, "GetLocationSuggestions"))
            {
                return unitOfWork.CIExpanded.GetLocationSuggestions(searchText, maxRows);
            }
        }
    }
}
