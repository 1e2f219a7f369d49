/*
 * Builds exceptions and returns them unthrown, so the caller writes the throw; each one wraps a
 * message, a method and argument name, or an HTTP status code in a standard exception type.
 */
using System;
using System.Net;
using Autodesk.Bcg.Http;

namespace Autodesk.RevitServer.Management.Client
{
    internal static class Exceptions
    {
        public static Exception InvalidOperation( string msg )
        {
            return new InvalidOperationException( msg );
        }

        public static Exception Argument( string methodName, string argName )
        {
            // ArgumentException takes the message first and the parameter name second, while
            // ArgumentNullException below takes them the other way round.
            return new ArgumentException( "Invalid argument in method " + methodName, argName );
        }

        public static Exception ArgumentNull( string methodName, string argName )
        {
            return new ArgumentNullException( argName, "Null argument in method " + methodName );
        }

        public static Exception HttpRequestStatus( HttpStatusCode statusCode )
        {
            return new HttpRequestStatusException( statusCode );
        }
    }
}
