/*
 * Tests how SignalRCore reads credentials from a request's headers and how it refuses an
 * unauthenticated connection. Request is a small IRequest whose Headers is the object itself, so
 * AuthorizationUtil and AuthorizeHubAttribute read the headers it was built with through
 * GetValues.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Claims;
using System.Security.Principal;
using System.Text;
using AuthorizationLib.Utils;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hosting;
using SignalRCore;
using Xunit;

namespace Tests
{
    public class SignalRCoreTests
    {
        private const string ApiKey = "6f1c2a34-1d2e-4f50-9a7b-0c1d2e3f4a5b";

        [Fact]
        public void BasicAndApiKeyHeadersGiveTheCredentials()
        {
            // The user name ends at the first colon, so the password keeps its own colon. The
            // Api-Key header is decoded from Base64 into PayrollToken.
            var credentials = AuthorizationUtil.GetSignalRCredentials(new Request("Basic " + Base64("mcsuser:pass:word"), Base64(ApiKey)).Headers);

            Assert.Equal("mcsuser", credentials.Username);
            Assert.Equal("pass:word", credentials.Password);
            Assert.Equal(ApiKey, credentials.PayrollToken);
        }

        [Fact]
        public void OtherAuthorizationSchemeGivesNoCredentials()
        {
            // A scheme other than Basic gives null rather than an exception, even when an Api-Key
            // header is present.
            Assert.Null(AuthorizationUtil.GetSignalRCredentials(new Request("Bearer token", Base64(ApiKey)).Headers));
        }

        [Fact]
        public void MissingApiKeyIsRefused()
        {
            // A valid Basic header without an Api-Key header throws instead of giving credentials.
            Assert.Throws<AuthenticationException>(() => AuthorizationUtil.GetSignalRCredentials(new Request("Basic " + Base64("mcsuser:password"), null).Headers));
        }

        [Fact]
        public void ConnectionWithoutCredentialsOfAnUnauthenticatedUserIsRefused()
        {
            // The connection string "UserEntities" (tests/App.config) names a database that is
            // never opened on this path.
            var request = new Request("Bearer token", Base64(ApiKey)) { User = new ClaimsPrincipal(new ClaimsIdentity()) };

            // A ClaimsIdentity made without an authentication type is not authenticated. The hub
            // descriptor argument is null here.
            Assert.False(new AuthorizeHubAttribute().AuthorizeHubConnection(null, request));
        }

        private static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(text));
        }

        private class Request : IRequest, INameValueCollection
        {
            private readonly NameValueCollection headers = new NameValueCollection();

            public Request(string authorization, string apiKey)
            {
                headers.Add("Authorization", authorization);
                // A null key leaves the Api-Key header out altogether, which
                // MissingApiKeyIsRefused relies on.
                if (apiKey != null)
                {
                    headers.Add("Api-Key", apiKey);
                }
            }

            public INameValueCollection Headers => this;

            public IPrincipal User { get; set; }

            public IEnumerable<string> GetValues(string key) => headers.GetValues(key);
        }
    }
}
