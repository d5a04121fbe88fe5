/*
 * Builds the HttpMessageHandler for an Android HTTP client. It first sets the static
 * ServicePointManager certificate callback from NetworkSettings. It then returns one of two
 * handlers: a Mono managed handler, built by reflection, when the requirement flags ask for Legacy
 * or AlwaysOnNets, or an AndroidClientHandler otherwise. Both handlers get the same setup: cookies
 * off, GZip decompression, the caller's redirect choice and, when supplied, network credentials.
 */
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.Settings;
using BraneLin.Apps.Common.Net.Types;
using System;
using System.Net;
using System.Net.Http;
using System.Reflection;
using Xamarin.Android.Net;

namespace BraneLin.Apps.Common.Droid.Net
{
    public class XHttpClientHandlerFactory : IHttpClientHandlerFactory
    {
        public const string LinkerTipText = @"Please add linker.xml";

        public HttpMessageHandler CreateHttpHandler(XHttpClientRequirements httpClientRequirements,
            HttpCredential serverCredential, bool allowAutoRedirect)
        {
            if (NetworkSettings.Instance.ValidateCertificates)
            {
                // The callback is a static property, so each call to this method overwrites the
                // value set by the previous call for the whole process.
                ServicePointManager.ServerCertificateValidationCallback = null;
            }
            else
            {
                ServicePointManager.ServerCertificateValidationCallback =
                    (sender, certificate, chain, sslPolicyErrors) => true;
            }

            // Either flag alone selects the Mono handler; with neither set, including a value of
            // zero, control falls through to AndroidClientHandler.
            if ((httpClientRequirements & XHttpClientRequirements.Legacy) > 0 ||
                (httpClientRequirements & XHttpClientRequirements.AlwaysOnNets) > 0)
            {
                //nets
                var hanlder = CreateLegacyHttpHandler();
                hanlder.UseCookies = false;
                hanlder.AutomaticDecompression = DecompressionMethods.GZip;
                hanlder.AllowAutoRedirect = allowAutoRedirect;
                // A null credential leaves Credentials at the handler's default.
                if (serverCredential != null)
                {
                    hanlder.Credentials = new NetworkCredential(serverCredential.UserName, serverCredential.Password,
                        serverCredential.Domain);
                }
                return hanlder;
            }

            var client = new AndroidClientHandler();
            client.UseCookies = false;
            client.AutomaticDecompression = DecompressionMethods.GZip;
            client.AllowAutoRedirect = allowAutoRedirect;
            if (serverCredential != null)
            {
                client.Credentials = new NetworkCredential(serverCredential.UserName, serverCredential.Password,
                    serverCredential.Domain);
            }
            return client;
        }

        /// <summary>
        ///     vanillia mono httpmessagehandler
        /// </summary>
        public static HttpClientHandler CreateLegacyHttpHandler()
        {
            // The Mono type is looked up by assembly-qualified name; a null result raises an error
            // that ends with LinkerTipText.
            var type = System.Type.GetType("System.Net.Http.MonoWebRequestHandler, System.Net.Http");
            if (type == null)
            {
                throw new InvalidOperationException(
                    $@"System.Net.Http.MonoWebRequestHandler was not found in System.Net.Http.{LinkerTipText}");
            }

            var constructores = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (constructores.Length < 1)
            {
                throw new InvalidOperationException(
                    $@"Internal parameter-less constructor for System.Net.Http.MonoWebRequestHandler was not found.{LinkerTipText}");
            }

            // Only non-public instance constructors of HttpClientHandler are searched, and the
            // first one is expected to take the Mono handler, as the error text describes.
            var ctors = typeof(HttpClientHandler).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic);
            if (ctors.Length < 1)
            {
                throw new InvalidOperationException(
                    $@"internal HttpClientHandler(IMonoHttpClientHandler) constructor was not found in System.Net.Http.HttpClientHandler.{LinkerTipText}");
            }

            // Both steps use index 0, so the outcome depends on the order reflection returns
            // constructors; the Mono constructor is invoked with no arguments and its instance is
            // passed to HttpClientHandler.
            var instance = constructores[0].Invoke(null);
            return (HttpClientHandler)ctors[0].Invoke(new[] { instance });
        }
    }
}
