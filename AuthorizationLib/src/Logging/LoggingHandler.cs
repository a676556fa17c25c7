/*
 * Message handler that logs each API call that has credentials twice through
 * UserManager.LogRequestInfo: once before the request goes down the pipeline and once after the
 * response comes back. SendAsync wraps the inner handler's task so that canceled or faulted tasks
 * become 500 responses. It then logs the response and replaces the body of any 500 with a short
 * string. Both log steps get credentials from AuthenticationHelper.GetCredentials and blank the
 * Authorization parameter in the stored headers. A logging failure never changes the response.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Filters;
using AuthorizationLib.Models;
using AuthorizationLib.Presentation;
using AuthorizationLib.Utils;
using System.Diagnostics.CodeAnalysis;

namespace AuthorizationLib.Logging
{
    [ExcludeFromCodeCoverage]
    public class LoggingHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                LogRequest(request);
            }
            catch
            {
                // The request is logged before it is forwarded, and a failure there is only
                // traced, so the API call still goes ahead.
                System.Diagnostics.Trace.TraceError("Session request logging failed; continuing the API request.");
            }

            // Because cancellationToken is passed to ContinueWith, a canceled token skips this
            // continuation and cancels the returned task instead of producing a response.
            return base.SendAsync(request, cancellationToken)
                .ContinueWith(task =>
                {
                    try
                    {
                        HttpResponseMessage response = null;
                        if (task.IsCanceled)
                        {
                            response = request.CreateErrorResponse(
                            HttpStatusCode.InternalServerError,
                            "Task Canceled");
                        }
                        else if (task.IsFaulted)
                        {
                            // The 500 carries the full aggregated exception text in its HttpError.
                            // LogResponse stores that text before the body is replaced below.
                            response = request.CreateErrorResponse(
                            HttpStatusCode.InternalServerError,
                            "Error at task.Result: " + (task.Exception != null ? ".  Task Exception: " + task.Exception.ToString() : "No errors found"));
                        }
                        else
                        {
                            response = task.Result;
                        }

                        // This must run before the body is rewritten, because LogResponse reads
                        // the content as ObjectContent<HttpError> to build its error text.
                        LogResponse(response);

                        // Only 500 bodies are rewritten, and the original formatter is kept. Model
                        // state holding "Id required." yields that text; with no usable message
                        // the body becomes "Internal Server Error."
                        if(response.StatusCode == HttpStatusCode.InternalServerError)
                        {
                            var oc = response.Content as ObjectContent;
                            var eMsg = GetModelErrorMessage(oc.Value) ?? "Internal Server Error.";
                            response.Content = new ObjectContent<string>(eMsg, oc.Formatter);
                        }

                        return response;
                    } 
                    catch(Exception)
                    {
                        // Any exception while building, logging or rewriting the response, for
                        // example content that is not ObjectContent, ends here as a generic 500
                        // rather than a faulted task.
                        return request.CreateErrorResponse(HttpStatusCode.InternalServerError, "Internal Server Error.");
                    }
                }, cancellationToken);
        }

        /// <summary>
        /// Writes the request-stage log row and writes nothing when GetCredentials returns null.
        /// The method is virtual so a subclass can change it, and SendAsync catches anything it
        /// throws.
        /// </summary>
        protected virtual void LogRequest(HttpRequestMessage request)
        {
            var creds = AuthenticationHelper.GetCredentials(request);
            if (creds != null)
            {
                using (var userManager = new UserManager(new UserEntities("name=UserEntities")))
                {
                    string controllerName;
                    if (request.GetRouteData() != null && request.GetRouteData().Values.ContainsKey("controller") && request.GetRouteData().Values["controller"] != null)
                    {
                        var routeController = request.GetRouteData().Values["controller"].ToString();
                        controllerName = routeController.Length > 400 ? routeController.Substring(0, 400) : routeController;
                    }
                    else
                    {
                        controllerName = request.RequestUri.GetLeftPart(UriPartial.Path);
                    }
                    // Headers are serialized one per CRLF line so the Authorization line can be
                    // matched by prefix. Basic is tested first because "Authorization:" also
                    // matches Basic lines. Basic keeps only its scheme, other schemes shrink to
                    // "Authorization:", and only the first match changes.
                    string[] headerStrings = Regex.Split(request.Headers.ToString(), "\r\n");
                    for (var i = 0; i < headerStrings.Length; i++)
                    {
                        if (headerStrings[i].StartsWith(RequestHeaderString.AuthorizationHeaderName + ": " + AuthenticationHelper.HttpAuthenticationSchemeBasic))
                        {
                            headerStrings[i] = RequestHeaderString.AuthorizationHeaderName + ": " + AuthenticationHelper.HttpAuthenticationSchemeBasic;
                            break;
                        }
                        else if (headerStrings[i].StartsWith(RequestHeaderString.AuthorizationHeaderName + ":"))
                        {
                            headerStrings[i] = RequestHeaderString.AuthorizationHeaderName + ":";
                            break;
                        }
                    }
                    var headerStr = String.Join("\r\n", headerStrings);
                    // No response exists yet, so the row records "Continue" as its status and the
                    // credential parse error as its error text.
                    userManager.LogRequestInfo(creds.Username,
                    DateTime.UtcNow,
                    request.Method.Method,
                    request.GetClientIpAddress(),
                    controllerName,
                    headerStr,
                    request.RequestUri.ParseQueryString().ToString(),
                    HttpStatusCode.Continue.ToString(),
                    creds.PayrollToken,
                    request.GetCorrelationId(),
                    creds.InternalError);
                }
            }
        }

        /// <summary>
        /// Writes the response-stage row with the final status and an error summary. The empty
        /// catch swallows every failure, whether from casts, content reading or the database.
        /// </summary>
        private void LogResponse(HttpResponseMessage response)
        {
            try
            {
                var request = response.RequestMessage;
                var creds = AuthenticationHelper.GetCredentials(request);

                if(creds != null)
                {
                    using (var userManager = new UserManager(new UserEntities("name=UserEntities")))
                    {
                        string controllerName;
                        // The controller name comes from the route's controller value, then from
                        // the route template, then from an empty string. An empty name later
                        // forces the logged status to "OK" and clears the error text.
                        var routeInfo = request.GetRouteData();
                        if (routeInfo != null && routeInfo.Values.Keys.Contains("controller") && routeInfo.Values["controller"] != null)
                        {
                            controllerName = routeInfo.Values["controller"].ToString();
                        }
                        else if (routeInfo != null && null != routeInfo.Route && null != routeInfo.Route.RouteTemplate)
                        {
                            controllerName = routeInfo.Route.RouteTemplate;
                        }
                        else
                        {
                            controllerName = "";
                        }

                        string errorString = System.String.Empty;

                        if (response.StatusCode == HttpStatusCode.InternalServerError)
                        {
                            // HttpError is a string-keyed dictionary, and a nested HttpError value
                            // is flattened one level. This produces lines such as "Message - An
                            // error has occurred.\r\n".
                            foreach (var m in (Dictionary<string, object>)(((ObjectContent<HttpError>)(response.Content)).Value))
                            {
                                if (m.Value.GetType() == typeof(HttpError))
                                {
                                    foreach (var i in (Dictionary<string, object>)m.Value)
                                    {
                                        errorString += i.Key + " - " + FormatErrorValue(i.Value) + "\r\n";
                                    }
                                }
                                else
                                {
                                    errorString += m.Key + " - " + FormatErrorValue(m.Value) + "\r\n";
                                }
                            }
                        }
                        else if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            // The body is read synchronously and its double quotes and braces are
                            // changed, so {"Message":"Bad id"} becomes 'Message':'Bad id'.
                            errorString = System.String.Format("{0} {1}. {2}",
                                    response.ReasonPhrase,
                                    creds.InternalError,
                                    response.Content.ReadAsStringAsync().Result.Replace("\"", "'").Replace("{", "").Replace("}", ""));
                        }

                        string[] headerStrings = Regex.Split(request.Headers.ToString(), "\r\n");
                        for (var i = 0; i < headerStrings.Length; i++)
                        {
                            if (headerStrings[i].StartsWith(RequestHeaderString.AuthorizationHeaderName + ": " + AuthenticationHelper.HttpAuthenticationSchemeBasic))
                            {
                                headerStrings[i] = RequestHeaderString.AuthorizationHeaderName + ": " +
                                                   AuthenticationHelper.HttpAuthenticationSchemeBasic;
                                break;
                            }
                            else if (headerStrings[i].StartsWith(RequestHeaderString.AuthorizationHeaderName + ":"))
                            {
                                headerStrings[i] = RequestHeaderString.AuthorizationHeaderName + ":";
                                break;
                            }
                        }
                        var headerStr = String.Join("\r\n", headerStrings);
                        userManager.LogRequestInfo(creds.Username,
                            DateTime.UtcNow,
                            request.Method.Method,
                            request.GetClientIpAddress(),
                            controllerName,
                            headerStr,
                            request.RequestUri.ParseQueryString().ToString(),
                            controllerName == "" ? "OK" : response.StatusCode.ToString(),
                            creds.PayrollToken,
                            request.GetCorrelationId(),
                            controllerName == "" ? "" : errorString);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds a message from HttpError.ModelState values taken as string sequences; a plain
        /// string is skipped because it is not IEnumerable&lt;string&gt;. Duplicates and blank or
        /// multi-line entries are dropped, so ["Id required.", "Id required.", "a\nb"] gives "Id
        /// required.". The method returns null when nothing remains.
        /// </summary>
        private static string GetModelErrorMessage(object value)
        {
            var msModelState = (value as HttpError)?.ModelState;
            if (msModelState == null)
            {
                return null;
            }

            var messages = msModelState.Values.OfType<IEnumerable<string>>().SelectMany(m => m).Distinct().Where(m => !string.IsNullOrWhiteSpace(m) && !m.Contains('\n') && !m.Contains('\r')).ToList();
            return messages.Count == 0 ? null : string.Join(" ", messages);
        }

        /// <summary>
        /// Returns an empty string for null and keeps strings whole instead of enumerating their
        /// characters. Other sequences are joined with ", ", and null items become empty, so ["a",
        /// null, "b"] gives "a, , b".
        /// </summary>
        private static string FormatErrorValue(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (value is System.Collections.IEnumerable errorValues && !(value is string))
            {
                var lines = new List<string>();
                foreach (var item in errorValues)
                {
                    lines.Add(item?.ToString() ?? string.Empty);
                }

                return string.Join(", ", lines);
            }

            return value.ToString();
        }
    }
}
