/*
 * Hands out project, model and user clients resolved from one static Unity container that every
 * factory instance shares. Mappings come from the "unity-mgmt-client" config section through
 * Configure. If no configuration has happened, the first Create call registers the built-in
 * implementations instead. Both paths set the configured flag, so Configure must run before any
 * Create call; after that it throws InvalidOperationException. The static constructor prepares
 * DefaultRetryOptions, and AddProductInformation passes sanitized product names to the shared HTTP
 * clients' User-Agent headers.
 */
using System;
using System.Configuration;
using System.Net;
using Autodesk.Bcg.Http;
using Unity;
using Microsoft.Practices.Unity.Configuration;

namespace Autodesk.RevitServer.Management.Client
{
    public class ManagementClientFactory
    {
        private static readonly string UnityConfigSection = "unity-mgmt-client";

        private static readonly UnityContainer _container = new UnityContainer();

        private static bool _isConfigured = false;

        /// <summary>
        /// Sign a http request method delegate.
        /// </summary>
        public static SignRequestMethod SignRequest;

        /// <summary>
        /// Process message handler method delegate.
        /// </summary>
        public static BeforeSendRequestMethod BeforeSendRequest;

        static ManagementClientFactory()
        {
            // Builds a separate RetryOptions from the default exponential count and backoff values
            // instead of using that instance itself, then adds NotFound to this one's
            // StatusCodeExceptions.
            var defaultOptions = RetryOptions.DefaultExponential;
            DefaultRetryOptions = new RetryOptions( defaultOptions.RetryCount, defaultOptions.MinBackoff,
                defaultOptions.MaxBackoff, defaultOptions.Backoff );

            // add defaults
            DefaultRetryOptions.StatusCodeExceptions.Add( HttpStatusCode.NotFound );
        }

        public static void AddProductInformation( string name, string version )
        {
            Guard.IsNullOrWhiteSpace( name, "name" );
            Guard.IsNullOrWhiteSpace( version, "version" );

            // ProductInfoHeaderValue rejects text that isn't a valid HTTP token, such as a name
            // containing spaces, so invalid characters are replaced with '_' before the entry is
            // added.
            name = HttpCharacters.ReplaceInvalidTokens( name, '_' );
            version = HttpCharacters.ReplaceInvalidTokens( version, '_' );
            HttpClientHelper.AddProductInformation( name, version );
        }

        public static RetryOptions DefaultRetryOptions { get; set; }

        /// <summary>
        /// Load Unity from config. (App.config)
        /// </summary>
        public static void Configure()
        {
            // A second Configure call, or one made after any Create call, throws here with
            // "Already configured.".
            Guard.IsTrue( _isConfigured, "Already configured." );

            var section = (UnityConfigurationSection)ConfigurationManager.GetSection( UnityConfigSection );
            // A missing section throws and leaves the flag unset.
            if ( section != null )
            {
                _container.LoadConfiguration( section );
                _isConfigured = true;
            }
            else
                throw new InvalidOperationException( "Unable to load 'unity-mgmt-client' section." );
        }

        /// <summary>
        /// Load Unity for a specific config file.
        /// </summary>
        /// <param name="configFileName">The config file name.</param>
        public static void Configure( string configFileName )
        {
            Guard.IsTrue( _isConfigured, "Already configured." );

            var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = configFileName };
            var config = ConfigurationManager.OpenMappedExeConfiguration( fileMap,
                ConfigurationUserLevel.None );
            var section = (UnityConfigurationSection)config.GetSection( UnityConfigSection );
            // Unlike the overload above, a missing section here returns quietly and leaves the
            // flag unset, so later Create calls fall back to the built-in mappings.
            if ( section != null )
            {
                _container.LoadConfiguration( section );
                _isConfigured = true;
            }
        }

        /// <summary>
        /// Create a project client.
        /// </summary>
        /// <returns>An IProjectClient service.</returns>
        public IProjectClient CreateProjectClient()
        {
            CheckConfiguration();

            // With the built-in registrations each call returns a new instance, because
            // RegisterType without a lifetime manager is transient in Unity.
            return _container.Resolve<IProjectClient>();
        }

        /// <summary>
        /// Create an IModelClient.
        /// </summary>
        /// <returns>An IModelClient service.</returns>
        public IModelClient CreateModelClient()
        {
            CheckConfiguration();
            return _container.Resolve<IModelClient>();
        }

        /// <summary>
        /// Create an IUserClient.
        /// </summary>
        /// <returns>An IUserClient service.</returns>
        public IUserClient CreateUserClient()
        {
            CheckConfiguration();
            return _container.Resolve<IUserClient>();
        }

        /// <summary>
        /// Runs on every Create call, but registers the built-in mappings only while nothing is
        /// configured.
        /// </summary>
        private static void CheckConfiguration()
        {
            if ( !_isConfigured )
            {
                _container.RegisterType<IModelClient, ModelServiceClient>();
                _container.RegisterType<IProjectClient, ProjectServiceClient>();
                _container.RegisterType<IUserClient, UserServiceClient>();
                _isConfigured = true;
            }
        }
    }
}
