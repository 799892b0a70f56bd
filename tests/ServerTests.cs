/*
 * Runs the HTTP front end on a free loopback port and checks, over real requests, which requests
 * reach the dispatcher and what comes back. A background loop hands each incoming context to
 * Program.HandleRequest while the listener is listening.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;
using static Commands;

public class ServerTests
{
    [Fact]
    public async Task Server_answers_commands_as_text_and_only_on_post_befehl()
    {
        // Port 0 lets the system pick a free port. The probe is stopped at once so the HTTP
        // listener can take that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string url = "http://127.0.0.1:" + port + "/";
        using HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
                Program.HandleRequest(await listener.GetContextAsync());
        });
        using HttpClient client = new HttpClient();
        async Task<string> Post(string body) =>
            await (await client.PostAsync(url + "befehl", new StringContent(body))).Content.ReadAsStringAsync();

        // With the application cleared, base_createNew fails until connectToSolidWorks runs.
        SolidWorksWrapper.swApp = null;
        Assert.Equal("ERROR: Nicht mit SolidWorks verbunden", await Post("{\"method\":\"base_createNew\",\"param1\":\"1\"}"));
        Assert.Equal("Befehl ausgeführt", await Post("{\"method\":\"connectToSolidWorks\"}"));
        Assert.Equal("Teil1", await Post("{\"method\":\"base_createNew\",\"param1\":\"1\"}"));
        Assert.Equal("ERROR: Ungültige Anfrage", await Post("null"));
        // A preflight OPTIONS request gets 204. A GET request, or a POST to another path, gets
        // 404.
        Assert.Equal(HttpStatusCode.NoContent, (await client.SendAsync(new HttpRequestMessage(HttpMethod.Options, url + "befehl"))).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(url + "befehl")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsync(url + "anders", new StringContent("{}"))).StatusCode);

        // Only pages from this machine may send commands and read the answers.
        async Task<HttpResponseMessage> From(string origin)
        {
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url + "befehl") { Content = new StringContent("{\"method\":\"base_createNew\",\"param1\":\"1\"}") };
            message.Headers.Add("Origin", origin);
            return await client.SendAsync(message);
        }
        // The foreign origin is refused with 403 and makes no part. The localhost request makes
        // Teil2 after the earlier Teil1, not Teil3.
        Assert.Equal(HttpStatusCode.Forbidden, (await From("http://example.com")).StatusCode);
        Assert.Equal("http://localhost:3000", (await From("http://localhost:3000")).Headers.GetValues("Access-Control-Allow-Origin").Single());
        Assert.Equal("Teil2", Doc.GetTitle());
    }

    [Fact]
    public void Connecting_opens_the_application_for_new_documents()
    {
        Assert.Equal("Befehl ausgeführt", Cmd("connectToSolidWorks"));
        // The first part after connecting is Teil1, whatever documents other tests made before.
        Assert.Equal("Teil1", Cmd("base_createNew", "1"));
    }
}
