/*
 * Serves an account and file API over HTTP from one data folder: register, confirm, log in, change
 * or reset a password, delete an account, and upload or fetch files. Every handler runs inside
 * Store.Locked, which serialises calls under one lock and rewrites accounts.json after each call,
 * refused ones included. A missing body field raises KeyNotFoundException and becomes a 400. Calls
 * that need a login pass their Basic credentials through Authorized, which accepts only confirmed
 * accounts. Codes are six random digits, appended to outbox.txt and printed to the console.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace LandevikCloud;

/// <summary>
/// A stand-in for Landevik Cloud, which cannot be had: the accounts and one file store per account,
/// as shared/cloud-protocol.md gives them. Everything lives in the data folder: accounts.json, the
/// files, and outbox.txt, where the mail that the cloud would send is written instead.
/// </summary>
public static class CloudServer
{
    public static WebApplication Start(string folder, string url)
    {
        var store = new Store(folder);
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();

        app.MapPost("/account/register", (Dictionary<string, string> body) => store.Locked(() =>
        {
            if (store.Find(body, "username") is { Confirmed: true })
                return Refuse(409, "The address is already registered.");
            var account = store.Accounts[body["username"]] = new Account { Password = body["password"], Code = NewCode() };
            store.Mail(body["username"], "Confirm your Landevik Cloud account", account.Code);
            return Results.Ok();
        }));
        app.MapPost("/account/confirm", (Dictionary<string, string> body) => store.Locked(() =>
        {
            var account = store.Find(body, "username");
            if (account == null || account.Confirmed || account.Code != body.GetValueOrDefault("token"))
                return Refuse(400, "Wrong code.");
            account.Confirmed = true;
            account.Code = null;
            return Results.Ok();
        }));
        app.MapPost("/account/login", (HttpContext context) => store.Authorized(context, (name, account) => Results.Ok()));
        app.MapPost("/account/password", (HttpContext context, Dictionary<string, string> body) => store.Authorized(context, (name, account) =>
        {
            account.Password = body["password"];
            return Results.Ok();
        }));
        app.MapDelete("/account", (HttpContext context) => store.Authorized(context, (name, account) =>
        {
            store.Accounts.Remove(name);
            foreach (var path in account.Files.Keys)
                File.Delete(store.FilePath(name, path));
            return Results.Ok();
        }));
        app.MapPost("/account/reset", (Dictionary<string, string> body) => store.Locked(() =>
        {
            var account = store.Find(body, "username");
            if (account == null)
                return Refuse(404, "Unknown address.");
            account.Code = NewCode();
            store.Mail(body["username"], "Reset your Landevik Cloud password", account.Code);
            return Results.Ok();
        }));
        app.MapPost("/account/reset/confirm", (Dictionary<string, string> body) => store.Locked(() =>
        {
            var account = store.Find(body, "username");
            if (account?.Code == null || account.Code != body.GetValueOrDefault("token"))
                return Refuse(400, "Wrong code.");
            account.Password = body["password"];
            account.Confirmed = true;
            account.Code = null;
            return Results.Ok();
        }));
        app.MapPost("/files/{**path}", async (HttpContext context, string path) =>
        {
            var data = new MemoryStream();
            await context.Request.Body.CopyToAsync(data);
            return store.Authorized(context, (name, account) =>
            {
                File.WriteAllBytes(store.FilePath(name, path), data.ToArray());
                account.Files[path] = "\"" + (++store.LastETag).ToString("D10") + "\"";
                return Results.Ok();
            });
        });
        app.MapMethods("/files/{**path}", new[] { "GET", "HEAD" }, (HttpContext context, string path) => store.Authorized(context, (name, account) =>
        {
            if (!account.Files.TryGetValue(path, out var etag))
                return context.Request.Method == "HEAD" ? Results.Ok() : Refuse(404, "No such file.");
            context.Response.Headers.ETag = etag;
            return Results.Bytes(File.ReadAllBytes(store.FilePath(name, path)), "application/octet-stream");
        }));

        app.Start();
        return app;
    }

    static IResult Refuse(int status, string reason) => Results.Text(reason, statusCode: status);

    static string NewCode() => RandomNumberGenerator.GetInt32(1000000).ToString("000000");

    class Account
    {
        public string Password { get; set; }
        public bool Confirmed { get; set; }
        public string Code { get; set; }
        public Dictionary<string, string> Files { get; set; } = new();
    }

    /// <summary>
    /// The accounts, kept in accounts.json and written back after each call.
    /// </summary>
    class Store
    {
        readonly string folder;

        public Dictionary<string, Account> Accounts { get; set; } = new();
        public long LastETag { get; set; }

        public Store(string folder)
        {
            this.folder = Directory.CreateDirectory(folder).FullName;
            Directory.CreateDirectory(Path.Combine(folder, "files"));
            var file = Path.Combine(folder, "accounts.json");
            if (File.Exists(file))
            {
                var saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(file));
                (Accounts, LastETag) = (saved.Accounts, saved.LastETag);
            }
        }

        record Saved(Dictionary<string, Account> Accounts, long LastETag);

        public IResult Locked(Func<IResult> call)
        {
            lock (this)
            {
                IResult result;
                try
                {
                    result = call();
                }
                catch (KeyNotFoundException)
                {
                    result = Refuse(400, "A field is missing.");
                }
                File.WriteAllText(Path.Combine(folder, "accounts.json"), JsonSerializer.Serialize(new Saved(Accounts, LastETag)));
                return result;
            }
        }

        public Account Find(Dictionary<string, string> body, string field) => Accounts.GetValueOrDefault(body.GetValueOrDefault(field) ?? "");

        /// <summary>
        /// Runs the call for the account whose Basic credentials the request carries, else
        /// challenges.
        /// </summary>
        public IResult Authorized(HttpContext context, Func<string, Account, IResult> call) => Locked(() =>
        {
            var header = context.Request.Headers.Authorization.ToString();
            var pair = header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header[6..])).Split(':', 2) : null;
            if (pair?.Length == 2 && Accounts.TryGetValue(pair[0], out var account) && account.Confirmed && account.Password == pair[1])
                return call(pair[0], account);
            context.Response.Headers.WWWAuthenticate = "Basic realm=\"Landevik Cloud\"";
            return Results.Unauthorized();
        });

        public string FilePath(string name, string path) => Path.Combine(folder, "files", Uri.EscapeDataString(name + "/" + path));

        public void Mail(string address, string subject, string code)
        {
            var text = $"To: {address}\nSubject: {subject}\nCode: {code}\n\n";
            File.AppendAllText(Path.Combine(folder, "outbox.txt"), text);
            Console.Write(text);
        }
    }
}
