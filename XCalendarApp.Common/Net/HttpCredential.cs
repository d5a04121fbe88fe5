namespace XCalendarApp.Common.Net
{
    /// <summary>
    /// Account details passed to the handler factory for server authentication.
    /// </summary>
    public class HttpCredential
    {
        public HttpCredential(string userName, string password, string domain)
        {
            UserName = userName;
            Password = password;
            Domain = domain;
        }

        /// <summary>
        /// Gets or sets name of the account
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets password of the account
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the domain
        /// </summary>
        public string Domain { get; set; }
    }
}
