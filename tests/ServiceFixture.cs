using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading;
using Autodesk.RevitServer.Management.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ManagementClient.Tests
{
    /// <summary>
    /// Configures the factory once for the process, as a caller does before creating any client,
    /// and runs the service stand-in on test-data.json and the port that App.config names.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        private readonly Process _service;
        private readonly List<string> _lines = new List<string>();

        public ServiceFixture()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;

            // A file without the section loads nothing, so Configure() from App.config still runs.
            var withoutSection = Path.Combine(folder, "without-section.config");
            File.WriteAllText(withoutSection, "<?xml version=\"1.0\"?><configuration />");
            ManagementClientFactory.Configure(withoutSection);
            ManagementClientFactory.Configure();
            ManagementClientFactory.SignRequest = request => new AuthenticationHeaderValue("Bearer", "alice");

            var port = ConfigurationManager.AppSettings["ManagementServicePort"];
            var started = new ManualResetEventSlim();
            _service = new Process
            {
                StartInfo = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" {2}",
                    Path.Combine(folder, "ManagementService.exe"), Path.Combine(folder, "test-data.json"), port))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                }
            };
            _service.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null) return;
                lock (_lines) _lines.Add(e.Data);
                started.Set();
            };
            _service.Start();
            _service.BeginOutputReadLine();
            Assert.True(started.Wait(TimeSpan.FromSeconds(20)), "the service stand-in did not start: " + _service.StartInfo.Arguments + (_service.HasExited ? " exit " + _service.ExitCode : ""));
        }

        /// <summary>
        /// The stand-in's request line that carries the given text, once it has printed it.
        /// </summary>
        public string RequestLine(string text)
        {
            for (var waited = 0; waited < 5000; waited += 50)
            {
                lock (_lines)
                {
                    var line = _lines.LastOrDefault(x => x.Contains(text));
                    if (line != null) return line;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("no request line with " + text);
        }

        public void Dispose()
        {
            _service.Kill();
            _service.Dispose();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
