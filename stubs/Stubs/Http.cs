// Stand-in for outside code: the HTTP helpers (Autodesk.Bcg.Http) that the client library calls.
// Only the members that src/ uses, written from their callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Autodesk.Bcg.Http
{
    /// <summary>
    /// A request that ended with a non-success status.
    /// </summary>
    public class HttpRequestStatusException : Exception
    {
        public HttpRequestStatusException(HttpStatusCode statusCode)
            : base("The request failed with status " + (int)statusCode + " (" + statusCode + ").")
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }

    /// <summary>
    /// Collects an address in parts; each path segment and query part is escaped by ToUri.
    /// </summary>
    public class UriStringBuilder
    {
        public string Scheme { get; set; }

        public string Host { get; set; }

        /// <summary>
        /// -1 leaves the scheme's default port.
        /// </summary>
        public int Port { get; set; } = -1;

        public IList<string> PathComponents { get; } = new List<string>();

        public IDictionary<string, string> QueryComponents { get; } = new Dictionary<string, string>();

        public Uri ToUri()
        {
            var builder = new UriBuilder(Scheme, Host, Port)
            {
                Path = string.Join("/", PathComponents.Select(Uri.EscapeDataString)),
                Query = string.Join("&", QueryComponents.Select(
                    x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value)))
            };
            return builder.Uri;
        }
    }

    /// <summary>
    /// How often and how long SendWithRetryAsync waits before trying a request again.
    /// </summary>
    public class RetryOptions
    {
        public RetryOptions(int retryCount, TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan backoff)
        {
            RetryCount = retryCount;
            MinBackoff = minBackoff;
            MaxBackoff = maxBackoff;
            Backoff = backoff;
        }

        public static RetryOptions DefaultExponential
        {
            get
            {
                return new RetryOptions(3, TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(1),
                    TimeSpan.FromMilliseconds(100));
            }
        }

        public int RetryCount { get; }

        public TimeSpan MinBackoff { get; }

        public TimeSpan MaxBackoff { get; }

        public TimeSpan Backoff { get; }

        /// <summary>
        /// Statuses that come back at once instead of being tried again.
        /// </summary>
        public ICollection<HttpStatusCode> StatusCodeExceptions { get; } = new HashSet<HttpStatusCode>();
    }

    public static class HttpClientExtensions
    {
        /// <summary>
        /// Sends a new message from createRequest on each attempt. A thrown HttpRequestException or a
        /// non-success status not in StatusCodeExceptions is tried again, up to RetryCount more times;
        /// the last response is returned.
        /// </summary>
        public static async Task<HttpResponseMessage> SendWithRetryAsync(this HttpClient client,
            Func<HttpRequestMessage> createRequest, RetryOptions options, CancellationToken cancellationToken)
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    var response = await client.SendAsync(createRequest(), cancellationToken).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode || attempt >= options.RetryCount
                        || options.StatusCodeExceptions.Contains(response.StatusCode))
                        return response;
                    response.Dispose();
                }
                catch (HttpRequestException) when (attempt < options.RetryCount)
                {
                }

                var wait = options.MinBackoff.Ticks + options.Backoff.Ticks * ((1L << attempt) - 1);
                await Task.Delay(TimeSpan.FromTicks(Math.Min(wait, options.MaxBackoff.Ticks)), cancellationToken)
                    .ConfigureAwait(false);
            }
        }
    }

    public static class HttpCharacters
    {
        private const string TokenSymbols = "!#$%&'*+-.^_`|~";

        /// <summary>
        /// Replaces each character that may not stand in an HTTP header token (RFC 7230 tchar).
        /// </summary>
        public static string ReplaceInvalidTokens(string value, char replacement)
        {
            var chars = value.ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                var c = chars[i];
                var valid = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')
                    || TokenSymbols.IndexOf(c) >= 0;
                if (!valid) chars[i] = replacement;
            }
            return new string(chars);
        }
    }

    public static class JsonMediaTypeFormatterExtensions
    {
        public static void SetDefaultJsonSerializerSettings(this JsonMediaTypeFormatter formatter)
        {
            formatter.SerializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
        }
    }
}
