/*
 * Walks the library's project, model and user clients through one session against the configured
 * management service and prints each result. The static settings on ManagementClientFactory are
 * set first: the configuration, a signer that puts the user name in a Bearer header, and the
 * product information. Only then are clients created from a factory instance. The project steps
 * add a project, list projects by version, read the new one back and rename it. The model steps
 * take the first model of a listed V1 project and rename, delete, list, recover and relinquish it.
 * The run ends by showing that a rename to an empty name comes back as an ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Autodesk.RevitServer.Management.Client;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Example
{
    /// <summary>
    /// Runs each job of the library against the service that App.config points at:
    /// mono Example.exe [USER]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // With no argument the user is alice. GetAwaiter().GetResult() blocks Main until the
            // run ends and rethrows a failure as its own exception rather than wrapped in an
            // AggregateException.
            RunAsync(args.Length > 0 ? args[0] : "alice").GetAwaiter().GetResult();
        }

        private static async Task RunAsync(string user)
        {
            ManagementClientFactory.Configure();
            // The signer is called with each request and returns the header value. Here the token
            // is the bare user name, so the value is Bearer followed by that name.
            ManagementClientFactory.SignRequest = request => new AuthenticationHeaderValue("Bearer", user);
            ManagementClientFactory.AddProductInformation("Management example", "1.0");
            var factory = new ManagementClientFactory();

            var projects = factory.CreateProjectClient();
            var added = await projects.Add(new ProjectRequest
            {
                Project = new Project { Name = "Station", Version = ProjectVersion.V4 }
            });
            Console.WriteLine("Added project: " + Describe(added));

            // ToList runs the query once, because the list is both printed and searched below.
            var listed = (await projects.GetAll(new GetAllProjectsRequest
            {
                ProjectVersions = new HashSet<ProjectVersion> { ProjectVersion.V1, ProjectVersion.V4 }
            })).ToList();
            Console.WriteLine("Projects of versions V1 and V4:");
            listed.ForEach(x => Console.WriteLine("  " + Describe(x)));

            // Only the Id is set, so the project is looked up by Id. The object that comes back is
            // then edited and sent to Update.
            var project = await projects.Get(new ProjectRequest { Project = new Project { Id = added.Id } });
            Console.WriteLine("Got project: " + Describe(project));
            project.Name = "Station, phase 2";
            Console.WriteLine("Updated project: " + Describe(await projects.Update(new ProjectRequest { Project = project })));

            var models = factory.CreateModelClient();
            // First throws InvalidOperationException if no V1 project was listed. The First on the
            // model list below does the same if that project has no models.
            var source = listed.First(x => x.Version == ProjectVersion.V1);
            var model = (await models.GetAll(new ModelRequest { Project = source })).First();
            Console.WriteLine("First model of '" + source.Name + "': " + Describe(model));

            // A new Model with the same Id and users but a changed name; this one object is reused
            // by the delete, recover and relinquish requests below.
            var target = new Model { Id = model.Id, Name = model.Name + " (renamed)", Users = model.Users };
            Console.WriteLine("Renamed: " + Describe(await models.Rename(new ModelRequest { Project = source, Model = target })));
            var deleted = await models.Delete(new ModelRequest { Project = source, Model = target });
            // The cast prints the numeric status, for example 200 rather than OK.
            Console.WriteLine("Deleted: status " + (int)deleted.StatusCode);
            Console.WriteLine("Models now: " + (await models.GetAll(new ModelRequest { Project = source })).Count());
            // IncludeDeletedModels asks for deleted models too, so the model just deleted can show
            // its deleted-by and time here.
            foreach (var each in await models.GetAll(new ModelRequest { Project = source, IncludeDeletedModels = true }))
                Console.WriteLine("  with deleted: " + Describe(each));
            Console.WriteLine("Recovered: " + Describe(await models.Recover(new ModelRequest { Project = source, Model = target })));
            Console.WriteLine("Relinquished: " + Describe(await models.RelinquishUsers(new ModelRequest { Project = source, Model = target })));

            var users = factory.CreateUserClient();
            var info = await users.GetUserInformationAsync(new UserRequest { User = new User { Id = user } });
            Console.WriteLine("User " + info.Id + " is authorized: " + info.IsAuthorized);

            try
            {
                // Reuses the model's Id with an empty name; the catch below expects the client to
                // refuse it with an ArgumentException.
                await models.Rename(new ModelRequest { Project = source, Model = new Model { Id = model.Id, Name = "" } });
            }
            catch (ArgumentException ex)
            {
                Console.WriteLine("A rename to an empty name is refused: " + ex.GetType().Name + " (" + ex.Message + ")");
            }
        }

        private static string Describe(Project project)
        {
            // Quoted name, then version, then Id, for example 'Station' V4 followed by the Guid.
            return "'" + project.Name + "' " + project.Version + " " + project.Id;
        }

        private static string Describe(Model model)
        {
            // A null Users list prints as empty brackets, and the deleted part is added only while
            // DeletedTime is set; a model with no users that is not deleted prints as 'Roof' users
            // [].
            return "'" + model.Name + "' users [" + string.Join(", ", model.Users ?? new string[0]) + "]"
                + (model.DeletedTime == null ? "" : " deleted by " + model.DeletedBy + " at " + model.DeletedTime);
        }
    }
}
