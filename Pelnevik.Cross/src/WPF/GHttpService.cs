/*
 * Performs HTTP download, upload, delete and ETag lookup, each on a new WebClient built from the
 * credentials and content type stored in this instance. The setters only change those fields, so
 * they affect requests started after them. Content type defaults to JSON.
 */
using System.Net;
using System.Threading.Tasks;

namespace Pelnevik.Cross.WPF
{
    public class GHttpService : IHttpService, IService
    {
        private string username;
        private string password;
        private string contentType = "application/json";

        public void SetCredential(string username, string password)
        {
            this.username = username;
            this.password = password;
        }

        public async Task<byte[]> Download(string url)
        {
            using (var client = CreateWebClient())
            {
                return await client.DownloadDataTaskAsync(url);
            }
        }

        public async Task<byte[]> Upload(string url, byte[] data)
        {
            using (var client = CreateWebClient())
            {
                return await client.UploadDataTaskAsync(url, data);
            }
        }

        public async Task<byte[]> Delete(string url)
        {
            using (var client = CreateWebClient())
            {
                // DELETE is sent through UploadData with an empty body, since WebClient has no
                // delete method.
                return await client.UploadDataTaskAsync(url, "DELETE", new byte[0]);
            }
        }

        public void SetContentType(string contentType)
        {
            this.contentType = contentType;
        }

        private MyWebClient CreateWebClient()
        {
            var client = new MyWebClient();
            client.UseDefaultCredentials = true;
            client.Credentials = new NetworkCredential(username, password);
            // The header is set on every client, downloads included, from the field's value when
            // the client is created.
            client.Headers[HttpRequestHeader.ContentType] = contentType;
            return client;
        }

        public async Task<string> GetETag(string url)
        {
            using (var client = CreateWebClient())
            {
                // Turns the GET that DownloadData issues into a HEAD, so only headers are fetched;
                // a missing ETag header yields an empty string.
                client.HeadOnly = true;
                await client.DownloadDataTaskAsync(url);
                return client.ResponseHeaders["ETag"] ?? "";
            }
        }

        private class MyWebClient : WebClient
        {
            public bool HeadOnly { get; set; }

            protected override WebRequest GetWebRequest(System.Uri address)
            {
                WebRequest req = base.GetWebRequest(address);
                // Only GET is rewritten, so uploads on a client with HeadOnly set keep their
                // method.
                if (HeadOnly && req.Method == "GET")
                {
                    req.Method = "HEAD";
                }
                return req;
            }
        }
    }
}
