/*
 * Wraps Exchange Web Services calls behind async methods and turns failures into the app's account
 * exceptions. Each public ExchangeClient method sends one request through the shared EwsClient and
 * takes the response message out of the reply. Any transport exception goes to
 * HandleWebserviceError, which always throws. Any reply whose class is Error goes to
 * CheckExchangeResponseMessage, which also throws. GetEwsClientSecurityInfo is static and builds
 * the server URL and credentials, running autodiscovery when asked to. The file also holds the
 * Exchange account factory and the XML-serialized appointment data type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Serialization;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.OAuth;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.Common;
using XCalendarApp.ExchangeProvider.Autodiscovery;
using XCalendarApp.ExchangeProvider.EWS;
using XCalendarApp.ExchangeProvider.Exceptions;
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.Exceptions;

namespace XCalendarApp.ExchangeProvider
{
    /// <summary>
    /// Account factory of Microsoft exchange provider
    /// </summary>
    public class ExchangeAccountFactory : AccountFactoryProviderBase<ExchangeAccount>
    {
        public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.Exchange;

        /// <summary>
        /// Reading this property always throws NotSupportedException, so the Exchange authorization
        /// mode offers no OAuth2 sign-in object.
        /// </summary>
        public override IOAuth2Signin OAuth2Signin => throw new NotSupportedException();
    }

    /// <summary>
    /// XmlSerializer uses this fixed root element name, so XML written with this type only reads
    /// back while the string stays unchanged.
    /// </summary>
    [XmlRoot("AppoinmentDbDataOfCachedExchangeCalendarStringCachedExchangeAppointmentCalendarItemTypeCachedExchangeContactsCachedExchangeContactContactItemType")]
    public class ExchangeAppointmentDbData : AppointmentDbData<CalendarItemType>
    {
    }

    /// <summary>
    /// Represents functionality for Exchange Web Services
    /// </summary>
    internal class ExchangeClient
    {
        /// <summary>
        /// This is the only transport every instance method uses, and its Url is copied into every
        /// AccountRequestException this class builds.
        /// </summary>
        private readonly EwsClient _ewsClient;

        public ExchangeClient(EwsClient client)
        {
            _ewsClient = client;
        }

        /// <summary>
        /// Gets the exchange server url by using the provided credentials.
        /// Credentials are required for querying exchange autodiscovery service
        /// </summary>
        public static async Task<EwsClientSecurityInfoContext> GetEwsClientSecurityInfo(AccountSecurityInfo securityInfo)
        {
            // A null info object or an empty password fails at once with the Unknown error code,
            // before any network call.
            if (securityInfo == null || string.IsNullOrEmpty(securityInfo.Password))
                throw new AccountAuthorizationException(AccountAuthorizationErrorCode.Unknown, Localizer.GetString("AuthorizationInformationMissing"));

            // Autodiscovery runs only when it is enabled and no server URL was entered; an
            // explicit URL wins even with AutoDiscover set.
            if (securityInfo.AutoDiscover && string.IsNullOrEmpty(securityInfo.ServerUrl))
            {
                Autodiscover autodiscover = new Autodiscover();
                // Discovery always authenticates with the email address as user name and an empty
                // domain, even when UserName or Domain are filled in.
                HttpCredential credentialInfo = new HttpCredential(securityInfo.EMailAdress, securityInfo.Password, "");
                EwsInfo ewsInfo = await autodiscover.DiscoverEwsUrl(securityInfo.EMailAdress, credentialInfo);

                // A null discovery result is reported as AutodiscoverFailedException rather than
                // falling through with a missing URL.
                if (ewsInfo == null)
                    throw new AutodiscoverFailedException(Localizer.GetString("AutodiscoveryFailed"));

                // overwrite user input with result from autodiscover
                securityInfo.ServerUrl = ewsInfo.Url;
            }

            // The caller's securityInfo keeps the discovered ServerUrl, so a later call with the
            // same object skips autodiscovery. UserName falls back to the email address when it is
            // null or empty.
            return new EwsClientSecurityInfoContext
            {
                Url = securityInfo.ServerUrl,
                UserName = string.IsNullOrEmpty(securityInfo.UserName) ? securityInfo.EMailAdress : securityInfo.UserName,
                Password = securityInfo.Password,
                Domain = securityInfo.Domain
            };
        }

        /// <summary>
        /// This reply carries a single ResponseMessage property, not an Items array like the other
        /// operations.
        /// </summary>
        public async Task<ResponseMessageType> GetUserOofSettingsAsync(GetUserOofSettingsRequest request)
        {
            ResponseMessageType responseMessage = null;

            // HandleWebserviceError never returns, so control only reaches the response check
            // after the service call succeeded.
            try
            {
                responseMessage = (await _ewsClient.GetUserOofSettings(request)).ResponseMessage;
            }
            catch (Exception ex)
            {
                HandleWebserviceError(ex, request);
            }

            CheckExchangeResponseMessage(responseMessage, request);

            return responseMessage;
        }

        /// <summary>
        /// Finds a folder. Since exchange web service provides some weird response, we need some extra code
        /// </summary>
        public async Task<FindFolderResponseMessageType> FindFolderAsync(FindFolderType request)
        {
            FindFolderResponseMessageType responseMessage = null;

            try
            {
                FindFolderResponseType response = await _ewsClient.FindFolder(request);
                // Only the first message is used. An empty array or an unexpected message type
                // throws inside the try, so it is reported as AccountRequestException together
                // with the request XML.
                responseMessage = (FindFolderResponseMessageType)response.ResponseMessages.Items[0];
            }
            catch (Exception ex)
            {
                HandleWebserviceError(ex, request);
            }

            CheckExchangeResponseMessage(responseMessage, request);

            return responseMessage;
        }

        /// <summary>
        /// Synchronizes the folder
        /// </summary>
        public async Task<SyncFolderItemsResponseMessageType> SyncFolderItemsAsync(SyncFolderItemsType request)
        {
            SyncFolderItemsResponseMessageType responseMessage = null;

            try
            {
                SyncFolderItemsResponseType response = await _ewsClient.SyncFolderItems(request);
                // The same first-message pattern as FindFolderAsync applies. An
                // ErrorInvalidSyncStateData reply surfaces as ExchangeInvalidSyncStateException
                // through the response check.
                responseMessage = (SyncFolderItemsResponseMessageType)response.ResponseMessages.Items[0];
            }
            catch (Exception ex)
            {
                HandleWebserviceError(ex, request);
            }

            CheckExchangeResponseMessage(responseMessage, request);

            return responseMessage;

        }

        /// <summary>
        /// Gets a bunch of items
        /// </summary>
        public async Task<List<ItemInfoResponseMessageType>> GetItemAsync(GetItemType request)
        {
            List<ItemInfoResponseMessageType> responseMessages = null;

            try
            {
                GetItemResponseType response = await _ewsClient.GetItem(request);
                // Every message in the reply is cast, one per requested item, so a message of
                // another type makes the whole call fail.
                responseMessages = response.ResponseMessages.Items.Cast<ItemInfoResponseMessageType>().ToList();
            }
            catch (Exception ex)
            {
                HandleWebserviceError(ex, request);
            }

            // The messages are checked in reply order, and the first error throws. The messages
            // for items that were fetched successfully are then lost to the caller.
            foreach (var responseMessage in responseMessages)
            {
                CheckExchangeResponseMessage(responseMessage, request);
            }

            return responseMessages;
        }

        /// <summary>
        /// Creates a new item
        /// </summary>
        public async Task<ItemInfoResponseMessageType> CreateItemAsync(CreateItemType request)
        {
            ItemInfoResponseMessageType responseMessage = null;

            try
            {
                CreateItemResponseType response = await _ewsClient.CreateItem(request);
                // Only the first response message is used, so this expects a request that creates
                // one item.
                responseMessage = (ItemInfoResponseMessageType)response.ResponseMessages.Items[0];
            }
            catch (Exception ex)
            {
                HandleWebserviceError(ex, request);
            }

            CheckExchangeResponseMessage(responseMessage, request);

            return responseMessage;
        }

        /// <summary>
        /// Updates an item
        /// </summary>
        public async Task<UpdateItemResponseMessageType> UpdateItemAsync(UpdateItemType request)
        {
            UpdateItemResponseMessageType responseMessage = null;

            try
            {
                UpdateItemResponseType response = await _ewsClient.UpdateItem(request);
                responseMessage = (UpdateItemResponseMessageType)response.ResponseMessages.Items[0];
            }
            catch (Exception ex)
            {
                HandleWebserviceError(ex, request);
            }

            // The invalid-recipient check must come before the general check, which would
            // otherwise throw for this error code. For example, an update with an invalid attendee
            // gets ErrorInvalidRecipients, is resent once with SendToNone, and then goes through
            // the normal checks.
            if (InvalidRecipients(responseMessage))
            {
                // Exchange does not support invalid recipients. Retry without sending/canceling to recipients
                try
                {
                    // The retry is reported through the global exception handler before the
                    // request is resent.
                    GlobalExceptionHandler.HandleUnexpectedError("Warning, invalid recipients, retrying...");

                    // This changes the caller's request object, so it keeps SendToNone after the
                    // method returns.
                    request.SendMeetingInvitationsOrCancellations = CalendarItemUpdateOperationType.SendToNone;

                    // There is only one retry. If the second reply still reports invalid
                    // recipients, CheckExchangeResponseMessage below throws
                    // AccountRequestException.
                    UpdateItemResponseType response = await _ewsClient.UpdateItem(request);
                    responseMessage = (UpdateItemResponseMessageType)response.ResponseMessages.Items[0];
                }
                catch (Exception ex)
                {
                    HandleWebserviceError(ex, request);
                }
            }

            // Callers must handle a null result. It means the occurrence was already removed from
            // its recurrence, and that is not treated as an error.
            if (AlreadyDeleted(responseMessage))
                // appointment already deleted because of other update which contained changes for it 
                return null;

            CheckExchangeResponseMessage(responseMessage, request);

            return responseMessage;
        }

        /// <summary>
        /// Delets an item
        /// </summary>
        public async Task<ResponseMessageType> DeleteItemAsync(DeleteItemType request)
        {
            ResponseMessageType responseMessage = null;

            try
            {
                DeleteItemResponseType response = await _ewsClient.DeleteItem(request);
                // The delete reply's first message is used as the base ResponseMessageType, so no
                // cast can fail here.
                responseMessage = response.ResponseMessages.Items[0];
            }
            catch (Exception ex)
            {
                HandleWebserviceError(ex, request);
            }

            CheckExchangeResponseMessage(responseMessage, request);

            return responseMessage;
        }

        /// <summary>
        /// Subscribes to updates
        /// </summary>
        public async Task<SubscribeResponseMessageType> SubscribeAsync(SubscribeType request)
        {
            SubscribeResponseMessageType responseMessage = null;

            try
            {
                SubscribeResponseType response = await _ewsClient.Subscribe(request);
                responseMessage = (SubscribeResponseMessageType)response.ResponseMessages.Items[0];
            }
            catch (Exception ex)
            {
                HandleWebserviceError(ex, request);
            }

            CheckExchangeResponseMessage(responseMessage, request);

            return responseMessage;
        }

        /// <summary>
        /// Unsubscribes from updates
        /// </summary>
        public async Task<ResponseMessageType> UnsubsribeAsync(UnsubscribeType request)
        {
            ResponseMessageType responseMessage = null;

            try
            {
                UnsubscribeResponseType response = await _ewsClient.Unsubscribe(request);
                // Unsubscribe failures follow the same path as any other request and are thrown,
                // not ignored.
                responseMessage = response.ResponseMessages.Items[0];
            }
            catch (Exception ex)
            {
                HandleWebserviceError(ex, request);
            }

            CheckExchangeResponseMessage(responseMessage, request);

            return responseMessage;
        }

        /// <summary>
        /// Resolves names into exchange domain user information
        /// </summary>
        public async Task<ResolveNamesResponseMessageType> ResolveNamesAsync(ResolveNamesType request)
        {
            ResolveNamesResponseMessageType responseMessage = null;

            try
            {
                ResolveNamesResponseType response = await _ewsClient.ResolveNames(request);
                // Only the first resolution message is returned. Its own result list is left to
                // the caller to read.
                responseMessage = (ResolveNamesResponseMessageType)response.ResponseMessages.Items[0];
            }
            catch (Exception ex)
            {
                HandleWebserviceError(ex, request);
            }

            CheckExchangeResponseMessage(responseMessage, request);

            return responseMessage;
        }

        #region Error handling

        /// <summary>
        /// This method always throws. HTTP 401 becomes InvalidUsernameOrPassword. Every other
        /// exception, including other HTTP status codes or a missing status, becomes
        /// AccountRequestException carrying the endpoint URL and the serialized request.
        /// </summary>
        private void HandleWebserviceError(Exception ex, object requestData)
        {
            if (ex is HttpException httpEx && httpEx.StatusCode.HasValue)
            {
                if (httpEx.StatusCode.Value == HttpStatusCode.Unauthorized)
                    throw new AccountAuthorizationException(AccountAuthorizationErrorCode.InvalidUsernameOrPassword, httpEx.Message, ex);
            }

            throw new AccountRequestException(GetExceptionMessage(ex), requestUrl: _ewsClient.Url, requestData: FormatAsXml(requestData), innerException: ex);
        }

        /// <summary>
        /// Tries to get a more explanation for exception when necessary
        /// </summary>
        private string GetExceptionMessage(Exception ex)
        {
            // A failed DNS lookup and a timeout get fixed readable texts. Any other exception
            // keeps its own message.
            if (ex is WebException webEx && webEx.Status == WebExceptionStatus.NameResolutionFailure)
                return "The remote name could not be resolved";

            if (ex is TimeoutException) // Could not connect to the remote server within the allotted timeout
                return "Exchange TimeoutException: The HTTP request has exceeded the allotted timeout.";

            return ex.Message;
        }

        private bool InvalidRecipients(ResponseMessageType responseMessage)
        {
            // ResponseCode is only meaningful when ResponseCodeSpecified is true. Otherwise it
            // holds the enum default, so both flags are tested together.
            if (responseMessage.ResponseClass == ResponseClassType.Error && responseMessage.ResponseCodeSpecified &&
                responseMessage.ResponseCode == ResponseCodeType.ErrorInvalidRecipients)
            {
                return true;
            }

            return false;
        }

        private bool AlreadyDeleted(ResponseMessageType responseMessage)
        {
            // Only a code-specified Error reply for a deleted recurrence occurrence counts, so
            // UpdateItemAsync can return null instead of throwing.
            if (responseMessage.ResponseClass == ResponseClassType.Error && responseMessage.ResponseCodeSpecified &&
                responseMessage.ResponseCode == ResponseCodeType.ErrorCalendarOccurrenceIsDeletedFromRecurrence)
            {
                return true;
            }

            return false;
        }

        private void CheckExchangeResponseMessage(ResponseMessageType responseMessage, object requestData)
        {
            // Replies whose class is not Error, such as Success or Warning, pass unchanged.
            if (responseMessage.ResponseClass == ResponseClassType.Error)
            {
                if (responseMessage.ResponseCodeSpecified)
                {
                    // Account-state codes map to AccountAuthorizationException with a matching
                    // error code. Sync-state and property codes get their own Exchange exception
                    // types, so callers can react to them separately.
                    switch (responseMessage.ResponseCode)
                    {
                        case ResponseCodeType.ErrorAccountDisabled:
                            throw new AccountAuthorizationException(AccountAuthorizationErrorCode.AccountDisabled, responseMessage.MessageText);
                        case ResponseCodeType.ErrorPasswordChangeRequired:
                            throw new AccountAuthorizationException(AccountAuthorizationErrorCode.PasswordChangeRequired, responseMessage.MessageText);
                        case ResponseCodeType.ErrorPasswordExpired:
                            throw new AccountAuthorizationException(AccountAuthorizationErrorCode.PasswordExpired, responseMessage.MessageText);
                        case ResponseCodeType.ErrorInvalidSyncStateData:
                            throw new ExchangeInvalidSyncStateException(responseMessage.MessageText);
                        case ResponseCodeType.ErrorInvalidPropertyForOperation:
                        case ResponseCodeType.ErrorInvalidPropertyRequest:
                            throw new ExchangeInvalidProperty(responseMessage.MessageText);
                    }
                }

                // Handle all other errors
                var exception = new AccountRequestException(responseMessage.MessageText, requestUrl: _ewsClient.Url, requestData: FormatAsXml(requestData), responseData: FormatAsXml(responseMessage));
                // The code is recorded for every remaining error. When ResponseCodeSpecified is
                // false it holds the enum's default value.
                exception.Data.Add("ResponseCode", responseMessage.ResponseCode);

                throw exception;
            }
        }

        /// <summary>
        /// This returns null for null input, so error reports show no request or response data
        /// instead of failing.
        /// </summary>
        private string FormatAsXml(object obj)
        {
            if (obj == null)
                return null;

            try
            {
                // A serializer is built for the runtime type on every call, so derived request
                // types keep all their fields in the XML.
                XmlSerializer xml = new XmlSerializer(obj.GetType());
                using (StringWriter writer = new StringWriter())
                {
                    xml.Serialize(writer, obj);
                    return writer.ToString();
                }
            }
            catch (Exception)
            {
                // If serialization fails, the text uses obj.ToString(), which is the type name for
                // classes without an override. The error report is still created instead of being
                // replaced by the serialization exception.
                return "Request data cannot be restored for type " + obj.ToString();
            }
        }

        #endregion
    }
}
