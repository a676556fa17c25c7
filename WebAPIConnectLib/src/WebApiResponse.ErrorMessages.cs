using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebAPIConnectLib
{
    public partial class WebApiResponse
    {
        /// <summary>
        /// Reads the Web API's error body: its "Message" and each "ModelState" error, joined with
        /// ";". A body that is not a JSON object is returned as it is.
        /// </summary>
        private string ReadErrorMessages()
        {
            var body = Response.Content.ReadAsStringAsync().Result;
            JObject error;
            try
            {
                error = JObject.Parse(body);
            }
            catch (JsonReaderException)
            {
                return body;
            }

            var messages = new List<string>();
            if (error["Message"] != null)
            {
                messages.Add((string)error["Message"]);
            }
            if (error["ModelState"] is JObject modelState)
            {
                messages.AddRange(modelState.Properties().SelectMany(p => p.Value.Values<string>()));
            }
            return string.Join(";", messages);
        }
    }
}
