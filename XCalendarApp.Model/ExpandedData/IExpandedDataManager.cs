/*
 * Query side of the expanded item data. It keeps a current UTC range whose start or end can be
 * moved, and each move returns the new range. It answers item queries for a UTC span, filtered by
 * view settings and optionally by the widget filter. It also maps a model ID to its account or
 * item, searches by text, lists the categories in use, and offers subject and location
 * suggestions.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;

namespace XCalendarApp.Model.ExpandedData
{
    public interface IExpandedDataManager
    {
        IExpansionRange GetCurrentRange();

        IExpansionRange UpdateStartDateTime(UtcDateTime expandedStartDateTime);

        IExpansionRange UpdateEndDateTime(UtcDateTime expandedEndDateTime);

        UtcDateTime GetNewEndDateTime();

        List<int> GetUsedCategories();

        List<ICalendarItem> QueryCalendarItems(UtcDateTime dayStartDate, UtcDateTime dayEndDate,
                                        ViewSettings viewSettings, bool widgetFilter);

        Guid GetAccountIdForModelId(UniqueModelID uniqueModelId);

        ICalendarItem GetCalendarItemFromExpanded(UniqueModelID uniqueModelID);

        List<ICalendarItem> SearchCalendarItems(string queryText, ViewSettings viewSettings,
                                                bool future, int maxResults);

        List<string> GetSubjectSuggestions(string searchText, int maxRows);

        List<string> GetLocationSuggestions(string searchText, int maxRows);
    }

    public interface IExpansionRange
    {
        UtcDateTime UtcExpandedStartDateTime { get;  }
        UtcDateTime UtcExpandedEndDateTime { get; }
    }
}
