using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autodesk.Bcg.Http;
using Autodesk.RevitServer.Management.Client;
using Autodesk.RevitServer.Management.Client.ObjectModel;
using Xunit;

namespace ManagementClient.Tests
{
    /// <summary>
    /// Each job through the factory's clients against the service stand-in. Every test touches its
    /// own records of test-data.json, so that the stand-in's request lines can be told apart.
    /// </summary>
    [Collection("service")]
    public class JobTests
    {
        /// <summary>
        /// Fixed ids of records expected in test-data.json: Depot and Pier are projects and Frame
        /// is a model of Depot. RequestAddressTests reuses them.
        /// </summary>
        internal static readonly Guid Depot = new Guid("11111111-1111-4111-8111-111111111111");
        internal static readonly Guid Pier = new Guid("22222222-2222-4222-8222-222222222222");
        internal static readonly Guid Frame = new Guid("aaaaaaaa-aaaa-4aaa-8aaa-aaaaaaaaaaaa");

        private readonly ServiceFixture _service;
        /// <summary>
        /// Each test gets a new factory instance, but the hooks set on ManagementClientFactory are
        /// static and shared by every test.
        /// </summary>
        private readonly ManagementClientFactory _factory = new ManagementClientFactory();

        public JobTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public async Task ProjectsAreAddedListedByVersionReadAndUpdated()
        {
            var client = _factory.CreateProjectClient();
            // No Id is given; the service is expected to assign a non-empty one.
            var added = await client.Add(new ProjectRequest { Project = new Project { Name = "Quay", Version = ProjectVersion.V5 } });
            Assert.NotEqual(Guid.Empty, added.Id);

            var listed = await client.GetAll(new GetAllProjectsRequest
            {
                ProjectVersions = new HashSet<ProjectVersion> { ProjectVersion.V1, ProjectVersion.V5 }
            });
            // Sorting makes the check independent of the service's list order. The only V1 project
            // is expected to be Depot, plus the V5 project just added.
            Assert.Equal(new[] { "Depot", "Quay" }, listed.Select(x => x.Name).OrderBy(x => x));

            var read = await client.Get(new ProjectRequest { Project = new Project { Id = added.Id } });
            Assert.Equal(ProjectVersion.V5, read.Version);

            // Both name and version change, and a fresh Get below checks that the service stored
            // them rather than trusting what Update returns.
            read.Name = "Quay, phase 2";
            read.Version = ProjectVersion.V6;
            await client.Update(new ProjectRequest { Project = read });
            var updated = await client.Get(new ProjectRequest { Project = new Project { Id = added.Id } });
            Assert.Equal("Quay, phase 2", updated.Name);
            Assert.Equal(ProjectVersion.V6, updated.Version);
        }

        [Fact]
        public async Task ModelsAreRenamedDeletedRecoveredAndRelinquished()
        {
            var client = _factory.CreateModelClient();
            var depot = new Project { Id = Depot };
            Func<Model, ModelRequest> request = target => new ModelRequest { Project = depot, Model = target };

            // Depot is expected to start with exactly the models Frame and Roof.
            Assert.Equal(new[] { "Frame", "Roof" }, (await client.GetAll(new ModelRequest { Project = depot })).Select(x => x.Name).OrderBy(x => x));
            // The new name is checked only at the end, after the delete and recover, which shows
            // that it survives both.
            await client.Rename(request(new Model { Id = Frame, Name = "Frame 2" }));

            await client.Delete(request(new Model { Id = Frame }));
            // After the delete, the default list leaves the deleted model out.
            Assert.Equal(new[] { "Roof" }, (await client.GetAll(new ModelRequest { Project = depot })).Select(x => x.Name));
            var deleted = (await client.GetAll(new ModelRequest { Project = depot, IncludeDeletedModels = true })).Single(x => x.Id == Frame);
            Assert.NotNull(deleted.DeletedTime);
            Assert.Equal("alice", deleted.DeletedBy);

            await client.Recover(request(new Model { Id = Frame }));
            // Removing bob is expected to leave alice as the only user of Frame.
            await client.RelinquishUsers(request(new Model { Id = Frame, Users = new[] { "bob" } }));
            // One Get checks three effects at once: the rename was kept, the recover cleared
            // DeletedTime, and the relinquish removed bob.
            var model = await client.Get(request(new Model { Id = Frame }));
            Assert.Equal("Frame 2", model.Name);
            Assert.Null(model.DeletedTime);
            Assert.Equal(new[] { "alice" }, model.Users);
        }

        [Fact]
        public async Task UserInformationTellsWhetherTheUserIsAuthorized()
        {
            var user = await _factory.CreateUserClient().GetUserInformationAsync(new UserRequest { User = new User { Id = "alice" } });

            Assert.Equal("alice", user.Id);
            Assert.True(user.IsAuthorized);
        }

        [Fact]
        public void ConfigureIsRefusedOnceTheFactoryIsConfigured()
        {
            // The fixture ran Configure(a file without the section) and then Configure().
            Assert.Throws<InvalidOperationException>(() => ManagementClientFactory.Configure());
        }

        [Fact]
        public async Task BeforeSendRequestSeesEachMessageBeforeSignRequestSignsIt()
        {
            var authorizationSeen = new List<AuthenticationHeaderValue>();
            // The hook records the Authorization header as it stands when the hook runs.
            ManagementClientFactory.BeforeSendRequest = message => authorizationSeen.Add(message.Headers.Authorization);
            // Saved so the finally block can restore the fixture's signer for later tests.
            var sign = ManagementClientFactory.SignRequest;
            try
            {
                await _factory.CreateUserClient().GetUserInformationAsync(new UserRequest { User = new User { Id = "bob" } });
                // The hook saw one request with no Authorization header, yet the service received
                // Bearer alice. This shows that the hook runs before the signer adds the header.
                Assert.Equal(new AuthenticationHeaderValue[] { null }, authorizationSeen);
                Assert.Contains("Authorization=Bearer alice", _service.RequestLine("/api/users/bob"));

                // A signer that returns null leaves the header that the hook set.
                ManagementClientFactory.SignRequest = request => null;
                // Here the hook itself sets a Basic header, which the service is expected to
                // receive unchanged.
                ManagementClientFactory.BeforeSendRequest = message => message.Headers.Authorization = new AuthenticationHeaderValue("Basic", "hook");
                await _factory.CreateProjectClient().Get(new ProjectRequest { Project = new Project { Id = Pier } });
                // The trailing tab ends the path field, so the line for this project's models path
                // cannot match instead.
                Assert.Contains("Authorization=Basic hook", _service.RequestLine("/api/projects/" + Pier + "\t"));
            }
            finally
            {
                // Reset so that later tests send without a hook and with the fixture's signer.
                ManagementClientFactory.BeforeSendRequest = null;
                ManagementClientFactory.SignRequest = sign;
            }
        }

        [Fact]
        public async Task ProductInformationJoinsTheUserAgentOnceWithInvalidCharactersReplaced()
        {
            // Added twice with the same name and version, yet one entry is expected. The space and
            // the parentheses are not token characters, so the entry is expected to read
            // Test_tool/2.0_beta_.
            ManagementClientFactory.AddProductInformation("Test tool", "2.0(beta)");
            ManagementClientFactory.AddProductInformation("Test tool", "2.0(beta)");

            await _factory.CreateModelClient().GetAll(new ModelRequest { Project = new Project { Id = Pier } });

            var line = _service.RequestLine("/api/projects/" + Pier + "/models");
            var userAgent = Regex.Match(line, "User-Agent=([^\t]*)").Groups[1].Value;
            // Regex.Escape keeps the dot in 2.0 from matching any character.
            Assert.Single(Regex.Matches(userAgent, Regex.Escape("Test_tool/2.0_beta_")).Cast<Match>());
        }

        [Fact]
        public async Task EachRequestCarriesANewCorrelationIdThatOneDebugEntryRecords()
        {
            var client = _factory.CreateProjectClient();
            var log = new StringWriter();
            var standardError = Console.Error;
            // The stub logger writes its entries to standard error, so swapping Console.Error
            // captures them. The finally block restores the stream even if a Get throws.
            Console.SetError(log);
            try
            {
                await client.Get(new ProjectRequest { Project = new Project { Id = Depot } });
                await client.Get(new ProjectRequest { Project = new Project { Id = Depot } });
            }
            finally
            {
                Console.SetError(standardError);
            }

            // Exactly one correlation_id entry is expected per request, and the two ids must
            // differ.
            var ids = Regex.Matches(log.ToString(), "correlation_id=(\\S+)").Cast<Match>().Select(x => x.Groups[1].Value).ToList();
            Assert.Equal(2, ids.Count);
            Assert.NotEqual(ids[0], ids[1]);
            Assert.All(ids, id => Assert.StartsWith("GET\t/api/projects/" + Depot + "\t", _service.RequestLine(id)));
        }

        [Fact]
        public async Task FailuresThrowTheStatusAndGuardsRefuseBeforeAnyRequestIsSent()
        {
            var notFound = await Assert.ThrowsAsync<HttpRequestStatusException>(
                () => _factory.CreateUserClient().GetUserInformationAsync(new UserRequest { User = new User { Id = "nobody" } }));
            Assert.Equal(HttpStatusCode.NotFound, notFound.StatusCode);

            var sent = 0;
            // Counts every message that reaches the hook, so it shows whether anything was sent.
            ManagementClientFactory.BeforeSendRequest = message => sent++;
            try
            {
                // An Update given only Id and Name, and a rename to a blank name, are each
                // expected to throw ArgumentException.
                await Assert.ThrowsAsync<ArgumentException>(() => _factory.CreateProjectClient().Update(
                    new ProjectRequest { Project = new Project { Id = Depot, Name = "Depot" } }));
                await Assert.ThrowsAsync<ArgumentException>(() => _factory.CreateModelClient().Rename(
                    new ModelRequest { Project = new Project { Id = Depot }, Model = new Model { Id = Frame, Name = " " } }));
            }
            finally
            {
                ManagementClientFactory.BeforeSendRequest = null;
            }
            // Zero shows that both guards refused before any message reached BeforeSendRequest.
            Assert.Equal(0, sent);
        }
    }
}
