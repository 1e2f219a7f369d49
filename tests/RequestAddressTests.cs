/*
 * Checks the addresses that request objects build, read through UnsignedUri, without sending any
 * request.
 */
using System.Collections.Generic;
using Autodesk.RevitServer.Management.Client;
using Autodesk.RevitServer.Management.Client.ObjectModel;
using Xunit;

namespace ManagementClient.Tests
{
    public class RequestAddressTests
    {
        [Fact]
        public void ProjectListAddressComesFromTheAppSettingsAndCarriesTheVersionFilter()
        {
            var request = new GetAllProjectsRequest
            {
                ProjectVersions = new HashSet<ProjectVersion> { ProjectVersion.V1, ProjectVersion.V3 }
            };

            var uri = request.UnsignedUri;

            // The scheme, host and port are expected to come from the test project's app settings,
            // here localhost on port 18731.
            Assert.Equal("http://localhost:18731/api/projects", uri.GetLeftPart(System.UriPartial.Path));
            // The query is unescaped before comparing, so it does not matter whether the brackets
            // and the comma were percent-encoded.
            Assert.Equal("?filter[version]=V1,V3", System.Uri.UnescapeDataString(uri.Query));
        }

        [Fact]
        public void ModelRequestAddressesOneModelOrTheListWithDeletedModelsOnlyWhenAsked()
        {
            var request = new ModelRequest { Project = new Project { Id = JobTests.Depot } };
            var models = "/api/projects/" + JobTests.Depot + "/models";

            Assert.Equal(models, request.UnsignedUri.PathAndQuery);
            request.IncludeDeletedModels = true;
            // The deletedModels query appears only once IncludeDeletedModels is true.
            Assert.Equal(models + "?deletedModels=true", request.UnsignedUri.PathAndQuery);
            // Model was never assigned, so the request must supply a default one. Giving it an Id
            // switches to the one-model address and drops the deletedModels query.
            request.Model.Id = JobTests.Frame;
            Assert.Equal(models + "/" + JobTests.Frame, request.UnsignedUri.PathAndQuery);
        }
    }
}
