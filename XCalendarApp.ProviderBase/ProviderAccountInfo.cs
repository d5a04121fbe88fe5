using System.Collections.Generic;

namespace XCalendarApp.ProviderBase
{
    /// <summary>
    /// Class ProviderAccountInfo.
    /// </summary>
	public class ProviderAccountInfo
    {
        /// <summary>
        /// Gets or sets the provider account e mail.
        /// </summary>
        /// <value>The provider account e mail.</value>
        public string ProviderAccountEMail { get; set; }
        /// <summary>
        /// Gets or sets the provider account identifier.
        /// </summary>
        /// <value>The provider account identifier.</value>
        public string ProviderAccountID { get; set; }
        /// <summary>
        /// Gets or sets the default account description.
        /// </summary>
        /// <value>The default account description.</value>
		public string DefaultAccountDescription { get; set; }
	}

    /// <summary>
    /// Class ProviderCalendarInfo.
    /// </summary>
    /// <typeparam name="T"></typeparam>
	public class ProviderCalendarInfo<T>
    {
        /// <summary>
        /// Gets or sets the calendar identifier.
        /// </summary>
        /// <value>The calendar identifier.</value>
        public string CalendarID { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the timezone identifier.
        /// </summary>
        /// <value>The timezone identifier.</value>
        public string TimezoneId { get; set; }

        /// <summary>
        /// Gets or sets the provider item.
        /// </summary>
        /// <value>The provider item.</value>
        public T ProviderItem { get; set; }
        /// <summary>
        /// Gets or sets the default category identifier.
        /// </summary>
        /// <value>The default category identifier.</value>
        public int DefaultCategoryID { get; set; }
	}

    /// <summary>
    /// Class ProviderCalendarList.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <seealso cref="System.Collections.Generic.List{T}" />
	public class ProviderCalendarList<T> : List<ProviderCalendarInfo<T>>
    { }
}
