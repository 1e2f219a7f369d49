/*
 * Logs each HTTP call made through the client pipeline. Every outgoing request gets a fresh GUID
 * in an x-ads-correlation-id header and is timed. After the send finishes or fails, one debug log
 * item records the service name, the correlation id, the duration and the request, plus the
 * response and the innermost exception when they exist. Failures are rethrown unchanged.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Bcg.Diagnostics;
using Autodesk.Bcg.Net.Http;

namespace Autodesk.RevitServer.Management.Client
{
    public class ManagementClientDiagnosticHandler : DelegatingHandler
    {
        private readonly ILog _logger;
        private readonly string _serviceName;
        private readonly Bcg.IExecutionContext _context;

        public ManagementClientDiagnosticHandler( string serviceName, Bcg.IExecutionContext context, ILog logger )
        {
            Guard.IsNullOrWhiteSpace( serviceName, "serviceName" );
            Guard.IsNull( logger, "logger" );
            Guard.IsNull( context, "context" );

            _logger = logger;
            _serviceName = serviceName;
            _context = context;
        }

        protected override async Task<HttpResponseMessage> SendAsync( HttpRequestMessage request,
            CancellationToken cancellationToken )
        {
            HttpResponseMessage response = null;
            Exception exception = null;

            var correlationId = Guid.NewGuid().ToString();
            request.Headers.Add( "x-ads-correlation-id", correlationId );

            var timer = Stopwatch.StartNew();
            try
            {
                // Assigning inside the return lets the finally block see the response; it stays
                // null if the send throws.
                return response = await base.SendAsync( request, cancellationToken ).ConfigureAwait(false);
            }
            catch ( Exception ex )
            {
                // GetBaseException follows InnerException down to the innermost exception, so a
                // wrapped network error is logged as its root cause.
                exception = ex.GetBaseException();
                // A bare throw keeps the original exception and its stack trace for the caller;
                // only the log uses the base exception.
                throw;
            }
            finally
            {
                timer.Stop();
                var duration = timer.ElapsedMilliseconds;
                var item = _context.GetNewLogItem();
                item.SetContextCall(_serviceName);
                item.Properties["correlation_id"] = correlationId;
                item.SetDuration(duration);
                item.SetSourceService(_serviceName);
                item.Http(request);
                if (response != null)
                    item.Http(response);
                if (exception != null)
                    item.Error(exception);
                _logger.Debug(item);
            }
        }
    }
}
