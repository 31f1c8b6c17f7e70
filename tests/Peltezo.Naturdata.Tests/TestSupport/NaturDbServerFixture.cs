/*
 * Gives the tests one running NaturDbServer and signed-in claims to share. The constructor probes
 * the configured address and starts the server only if nothing answers there. It then waits until
 * the server answers and signs in. Only a server this fixture started is killed on Dispose. The
 * collection definition at the end lets test classes share one fixture instance.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Peltezo.Naturdata.Domain;
using Xunit;

namespace Peltezo.Naturdata.Tests.TestSupport
{
    /// <summary>
    /// Starts the replacement server (stubs/NaturDbServer, built with the solution) on the address of the tests'
    /// settings unless one already answers there, signs in through ApiTokenProvider, and stops the server at the end.
    /// </summary>
    public class NaturDbServerFixture : IDisposable
    {
        /// <summary>
        /// The same URL is both the probe target for Answers and, cut to its authority, the address
        /// the started server listens on.
        /// </summary>
        public static readonly Uri Root = new Uri(ConfigurationManager.AppSettings["InternetCheckUrl"]);
        private readonly Process _server;

        public NaturDbServerFixture()
        {
            // When a server already answers, _server stays null, so Dispose leaves that external
            // server running.
            if (!Answers())
            {
                var dll = Path.Combine(RepoRoot(), "stubs", "NaturDbServer", "bin", "Debug", "NaturDbServer.dll");
                if (!File.Exists(dll)) throw new FileNotFoundException("Build the solution first", dll);
                _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls " + Root.GetLeftPart(UriPartial.Authority))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    WorkingDirectory = Path.GetDirectoryName(dll)
                });
                // Redirected output must be read, or a full pipe buffer can block the server;
                // these empty handlers drain it and discard the text.
                _server.OutputDataReceived += (s, e) => { };
                _server.ErrorDataReceived += (s, e) => { };
                _server.BeginOutputReadLine();
                _server.BeginErrorReadLine();
                // Polls every 200 ms for up to 60 seconds, failing early if the process exits;
                // each probe can add up to one second.
                var until = DateTime.UtcNow.AddSeconds(60);
                while (!Answers())
                {
                    if (_server.HasExited || DateTime.UtcNow > until)
                        throw new InvalidOperationException("NaturDbServer did not start: " + dll);
                    Thread.Sleep(200);
                }
            }
            // If sign-in fails, the started process is killed here before the exception
            // propagates.
            try
            {
                Claims = SignIn();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public List<UserClaim> Claims { get; private set; }

        /// <summary>The sign-in the login window does: authorize page → redirect with a code → token.</summary>
        public static List<UserClaim> SignIn()
        {
            var request = (HttpWebRequest)WebRequest.Create(ApiTokenProvider.BuildLoginUri());
            // The redirect is not followed so that its Location header, which carries the code,
            // can be handed to TryToGetAccessToken.
            request.AllowAutoRedirect = false;
            string location;
            using (var response = (HttpWebResponse)request.GetResponse())
                location = response.Headers[HttpResponseHeader.Location];
            List<UserClaim> claims;
            string error;
            if (!ApiTokenProvider.TryToGetAccessToken(location, out claims, out error))
                throw new InvalidOperationException(error);
            return claims;
        }

        private static bool Answers()
        {
            try
            {
                var request = WebRequest.Create(Root);
                request.Timeout = 1000;
                // Only a successful status counts: GetResponse throws WebException for error
                // statuses as well as timeouts.
                using (request.GetResponse()) return true;
            }
            catch (WebException)
            {
                return false;
            }
        }

        private static string RepoRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs from the test output folder to the first ancestor containing a stubs
            // directory.
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                dir = dir.Parent;
            if (dir == null) throw new DirectoryNotFoundException("No stubs folder above " + AppDomain.CurrentDomain.BaseDirectory);
            return dir.FullName;
        }

        public void Dispose()
        {
            if (_server == null) return;
            if (!_server.HasExited) _server.Kill();
            _server.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public class NaturDbServerCollection : ICollectionFixture<NaturDbServerFixture>
    {
        public const string Name = "NaturDbServer";
    }
}
