/*
 * Runs a local HTTP server whose command results come from CommandDispatcher. Main hands each
 * connection to HandleRequest on a pool thread, and the dispatcher's lock then runs the commands
 * one at a time. HandleRequest checks the Origin, answers preflights, accepts only POST /befehl,
 * deserializes the JSON body and writes the result as UTF-8 text.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using System.Threading.Tasks;


class Program
{



    static void Main(string[] args)
    {

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:5000/");
        listener.Start();

        Console.WriteLine("Server läuft auf http://localhost:5000/");

        while (true)
        {
            // GetContext blocks until a request arrives, and the loop has no exit.
            HttpListenerContext context = listener.GetContext();
            Task.Run(() => HandleRequest(context));
        }
    }

    internal static void HandleRequest(HttpListenerContext context)
    {
        var response = context.Response;

        // CORS: only pages served from this machine may send commands and read the answers.
        string origin = context.Request.Headers["Origin"];
        if (origin != null && !(Uri.TryCreate(origin, UriKind.Absolute, out Uri originUri) && originUri.IsLoopback))
        {
            response.StatusCode = 403;
            response.Close();
            return;
        }
        // Echoes the accepted origin instead of a wildcard.
        if (origin != null)
            response.Headers.Add("Access-Control-Allow-Origin", origin);
        response.Headers.Add("Access-Control-Allow-Methods", "GET, POST, OPTIONS");
        response.Headers.Add("Access-Control-Allow-Headers", "*");

        // Preflights are answered before the path check, so OPTIONS on any path gets 204.
        if (context.Request.HttpMethod == "OPTIONS")
        {
            response.StatusCode = 204;
            response.Close();
            return;
        }

        if (context.Request.Url.AbsolutePath != "/befehl" ||
            context.Request.HttpMethod != "POST")
        {
            response.StatusCode = 404;
            response.Close();
            return;
        }

        try
        {
            // 👉 BODY LESEN
            string body;
            using (var reader = new StreamReader(
                context.Request.InputStream,
                context.Request.ContentEncoding))
            {
                body = reader.ReadToEnd();
            }

            // 👉 JSON PARSEN
            CommandRequest request =
                JsonConvert.DeserializeObject<CommandRequest>(body);

            // 👉 BEFEHL AUSFÜHREN
            string result = CommandDispatcher.ProcessCommand(request);

            // 👉 RESPONSE 
            byte[] buffer = Encoding.UTF8.GetBytes(result);

            // Status stays at the default 200 even when the text starts with "ERROR:", so clients
            // must read the body.
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = buffer.Length;
            response.OutputStream.Write(buffer, 0, buffer.Length);
        }
        catch (Exception ex)
        {
            // Only failures outside the dispatcher, such as malformed JSON, get status 500.
            byte[] buffer = Encoding.UTF8.GetBytes("ERROR: " + ex.Message);

            response.StatusCode = 500;
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = buffer.Length;
            response.OutputStream.Write(buffer, 0, buffer.Length);
        }
        finally
        {
            response.Close();
        }
    }
}
