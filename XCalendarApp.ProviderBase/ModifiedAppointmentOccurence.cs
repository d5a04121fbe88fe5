using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ProviderBase
{
    /// <summary>
    /// Modified means, that one of AppointmentOccurence were modified
    /// It is different from the Appointment in the the date part of the StartTime
    /// Class ModifiedAppointmentOccurence.
    /// </summary>
    /// <seealso cref="AppointmentOccurence" />
    public class ModifiedAppointmentOccurence : AppointmentOccurence
    {
        #region OriginalStartDateTime

        /// <summary>
        /// The original start date time
        /// </summary>
        private TZDateTime originalStartDateTime;

        /// <summary>
        /// Gets the original start date time.
        /// </summary>
        /// <value>The original start date time.</value>
        public override TZDateTime OriginalStartDateTime
        {
            get
            {
                return this.originalStartDateTime;
            }
        }

        #endregion // OriginalStartDateTime

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifiedAppointmentOccurence" /> class.
        /// </summary>
        /// <param name="parentAppointment">The parent appointment.</param>
        /// <param name="startDateTime">The start date time.</param>
        /// <param name="endDateTime">The end date time.</param>
        /// <param name="originalStartDateTime">The original start date time.</param>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        /// <param name="uniqueModelID">The unique model identifier.</param>
        public ModifiedAppointmentOccurence(IAppointment parentAppointment,
                                    TZDateTime startDateTime, TZDateTime endDateTime, TZDateTime originalStartDateTime,
                                    AppointmentSupportedType enabled,
                                    UniqueModelID uniqueModelID)
            : base(parentAppointment, startDateTime, endDateTime, enabled, uniqueModelID)
        {
            // The start the occurrence had before it was edited; it identifies which slot in the
            // series this occurrence replaces.
            this.originalStartDateTime = originalStartDateTime;

            // Replaces the ID set by the base constructor, combining it with the original start so
            // each edited occurrence of one series gets its own ID even when its new start has
            // moved. It relies on the original start, not the edited one, so the ID stays the same
            // if the occurrence is moved again.
            this.uniqueModelID = new UniqueModelID(uniqueModelID, originalStartDateTime);
        }
    }
}
