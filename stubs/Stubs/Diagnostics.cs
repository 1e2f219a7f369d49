// Stand-in for outside code: the execution context and logging (Autodesk.Bcg, .Net, .Diagnostics
// and .Net.Http) that the client library calls. Only the members that src/ uses; the logger writes
// each entry as one line of its properties to standard error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Autodesk.Bcg.Diagnostics;

namespace Autodesk.Bcg
{
    public interface IExecutionContext
    {
        ILog GetLogger();

        LogItem GetNewLogItem();
    }
}

namespace Autodesk.Bcg.Net
{
    public static class ApplicationServices
    {
        /// <summary>
        /// The process's one context.
        /// </summary>
        public static IExecutionContext Context { get; } = new ExecutionContext();

        private class ExecutionContext : IExecutionContext
        {
            private readonly ILog _logger = new StandardErrorLog();

            public ILog GetLogger()
            {
                return _logger;
            }

            public LogItem GetNewLogItem()
            {
                return new LogItem();
            }
        }
    }
}

namespace Autodesk.Bcg.Diagnostics
{
    public interface ILog
    {
        void Debug(object message);
    }

    internal class StandardErrorLog : ILog
    {
        public void Debug(object message)
        {
            Console.Error.WriteLine("DEBUG " + message);
        }
    }

    /// <summary>
    /// One log entry; it prints as its properties, key=value, on one line.
    /// </summary>
    public class LogItem
    {
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public void SetContextCall(string call)
        {
            Properties["context_call"] = call;
        }

        public void SetDuration(long milliseconds)
        {
            Properties["duration_ms"] = milliseconds;
        }

        public void SetSourceService(string service)
        {
            Properties["source_service"] = service;
        }

        public void Error(Exception exception)
        {
            Properties["error"] = exception.GetType().Name + ": " + exception.Message;
        }

        public override string ToString()
        {
            return string.Join(" ", Properties.Select(x => x.Key + "=" + x.Value));
        }
    }
}

namespace Autodesk.Bcg.Net.Http
{
    public static class LogItemHttpExtensions
    {
        public static void Http(this LogItem item, HttpRequestMessage request)
        {
            item.Properties["http_method"] = request.Method;
            item.Properties["http_uri"] = request.RequestUri;
        }

        public static void Http(this LogItem item, HttpResponseMessage response)
        {
            item.Properties["http_status"] = (int)response.StatusCode;
        }
    }
}
