/*
 * Shared HTTP plumbing for the service clients. Each verb helper passes SendWithRetryAsync a
 * factory that builds a message for request.UnsignedUri, stamps a new x-ads-requestid, runs the
 * BeforeSendRequest hook and then the SignRequest hook. HandleHttpResponseMessage then turns
 * cancellation or a failure status into an exception. GET, POST and PUT deserialize the body as T
 * through ReadAsAsync, while DELETE hands back the raw response. The retry options and both hooks
 * are static ManagementClientFactory members, read each time a message is built.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Bcg.Http;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    /// <summary>
    /// Base class for the service client.
    /// </summary>
    internal class ServiceClientBase
    {
        /// <summary>
        /// Sign the request if we have a sign request method.
        /// </summary>
        protected void SignRequest(HttpRequestMessage httpRequest, IRequest request)
        {
            // The hook is static, so registering or clearing it changes signing for every client
            // built on this base from then on.
            if (ManagementClientFactory.SignRequest != null)
            {
                var header = ManagementClientFactory.SignRequest(request);
                // A null header leaves any Authorization already on the message, including one set
                // by the BeforeSendRequest hook. A non-null one replaces it.
                if (header != null)
                {
                    httpRequest.Headers.Authorization = header;
                }
            }
        }

        /// <summary>
        /// Invoke the Before Send Request method if we have one.
        /// </summary>
        protected void BeforeSendRequest(HttpRequestMessage httpRequest)
        {
            // With no hook registered, the message goes out exactly as CreateRequestMessage built
            // it.
            if (ManagementClientFactory.BeforeSendRequest != null)
            {
                ManagementClientFactory.BeforeSendRequest(httpRequest);
            }
        }

        protected virtual async Task<T> CreateHttpGetTask<T>(IRequest request, CancellationToken cancellationToken)
        {
            return await CreateHttpGetTask<T>(request, cancellationToken, false).ConfigureAwait(false);
        }

        protected virtual async Task<T> CreateHttpGetTask<T>(IRequest request, CancellationToken cancellationToken, bool skipCache)
        {
            // With skipCache true the call uses HttpClientHelper.RefreshCacheHttpClient. The
            // two-argument overload above always passes false, so plain GETs use the shared
            // HttpClient.
            var client = skipCache ? HttpClientHelper.RefreshCacheHttpClient : HttpClientHelper.HttpClient;    
                        
            var response = await client
                .SendWithRetryAsync(
                    () => {
                        // The message is built inside the factory, so each invocation yields a new
                        // HttpRequestMessage with its own request id. Signing runs after the hook,
                        // so a header set by SignRequest is not overwritten by the hook.
                        var requestMessage = CreateRequestMessage(HttpMethod.Get, request.UnsignedUri);
                        BeforeSendRequest(requestMessage);
                        SignRequest(requestMessage, request);
                        return requestMessage;
                    },
                    ManagementClientFactory.DefaultRetryOptions,
                    cancellationToken
                )
                .ConfigureAwait(false);

            // The status is checked before the body is read, so a failure surfaces as the status
            // exception and not as a deserialization error.
            HandleHttpResponseMessage(response, cancellationToken);

            return await ReadAsAsync<T>(response, cancellationToken).ConfigureAwait(false);
        }

        private HttpRequestMessage CreateRequestMessage(HttpMethod method, Uri uri)
        {
            // A fresh GUID for each message gives every message built a distinct x-ads-requestid
            // value.
            return new HttpRequestMessage(method, uri)
            {
                Headers = { { "x-ads-requestid", Guid.NewGuid().ToString() } }
            };
        }

        protected virtual async Task<T> CreateHttpPostTask<T>(IRequest request, T value, CancellationToken cancellationToken)
        {
            var response = await HttpClientHelper.HttpClient
                .SendWithRetryAsync(
                    () => {
                        var requestMessage = CreateRequestMessage(HttpMethod.Post, request.UnsignedUri);
                        // The body is serialized with a bare JsonMediaTypeFormatter, not the one
                        // from GetJsonFormatter. The response is read back as the same type T that
                        // was sent.
                        requestMessage.Content = new ObjectContent<T>(value, new JsonMediaTypeFormatter());
                        BeforeSendRequest(requestMessage);
                        SignRequest(requestMessage, request);
                        return requestMessage;
                    },
                    ManagementClientFactory.DefaultRetryOptions,
                    cancellationToken
                )
                .ConfigureAwait(false);

            HandleHttpResponseMessage(response, cancellationToken);

            return await ReadAsAsync<T>(response, cancellationToken).ConfigureAwait(false);
        }

        protected virtual async Task<T> CreateHttpPutTask<T>(IRequest request, T value, CancellationToken cancellationToken)
        {
            var response = await HttpClientHelper.HttpClient
                .SendWithRetryAsync(
                    () => {
                        // Same flow as the POST helper but with the PUT verb. The response body is
                        // deserialized as T.
                        var requestMessage = CreateRequestMessage(HttpMethod.Put, request.UnsignedUri);
                        requestMessage.Content = new ObjectContent<T>(value, new JsonMediaTypeFormatter());
                        BeforeSendRequest(requestMessage);
                        SignRequest(requestMessage, request);
                        return requestMessage;
                    },
                    ManagementClientFactory.DefaultRetryOptions,
                    cancellationToken
                )
                .ConfigureAwait(false);

            HandleHttpResponseMessage(response, cancellationToken);

            return await ReadAsAsync<T>(response, cancellationToken).ConfigureAwait(false);
        }

        protected virtual async Task<HttpResponseMessage> CreateHttpDeleteTask(IRequest request, CancellationToken cancellationToken)
        {
            var response = await HttpClientHelper.HttpClient
                .SendWithRetryAsync(
                    () => {
                        var requestMessage = CreateRequestMessage(HttpMethod.Delete, request.UnsignedUri);
                        BeforeSendRequest(requestMessage);
                        SignRequest(requestMessage, request);
                        return requestMessage;
                    },
                    ManagementClientFactory.DefaultRetryOptions,
                    cancellationToken
                )
                .ConfigureAwait(false);

            HandleHttpResponseMessage(response, cancellationToken);

            // The response is returned unread and undisposed, so the caller owns it and is
            // responsible for disposing it.
            return response;
        }

        protected void HandleHttpResponseMessage(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // All the handling is only relevant when the response isn't success
            try
            {
                // Cancellation is checked first, so a token cancelled during the send raises
                // OperationCanceledException even when the status was a success.
                cancellationToken.ThrowIfCancellationRequested();

                // EnsureSuccessStatusCode throws HttpRequestException for any status outside
                // 200–299. For example, a 404 lands in the first catch and becomes the status
                // exception.
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException)
            {
                // A non-success status becomes a library exception carrying only the status code;
                // the response body is not included, and the response is released.
                response.Dispose();
                throw Exceptions.HttpRequestStatus(response.StatusCode);
            }
            catch (OperationCanceledException)
            {
                // Rethrown unchanged, so callers see cancellation itself rather than a wrapped
                // error.
                throw;
            }
            catch (Exception)
            {
                Exceptions.InvalidOperation("Error with ReadAsync");
            }
        }

        protected virtual async Task<T> ReadAsAsync<T>(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            try
            {
                // Reads with the single JSON formatter from GetFormatters, so the body must be
                // JSON that the configured serializer can map onto T.
                return await response.Content.ReadAsAsync<T>(GetFormatters(), cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Any failure while reading, including a cancellation during the read, is replaced
                // by the library exception. Only a fixed message is passed, not the original
                // exception.
                throw Exceptions.InvalidOperation("Error with ReadAsync");
            }
        }

        protected IEnumerable<MediaTypeFormatter> GetFormatters()
        {
            // A new list and formatter are built on every call, so no formatter instance is shared
            // between reads.
            return new List<MediaTypeFormatter> { GetJsonFormatter() };
        }

        protected MediaTypeFormatter GetJsonFormatter()
        {
            var jsonFormatter = new JsonMediaTypeFormatter();
            // Applies the default serializer settings that every response read through
            // GetFormatters relies on.
            jsonFormatter.SetDefaultJsonSerializerSettings();
            return jsonFormatter;
        }
    }
}
