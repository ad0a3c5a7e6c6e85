/*
 * Makes HTTP calls for account registration, login, password changes and removal, and for uploads,
 * downloads and ETag lookups of files under the files path. Every call builds a fresh HTTP service
 * with its content type and, when the service holds a username, its credentials. Account calls
 * with fields send them as a JSON object, while file calls send raw bytes. The base address is
 * read from an environment variable on each call and falls back to a local default.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Pelnevik.Cross
{
    /// <summary>
    /// Client of Landevik Cloud: the account calls and one file store per account. The address comes
    /// from LANDEVIK_CLOUD_URL, else the local default.
    /// </summary>
    public class GCloudSpaceService
    {
        /// <summary>
        /// Used when the environment variable is unset or empty.
        /// </summary>
        private const string DefaultUrl = "http://localhost:5080/";
        private const string JsonType = "application/json";
        private const string FileType = "application/octet-stream";

        private readonly IHttpFactory httpFactory;
        private readonly string username;
        private readonly string password;

        public GCloudSpaceService(IHttpFactory httpFactory, string username, string password)
        {
            this.httpFactory = httpFactory;
            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// Sends no credentials: for the account calls made before a login.
        /// </summary>
        public GCloudSpaceService(IHttpFactory httpFactory, bool anonymous)
        {
            // Username stays null, so Http adds no credentials to any call.
            this.httpFactory = httpFactory;
        }

        public Task Login()
        {
            // Login sends an empty JSON-typed body, so the call carries only the credentials that
            // Http sets.
            return Http(JsonType).Upload(Url("account/login"), new byte[0]);
        }

        public Task PreRegister(string username, string password)
        {
            return Post("account/register", ("username", username), ("password", password));
        }

        public Task ConfirmRegistration(string username, string token)
        {
            return Post("account/confirm", ("username", username), ("token", token));
        }

        public Task ChangePassword(string password)
        {
            return Post("account/password", ("password", password));
        }

        public Task Unregister(string username, string password)
        {
            var http = Http(JsonType);
            // Removal uses the username and password given here, set after any credentials the
            // service already holds.
            http.SetCredential(username, password);
            return http.Delete(Url("account"));
        }

        public Task PreResetPassword(string username)
        {
            return Post("account/reset", ("username", username));
        }

        public Task ConfirmResetPassword(string username, string password, string token)
        {
            return Post("account/reset/confirm", ("username", username), ("password", password), ("token", token));
        }

        public Task Upload(string path, byte[] data)
        {
            return Http(FileType).Upload(Url("files/" + path), data);
        }

        /// <summary>
        /// Throws when the cloud holds no such file.
        /// </summary>
        public Task<byte[]> Download(string path)
        {
            return Http(FileType).Download(Url("files/" + path));
        }

        /// <summary>
        /// Empty when the cloud holds no such file.
        /// </summary>
        public Task<string> GetETag(string path)
        {
            return Http(FileType).GetETag(Url("files/" + path));
        }

        private Task Post(string path, params (string Name, string Value)[] fields)
        {
            // The dictionary serializes as one JSON object, such as {"username":"a","token":"b"};
            // a repeated name keeps its last value.
            var body = new Dictionary<string, string>();
            foreach (var (name, value) in fields)
            {
                body[name] = value;
            }
            return Http(JsonType).Upload(Url(path), JsonSerializer.SerializeToUtf8Bytes(body));
        }

        private IHttpService Http(string contentType)
        {
            // A new service per call keeps each call's content type and credentials apart.
            var http = httpFactory.CreateHttpService();
            http.SetContentType(contentType);
            if (username != null)
            {
                http.SetCredential(username, password);
            }
            return http;
        }

        private static string Url(string path)
        {
            var url = Environment.GetEnvironmentVariable("LANDEVIK_CLOUD_URL");
            if (string.IsNullOrEmpty(url))
            {
                url = DefaultUrl;
            }
            // Trimming the base's trailing slashes before adding one gives exactly one slash,
            // whether or not the base ends with one. A path such as files/x is then appended as it
            // is.
            return url.TrimEnd('/') + "/" + path;
        }
    }
}
