// Stands in for IIS with Katana's OWIN host (Microsoft.Owin.Host.SystemWeb): does the host's part for ObroFen.Startup
// outside IIS (virtual path, the app's Web.config, Web API's assembly resolvers, the request context), and serves the
// pipeline over HTTPS with System.Net.HttpListener.
using System;
using System.Configuration;
using System.Configuration.Internal;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;
using Microsoft.Owin.Builder;

namespace ObroFenHost
{
    public static class AppHost
    {
        static readonly object gate = new object();
        static HttpMessageHandler pipeline;

        /// <summary>
        /// Starts the app once per process (later calls return the same handler) with configFile as its configuration.
        /// The handler takes requests in memory (e.g. new HttpClient(handler) with https:// URIs); disposing it does nothing.
        /// </summary>
        public static HttpMessageHandler Start(string configFile)
        {
            lock (gate)
            {
                if (pipeline != null) return pipeline;
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
                UseConfigFile(configFile);
                var services = GlobalConfiguration.Configuration.Services;
                services.Replace(typeof(IAssembliesResolver), new DefaultAssembliesResolver());
                services.Replace(typeof(IHttpControllerTypeResolver), new DefaultHttpControllerTypeResolver());
                var app = new AppBuilder();
                new ObroFen.Startup().Configuration(app);
                return pipeline = new HostHandler { InnerHandler = app.Build(GlobalConfiguration.DefaultServer) };
            }
        }

        /// <summary>Makes the file ConfigurationManager's configuration (machine.config, then the file), as IIS does with Web.config.</summary>
        static void UseConfigFile(string path)
        {
            path = Path.GetFullPath(path);
            if (!File.Exists(path)) throw new FileNotFoundException("The app's configuration file was not found.", path);
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", path);
            // Mono's System.Web puts its own config system in place on first use (WebConfigurationManager.Init): let it do so first.
            Type.GetType("System.Web.Configuration.WebConfigurationManager, System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
                ?.GetMethod("Init", BindingFlags.Static | BindingFlags.NonPublic)?.Invoke(null, null);
            var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
            // Mono's ConfigurationManager.configSystem (.NET Framework: s_configSystem) caches the exe's own config.
            typeof(ConfigurationManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic)
                .First(f => f.FieldType == typeof(IInternalConfigSystem)).SetValue(null, new FileConfigSystem(config));
        }

        sealed class FileConfigSystem : IInternalConfigSystem
        {
            readonly System.Configuration.Configuration config;
            public FileConfigSystem(System.Configuration.Configuration config) { this.config = config; }
            public object GetSection(string sectionName) => config.GetSection(sectionName);
            public void RefreshConfig(string sectionName) { }
            public bool SupportsUserConfig => false;
        }

        /// <summary>The Web API request context the host gives each request (IIS's WebHostHttpRequestContext).</summary>
        public static HttpRequestContext NewRequestContext(HttpRequestMessage request, bool isLocal)
        {
            var config = GlobalConfiguration.Configuration;
            var policy = config.IncludeErrorDetailPolicy;
            return new HttpRequestContext
            {
                Configuration = config,
                VirtualPathRoot = "/",
                Url = new UrlHelper(request),
                IsLocal = isLocal,
                IncludeErrorDetail = policy == IncludeErrorDetailPolicy.Always || (policy != IncludeErrorDetailPolicy.Never && isLocal),
                Principal = new ClaimsPrincipal(new ClaimsIdentity()) // anonymous until bearer authentication
            };
        }

        /// <summary>Outermost handler: gives in-memory requests a (local) request context; ignores Dispose so clients can't break it.</summary>
        sealed class HostHandler : DelegatingHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (request.GetRequestContext() == null) request.SetRequestContext(NewRequestContext(request, true));
                return base.SendAsync(request, cancellationToken);
            }

            protected override void Dispose(bool disposing) { }
        }

        /// <summary>Args: [port (8443)] [config file (Web.config beside the exe)]. Serves https://127.0.0.1:port/.</summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8443;
            string configFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Web.config");
            var invoker = new HttpMessageInvoker(Start(configFile), false);
            string prefix = $"https://127.0.0.1:{port}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("ObroFen host listening on " + prefix);
            while (true)
            {
                var context = listener.GetContext();
                Task.Run(() => Serve(context, invoker));
            }
        }

        static async Task Serve(HttpListenerContext context, HttpMessageInvoker invoker)
        {
            var req = context.Request;
            var res = context.Response;
            try
            {
                var body = new MemoryStream();
                await req.InputStream.CopyToAsync(body);
                body.Position = 0;
                using var request = new HttpRequestMessage(new HttpMethod(req.HttpMethod), req.Url) { Content = new StreamContent(body) };
                foreach (string name in req.Headers.AllKeys)
                    if (!request.Headers.TryAddWithoutValidation(name, req.Headers[name]))
                        request.Content.Headers.TryAddWithoutValidation(name, req.Headers[name]);
                request.SetRequestContext(NewRequestContext(request, req.IsLocal));

                using var response = await invoker.SendAsync(request, CancellationToken.None);
                res.StatusCode = (int)response.StatusCode;
                if (response.ReasonPhrase != null) res.StatusDescription = response.ReasonPhrase;
                var headers = response.Content == null ? response.Headers : response.Headers.Concat(response.Content.Headers);
                foreach (var header in headers)
                    if (header.Key != "Content-Length" && header.Key != "Transfer-Encoding")
                        foreach (var value in header.Value) res.AppendHeader(header.Key, value);
                byte[] bytes = response.Content == null ? new byte[0] : await response.Content.ReadAsByteArrayAsync();
                res.ContentLength64 = bytes.Length;
                if (req.HttpMethod != "HEAD") await res.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { res.StatusCode = 500; } catch { }
            }
            finally { try { res.Close(); } catch { } }
        }
    }
}
