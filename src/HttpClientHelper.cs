/*
 * Keeps two shared HttpClients: one follows the default cache policy and the other reloads from
 * the server. Each sends its requests through its own diagnostic handler, asks for JSON and skips
 * the Expect: 100-continue handshake. The static constructor seeds a map of product entries from
 * the executing and entry assemblies and copies them into both clients' User-Agent headers.
 * AddProductInformation adds to the same map and copies again.
 */
using System;
using System.Linq;
using System.Net.Cache;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using Autodesk.Bcg;
using Autodesk.Bcg.Diagnostics;
using Autodesk.Bcg.Net;

namespace Autodesk.RevitServer.Management.Client
{
    public static class HttpClientHelper
    {
        /// <summary>
        /// Each client gets a new handler, since a DelegatingHandler has its inner handler wired
        /// once and can't sit in two pipelines.
        /// </summary>
        private static ManagementClientDiagnosticHandler CreateDiagnosticHandler()
        {
            return new ManagementClientDiagnosticHandler("management-service", ApplicationServices.Context,
                ApplicationServices.Context.GetLogger());
        }

        public static HttpClient CreateHttpClient( DelegatingHandler delegatingHandler,
            RequestCacheLevel cacheLevel )
        {
            var client = HttpClientFactory.Create(
                new WebRequestHandler { CachePolicy = new RequestCachePolicy( cacheLevel ) },
                delegatingHandler );
            // With this off, a request body goes out together with the headers instead of waiting
            // for a 100 Continue reply.
            client.DefaultRequestHeaders.ExpectContinue = false;
            client.DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/json" ) );
            return client;
        }

        public static HttpClient HttpClient { get; }

        public static HttpClient RefreshCacheHttpClient { get; }

        private static void UpdateProductInfoHeaders()
        {
            // Adds only entries whose equal value isn't in the header yet, so repeated syncs leave
            // one copy of each.
            foreach ( var productInfo in productInfoMap.Values.Where( x => !HttpClient.DefaultRequestHeaders.UserAgent.Contains( x ) ) )
            {
                HttpClient.DefaultRequestHeaders.UserAgent.Add( productInfo );
            }
            foreach (
                var productInfo in productInfoMap.Values.Where( x => !RefreshCacheHttpClient.DefaultRequestHeaders.UserAgent.Contains( x ) )
                )
            {
                RefreshCacheHttpClient.DefaultRequestHeaders.UserAgent.Add( productInfo );
            }
        }

        static HttpClientHelper()
        {
            HttpClient = CreateHttpClient( CreateDiagnosticHandler(), RequestCacheLevel.Default );
            RefreshCacheHttpClient = CreateHttpClient( CreateDiagnosticHandler(), RequestCacheLevel.Reload );

            // productInfoMap is set by a static field initializer, which runs before this
            // constructor body, so it already exists here even though it is declared further down.
            var assembly = Assembly.GetExecutingAssembly();
            if ( assembly != null )
            {
                var assemblyName = assembly.GetName();
                // Keyed by full assembly name, so when the entry assembly is this same assembly,
                // GetOrAdd keeps a single entry.
                productInfoMap.GetOrAdd( assemblyName.FullName,
                    new ProductInfoHeaderValue( assemblyName.Name, assemblyName.Version.ToString() ) );
            }
            var entryAssembly = Assembly.GetEntryAssembly();
            if ( entryAssembly != null )
            {
                var assemblyName = entryAssembly.GetName();
                productInfoMap.GetOrAdd( assemblyName.FullName,
                    new ProductInfoHeaderValue( assemblyName.Name, assemblyName.Version.ToString() ) );
            }

            UpdateProductInfoHeaders();
        }

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, ProductInfoHeaderValue>
            productInfoMap = new System.Collections.Concurrent.ConcurrentDictionary<string, ProductInfoHeaderValue>();

        public static void AddProductInformation( string name, string version )
        {
            Guard.IsNullOrWhiteSpace( name, "name" );
            Guard.IsNullOrWhiteSpace( version, "version" );

            // Keyed by the name joined to the version, e.g. "Tool" and "2.1" give "Tool2.1"; a
            // repeated pair is not added again.
            productInfoMap.GetOrAdd( name + version, new ProductInfoHeaderValue( name, version ) );
            // One caller at a time checks and adds, so two calls at once cannot add a product twice.
            lock ( productInfoMap )
            {
                UpdateProductInfoHeaders();
            }
        }
    }
}
