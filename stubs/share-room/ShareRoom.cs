// Stand-in for the share-room web service, which can't be had here. It keeps sessions in memory:
// POST /api/sessions creates one with fresh id, host and guest GUIDs and answers them as JSON; any
// other request gets 404. It listens on the loopback prefix given as its argument.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

internal static class ShareRoom {
    internal static readonly Dictionary<string, Dictionary<string, string>> Sessions = new Dictionary<string, Dictionary<string, string>>();

    public static void Main(string[] args) {
        Serve(Open(args.Length > 0 ? args[0] : "http://127.0.0.1:8088/"));
    }
    internal static HttpListener Open(string prefix) {
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        return listener;
    }
    internal static void Serve(HttpListener listener) {
        while (true) {
            HttpListenerContext context = listener.GetContext();
            HttpListenerResponse response = context.Response;
            if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/api/sessions") {
                var session = new Dictionary<string, string> {
                    { "id", Guid.NewGuid().ToString() }, { "host", Guid.NewGuid().ToString() }, { "guest", Guid.NewGuid().ToString() }
                };
                Sessions[session["id"]] = session;
                Console.WriteLine("created session " + session["id"]);
                byte[] body = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(session));
                response.ContentType = "application/json";
                response.OutputStream.Write(body, 0, body.Length);
            }
            else response.StatusCode = 404;
            response.Close();
        }
    }
}
