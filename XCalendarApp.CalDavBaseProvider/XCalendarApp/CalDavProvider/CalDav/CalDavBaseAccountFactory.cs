/*
 * Base factory for CalDAV accounts, which do not use OAuth2, so asking for the OAuth2 sign-in
 * throws NotSupportedException. Account creation is fixed to the base implementation.
 */
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;
using BraneLin.Apps.Common.OAuth;

namespace XCalendarApp.CalDavProvider.CalDav
{
    public abstract class CalDavBaseAccountFactory<T> : AccountFactoryProviderBase<T> where T : class, ICalendarAccount
    {
        public override IOAuth2Signin OAuth2Signin
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Sealed, so derived factories cannot change how accounts are created.
        /// </summary>
        protected sealed override T New()
        {
            return base.New();
        }
    }
}
