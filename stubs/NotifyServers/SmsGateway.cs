// Stand-in for the SMS gateway (POST .../ws/v1/sms/sample) that FarazsmsSms calls: only what it sends and reads.
using System.Linq;
using System.Net;
using System.Text.Json;

namespace NotifyServers
{
    /// <summary>
    /// Takes the JSON body {line_number, number_format, text, mobiles[]} with the Api-Key header,
    /// refuses a wrong key or an empty message, and answers {status, code, error_message, data.message_id}.
    /// </summary>
    public class SmsGateway : LocalServer
    {
        public string Token;
        int lastId = 1000;

        public SmsGateway(string token) { Token = token; }

        /// <summary>The address to put in setting sms_gateway_url.</summary>
        public string Url => BaseUrl + "ws/v1/sms/sample";

        protected override (int status, string json) handle(HttpListenerRequest request, Received r)
        {
            if (request.HttpMethod != "POST" || r.Path != "/ws/v1/sms/sample") return error(404, "not found");
            using (var doc = JsonDocument.Parse(readBody(request)))
            {
                foreach (var p in doc.RootElement.EnumerateObject())
                    r.Fields[p.Name] = p.Value.ValueKind == JsonValueKind.Array
                        ? string.Join(",", p.Value.EnumerateArray().Select(e => e.GetString()))
                        : p.Value.ToString();
            }
            if (request.Headers["Api-Key"] != Token) return error(401, "invalid api key");
            if (!r.Fields.TryGetValue("text", out var text) || text == "") return error(422, "text is required");
            if (!r.Fields.TryGetValue("mobiles", out var mobiles) || mobiles == "") return error(422, "mobiles is required");
            return (200, JsonSerializer.Serialize(new { status = "success", code = 200, error_message = (string)null, data = new { message_id = ++lastId } }));
        }

        static (int, string) error(int code, string message) =>
            (code, JsonSerializer.Serialize(new { status = "error", code, error_message = message, data = (object)null }));
    }
}
