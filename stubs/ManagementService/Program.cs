// Stand-in for the management service that the client library talks to; not the real service.
// Started as `mono ManagementService.exe DATA.json PORT`, it listens on http://localhost:PORT/,
// loads its projects (each with its models) and its users from DATA.json, keeps every change in
// memory and prints one line per request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Autodesk.RevitServer.Management.Client.ObjectModel;
using Newtonsoft.Json;

namespace ManagementService
{
    /// <summary>
    /// A project as the service keeps it: the client's shape with its models beside it.
    /// </summary>
    public class StoredProject : Project
    {
        public List<Model> Models { get; set; } = new List<Model>();

        // Models are read from DATA.json but answered only under projects/{id}/models.
        public bool ShouldSerializeModels() { return false; }
    }

    public class Data
    {
        public List<StoredProject> Projects { get; set; } = new List<StoredProject>();
        public List<User> Users { get; set; } = new List<User>();
    }

    public static class Program
    {
        private static Data _data;

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono ManagementService.exe DATA.json PORT");
                Environment.Exit(2);
            }
            _data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(args[0]));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + args[1] + "/");
            listener.Start();
            Console.WriteLine("listening on http://localhost:" + args[1] + "/");
            while (true)
            {
                var context = listener.GetContext();
                var request = context.Request;
                Console.WriteLine(string.Join("\t", request.HttpMethod, request.Url.PathAndQuery,
                    "Authorization=" + request.Headers["Authorization"], "User-Agent=" + request.UserAgent,
                    "x-ads-correlation-id=" + request.Headers["x-ads-correlation-id"]));
                object result;
                try
                {
                    result = Handle(request);
                }
                catch (KeyNotFoundException)
                {
                    context.Response.StatusCode = 404;
                    result = new { Message = "Not found: " + request.Url.AbsolutePath };
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 400;
                    result = new { Message = ex.Message };
                }
                var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static object Handle(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var method = request.HttpMethod;
            if (path.Length < 2 || path[0] != "api") throw new KeyNotFoundException();

            if (path[1] == "users" && path.Length == 3 && method == "GET")
                return Find(_data.Users, x => x.Id == path[2]);
            if (path[1] != "projects") throw new KeyNotFoundException();

            if (path.Length == 2 && method == "GET")
            {
                var filter = request.QueryString["filter[version]"];
                if (string.IsNullOrEmpty(filter)) return _data.Projects;
                var versions = filter.Split(',').Select(x => (ProjectVersion)Enum.Parse(typeof(ProjectVersion), x)).ToList();
                return _data.Projects.Where(x => versions.Contains(x.Version));
            }
            if (path.Length <= 3 && method == "POST")
            {
                var posted = ReadBody<StoredProject>(request);
                if (posted.Id == Guid.Empty) posted.Id = Guid.NewGuid();
                posted.Models = new List<Model>();
                _data.Projects.RemoveAll(x => x.Id == posted.Id);
                _data.Projects.Add(posted);
                return posted;
            }
            if (path.Length < 3) throw new KeyNotFoundException();

            var projectId = Guid.Parse(path[2]);
            var project = Find(_data.Projects, x => x.Id == projectId);
            if (path.Length == 3 && method == "GET") return project;
            if (path.Length == 3 && method == "PUT")
            {
                var changed = ReadBody<StoredProject>(request);
                project.Name = changed.Name;
                project.Version = changed.Version;
                project.ExternalServices = changed.ExternalServices;
                return project;
            }
            if (path.Length < 4 || path[3] != "models") throw new KeyNotFoundException();

            if (path.Length == 4 && method == "GET")
                return request.QueryString["deletedModels"] == "true"
                    ? project.Models
                    : project.Models.Where(x => x.DeletedTime == null).ToList();
            if (path.Length != 5) throw new KeyNotFoundException();

            var modelId = Guid.Parse(path[4]);
            var model = Find(project.Models, x => x.Id == modelId);
            switch (method)
            {
                case "GET":
                    return model;
                case "DELETE":
                    // Soft delete: the caller is the last word of the Authorization header, if any.
                    model.DeletedTime = DateTime.UtcNow;
                    model.DeletedBy = request.Headers["Authorization"]?.Split(' ').Last();
                    return model;
                case "PUT":
                    var body = ReadBody<Model>(request);
                    if (body.Users != null)
                        model.Users = (model.Users ?? new string[0]).Except(body.Users).ToArray();
                    if (body.DeletedTime != null)
                    {
                        model.DeletedTime = null;
                        model.DeletedBy = null;
                    }
                    if (!string.IsNullOrEmpty(body.Name))
                        model.Name = body.Name;
                    return model;
            }
            throw new KeyNotFoundException();
        }

        private static T Find<T>(IEnumerable<T> items, Func<T, bool> match)
        {
            foreach (var item in items.Where(match)) return item;
            throw new KeyNotFoundException();
        }

        private static T ReadBody<T>(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
        }
    }
}
