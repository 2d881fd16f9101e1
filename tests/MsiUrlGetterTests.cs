/*
 * Checks that MsiUrlGetter.GetMsiUrl returns the download_url string of a JSON object body, and an
 * empty string for any other body. Each case serves its canned body once from a local
 * HttpListener.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace WebInstaller.Tests;

public class MsiUrlGetterTests
{
    [Fact]
    public void GetMsiUrlReturnsDownloadUrlOfJsonObject()
    {
        Assert.Equal("https://installer.test/package.msi",
            GetMsiUrlFromBody("{\"version\":\"1.2\",\"download_url\":\"https://installer.test/package.msi\"}"));
    }

    [Fact]
    public void GetMsiUrlReturnsEmptyWhenBodyHoldsNoDownloadUrl()
    {
        // An array, a different key, a non-string value and non-JSON text each yield an empty
        // string.
        Assert.Equal("", GetMsiUrlFromBody("[\"https://installer.test/package.msi\"]"));
        Assert.Equal("", GetMsiUrlFromBody("{\"url\":\"https://installer.test/package.msi\"}"));
        Assert.Equal("", GetMsiUrlFromBody("{\"download_url\":12}"));
        Assert.Equal("", GetMsiUrlFromBody("not json"));
    }

    private static string GetMsiUrlFromBody(string body)
    {
        // Port 0 makes the OS pick a free loopback port, which is released so HttpListener can
        // bind it.
        var portFinder = new TcpListener(IPAddress.Loopback, 0);
        portFinder.Start();
        int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
        portFinder.Stop();

        string url = $"http://127.0.0.1:{port}/";
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        try
        {
            // GetContext blocks until a request arrives, so serving runs on another thread while
            // GetMsiUrl sends the request from this one.
            Task serve = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            });
            string downloadUrl = MsiUrlGetter.GetMsiUrl(url);
            // Waiting rethrows any server-side exception and lets the response finish before the
            // listener closes.
            serve.Wait();
            return downloadUrl;
        }
        finally
        {
            // The listener is closed on every path, including when GetMsiUrl throws.
            listener.Close();
        }
    }
}
