// Stands in for the Owin package (IAppBuilder), Microsoft.Owin (PathString, Builder.AppBuilder) and the
// UseOAuth* extension methods of Microsoft.Owin.Security.OAuth. Middleware here is a System.Net.Http DelegatingHandler;
// AppBuilder.Build chains the registered middleware, in order, in front of an inner handler (Web API's HttpServer).
using System;
using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Owin.Security.OAuth;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }
        /// <summary>middleware: a DelegatingHandler, or a DelegatingHandler type constructed with args.</summary>
        IAppBuilder Use(object middleware, params object[] args);
    }

    public static class OAuthAuthorizationServerExtensions
    {
        public static IAppBuilder UseOAuthAuthorizationServer(this IAppBuilder app, OAuthAuthorizationServerOptions options)
            => app.Use(typeof(OAuthAuthorizationServerHandler), options ?? throw new ArgumentNullException(nameof(options)));
    }

    public static class OAuthBearerAuthenticationExtensions
    {
        public static IAppBuilder UseOAuthBearerAuthentication(this IAppBuilder app, OAuthBearerAuthenticationOptions options)
            => app.Use(typeof(OAuthBearerAuthenticationHandler), options ?? throw new ArgumentNullException(nameof(options)));
    }
}

namespace Microsoft.Owin
{
    public struct PathString
    {
        public PathString(string value)
        {
            if (!string.IsNullOrEmpty(value) && value[0] != '/') throw new ArgumentException("The path must start with '/'.", nameof(value));
            Value = value;
        }

        public string Value { get; }
        public bool HasValue => !string.IsNullOrEmpty(Value);

        /// <summary>Case-insensitive comparison with a request path; a trailing '/' on either side does not count.</summary>
        public bool Matches(string requestPath)
            => HasValue && requestPath != null && string.Equals(Value.TrimEnd('/'), requestPath.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);

        public override string ToString() => Value ?? string.Empty;
    }
}

namespace Microsoft.Owin.Builder
{
    public class AppBuilder : global::Owin.IAppBuilder
    {
        readonly List<KeyValuePair<object, object[]>> middleware = new();

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>(StringComparer.Ordinal);

        public global::Owin.IAppBuilder Use(object middleware, params object[] args)
        {
            if (!(middleware is DelegatingHandler || middleware is Type t && typeof(DelegatingHandler).IsAssignableFrom(t)))
                throw new ArgumentException("Middleware must be a DelegatingHandler or a DelegatingHandler type.", nameof(middleware));
            this.middleware.Add(new KeyValuePair<object, object[]>(middleware, args));
            return this;
        }

        /// <summary>The pipeline: the middleware in the order registered, then inner.</summary>
        public HttpMessageHandler Build(HttpMessageHandler inner)
        {
            for (int i = middleware.Count - 1; i >= 0; i--)
            {
                var m = middleware[i];
                var handler = m.Key as DelegatingHandler ?? (DelegatingHandler)Activator.CreateInstance((Type)m.Key, m.Value);
                handler.InnerHandler = inner;
                inner = handler;
            }
            return inner;
        }
    }
}
