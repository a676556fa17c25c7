/*
 * Wraps an HTTP response and sets ErrorMessages once, at construction. On success it holds the
 * response body as text, and on HTTP 500 it holds a fixed message. Otherwise it holds
 * ReadErrorMessages output, or WebApiConnect.DescribeFailedResponse when that output is blank or
 * just ";".
 */
using System;
using System.Net;
using System.Net.Http;

using System.Web.Http;
using System.Web.Http.Results;

namespace WebAPIConnectLib
{
    public partial class WebApiResponse
    {
        public HttpResponseMessage Response;

        public WebApiResponse(HttpResponseMessage response)
        {
            Response = response;

            if (Response.IsSuccessStatusCode)  // call succeeded
            {
                // This blocks on the async read, and on success ErrorMessages holds the body
                // rather than an error.
                ErrorMessages = Response.Content.ReadAsStringAsync().Result;
            }
            else // call failed
            {
                if (Response.StatusCode == HttpStatusCode.InternalServerError)  // REST API returned HTTP 500
                {
                    ErrorMessages = "API Error: Internal Server Error";
                }
                else
                {
                    try
                    {
                        ErrorMessages = ReadErrorMessages();
                    }
                    catch (Exception)
                    {
                        // Any read failure becomes an empty string, so the fallback below still
                        // supplies a message.
                        ErrorMessages = string.Empty;
                    }

                    if (string.IsNullOrWhiteSpace(ErrorMessages) || ErrorMessages.Trim() == ";")
                    {
                        ErrorMessages = WebApiConnect.DescribeFailedResponse(Response);                     
                    }
                }
            }
        }

        public bool IsSuccessStatusCode() => Response.IsSuccessStatusCode;

        public HttpContent Content() => Response.Content;

        public HttpStatusCode StatusCode() => Response.StatusCode;

        public string ErrorMessages { get; set; }
    }
}
