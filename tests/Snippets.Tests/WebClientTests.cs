/*
 * Tests the web API client against a loopback HTTP listener that answers one request, and checks
 * how JSON answers are parsed. Send starts the listener on a free port, lets a background thread
 * answer with the given status, cache header and body, and records what the server received in
 * _received. Each test then checks the returned reply or the thrown exception. The settings test
 * writes to the shared store from the fixture, and the last two tests call ResponseParser.Parse
 * directly on JSON strings.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Snippets.Core.Utils;
using Snippets.Storage;
using Snippets.Sync;
using Xunit;

/// <summary>
/// Joining the "store" collection gives the test the shared StoreFixture, and xUnit does not run
/// tests in the same collection in parallel.
/// </summary>
[Collection("store")]
public class WebClientTests
{
    private readonly StoreFixture _fixture;
    /// <summary>
    /// Written by the server thread and read by the test only after Send returns, once the thread
    /// has been joined.
    /// </summary>
    private string _received;

    public WebClientTests(StoreFixture fixture)
    {
        _fixture = fixture;
    }

    private static int FreePort()
    {
        // Port 0 makes the OS pick a free port; the probe is stopped again so HttpListener can
        // bind that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// Answers one request on a loopback listener and sends it through the client; the request as
    /// the listener saw it is kept in _received.
    /// </summary>
    private HttpReply Send(WebApiClient client, int status, string contentType, string body, string cacheSeconds = null)
    {
        string prefix = "http://127.0.0.1:" + FreePort() + "/";
        using (HttpListener listener = new HttpListener()) {
            listener.Prefixes.Add(prefix);
            listener.Start();
            Thread server = new Thread(() => {
                // GetContext blocks until the first request arrives, so this thread answers
                // exactly one request.
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                // Holds the method, Authorization header and body joined by spaces; a POST with
                // token "signed" and body "a=1" gives "POST signed a=1".
                _received = request.HttpMethod + " " + request.Headers[Constants.Api.HttpAuthorizationHeader] + " " + new StreamReader(request.InputStream).ReadToEnd();
                context.Response.StatusCode = status;
                if (cacheSeconds != null) {
                    context.Response.AddHeader(Constants.Api.HttpCacheHeader, cacheSeconds);
                }
                // With a null body the response carries no content type and no content, as the 304
                // test needs.
                if (body != null) {
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.ContentType = contentType;
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                context.Response.Close();
            });
            server.Start();
            try {
                return client.Send(new Uri(prefix + "items"), HttpMethod.POST, "a=1", "signed");
            }
            finally {
                // Runs even when client.Send throws, and waits up to 5 seconds so the server
                // thread has written _received before any assertion reads it.
                server.Join(5000);
            }
        }
    }

    [Fact]
    public void OkAnswerGivesTheBodyAndTheIdleTimeout()
    {
        string body = "{\"ContentType\":\"ok\",\"Items\":[]}";
        HttpReply answer = Send(new WebApiClient(), 200, "application/json; charset=utf-8", body, "3600");
        Assert.Equal("POST signed a=1", _received);
        Assert.Equal(body, answer.GetBody());
        // The cache header value "3600", read as seconds, gives an idle timeout of one hour.
        Assert.Equal(TimeSpan.FromHours(1), answer.GetIdleTimeout());
    }

    [Fact]
    public void NotModifiedAnswerIsReportedWithItsStatus()
    {
        HttpApiException ex = Assert.Throws<HttpApiException>(() => Send(new WebApiClient(), 304, null, null));
        Assert.Equal(HttpStatusCode.NotModified, ex.GetHttpStatus());
    }

    [Fact]
    public void NotAuthenticatedErrorGivesItsCodeAndClearsTheStoredToken()
    {
        ISettingsAccessor settings = _fixture.Store.Settings;
        // The client below is built from these settings; after error code 1401 the token is
        // expected to be cleared to an empty string.
        settings.Sync_AccessToken = "token&secret";
        string body = "{\"ContentType\":\"error\",\"Error\":{\"ErrorCode\":1401,\"ErrorMessage\":\"Token expired\"}}";
        ApiErrorException ex = Assert.Throws<ApiErrorException>(() => Send(new WebApiClient(settings), 401, "application/json; charset=utf-8", body));
        Assert.Equal(ApiErrorEnum.NotAuthenticated, ex.GetApiErrorCode());
        Assert.Equal(HttpStatusCode.Unauthorized, ex.GetStatusCode());
        Assert.Equal("Token expired", ex.GetDetail());
        Assert.Equal(string.Empty, settings.Sync_AccessToken);
    }

    [Fact]
    public void PlainTextErrorIsReportedWithItsText()
    {
        HttpApiException ex = Assert.Throws<HttpApiException>(() => Send(new WebApiClient(), 500, "text/plain; charset=utf-8", "Service down"));
        Assert.Equal("Service down", ex.Message);
        Assert.Equal(HttpStatusCode.InternalServerError, ex.GetHttpStatus());
    }

    [Fact]
    public void UnreachableServerGivesSyncException()
    {
        // Nothing listens on this port, so the connection fails and the client reports it as a
        // SyncException.
        Uri uri = new Uri("http://127.0.0.1:" + FreePort() + "/items");
        Assert.Throws<SyncException>(() => new WebApiClient().Send(uri, HttpMethod.GET, null));
    }

    [Fact]
    public void ItemsAnswerIsReadIntoContracts()
    {
        string json = "{\"ContentType\":\"ok\",\"Items\":[{\"Key\":\"k1\",\"Name\":\"Work\",\"Type\":1,\"Index\":4,\"ParentKey\":\"p1\"}]}";
        ItemsResponse<SidebarItemContract> items = Assert.IsType<ItemsResponse<SidebarItemContract>>(ResponseParser.Parse<SidebarItemContract>(json));
        SidebarItem item = Assert.Single(items.GetItems()).ConstructEntity();
        Assert.Equal("k1", item.Key);
        Assert.Equal("Work", item.Name);
        Assert.Equal((SidebarItemTypeEnum)1, item.Type);
        Assert.Equal(4, item.Index);
        // The JSON field ParentKey ends up in the entity's ParentToSetKey.
        Assert.Equal("p1", item.ParentToSetKey);
    }

    [Fact]
    public void UnknownErrorCodeIsReadAsUnknown()
    {
        string json = "{\"ContentType\":\"error\",\"Error\":{\"ErrorCode\":1999,\"ErrorMessage\":\"No such item\"}}";
        ApiErrorResponse error = Assert.IsType<ApiErrorResponse>(ResponseParser.Parse<string>(json));
        // Error code 1999 has no matching ApiErrorEnum value, so it is read as Unknown while its
        // message is kept.
        Assert.Equal(ApiErrorEnum.Unknown, error.ErrorCode());
        Assert.Equal("No such item", error.ErrorMessage());
    }
}
