/*
 * Maps a unique model ID to an account ID.
 */
using XCalendarApp.Model.Data;

namespace XCalendarApp.Model.Repositories;

public interface ICalendarItemRepository {
        Guid AccountIdForModelId(UniqueModelID uniqueModelId);
    }
