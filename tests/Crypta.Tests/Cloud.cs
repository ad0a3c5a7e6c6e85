using System.Text.RegularExpressions;
using LandevikCloud;
using Microsoft.AspNetCore.Builder;
using Pelnevik.Cross;
using Pelnevik.Cross.WPF;

namespace Crypta.Tests;

/// <summary>
/// The Landevik Cloud stand-in on 127.0.0.1 with a free port and a temporary folder, with
/// LANDEVIK_CLOUD_URL pointing at it.
/// </summary>
sealed class Cloud : IDisposable
{
    public readonly string Folder = Directory.CreateTempSubdirectory("cloud").FullName;
    readonly WebApplication server;

    public Cloud()
    {
        server = CloudServer.Start(Folder, "http://127.0.0.1:0");
        Environment.SetEnvironmentVariable("LANDEVIK_CLOUD_URL", server.Urls.Single());
    }

    /// <summary>
    /// The code of the last mail sent to this address.
    /// </summary>
    public string Code(string address) =>
        Regex.Matches(File.ReadAllText(Path.Combine(Folder, "outbox.txt")), $"To: {Regex.Escape(address)}\n.*\nCode: (\\d+)").Last().Groups[1].Value;

    /// <summary>
    /// A confirmed account made as another device would, with the files given.
    /// </summary>
    public void Account(string address, string password, byte[] database = null)
    {
        Ui.Run(async () =>
        {
            await Client().PreRegister(address, password);
            await Client().ConfirmRegistration(address, Code(address));
            if (database != null)
                await Client(address, password).Upload("Crypta/Database.Crypta", database);
        });
    }

    public static GCloudSpaceService Client(string address, string password) => new(new GHttpFactory(), address, password);

    static GCloudSpaceService Client() => new(new GHttpFactory(), true);

    public byte[] Download(string address, string password)
    {
        byte[] data = null;
        Ui.Run(async () => data = await Client(address, password).Download("Crypta/Database.Crypta"));
        return data;
    }

    public void Dispose()
    {
        server.StopAsync().Wait();
        Environment.SetEnvironmentVariable("LANDEVIK_CLOUD_URL", null);
        Directory.Delete(Folder, true);
    }
}
