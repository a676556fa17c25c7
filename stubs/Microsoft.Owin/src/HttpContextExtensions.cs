// Stand-in for the Microsoft.Owin.Host.SystemWeb package (not served here): the OWIN context of
// an ASP.NET request.
using Microsoft.Owin;

namespace System.Web
{
    public static class HttpContextExtensions
    {
        public static IOwinContext GetOwinContext(this HttpContext context)
        {
            return new OwinContext(context.Request.Headers);
        }
    }
}
