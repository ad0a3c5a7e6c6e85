// A stand-in for Landevik Cloud, which cannot be had: start it with its data folder and its address,
// e.g. dotnet run --project stubs/LandevikCloud -- ./cloud-data http://127.0.0.1:5080
if (args.Length != 2)
{
    Console.Error.WriteLine("usage: LandevikCloud <data folder> <address, e.g. http://127.0.0.1:5080>");
    return 2;
}
var server = LandevikCloud.CloudServer.Start(args[0], args[1]);
Console.WriteLine("Landevik Cloud stand-in on " + args[1] + ", data in " + Path.GetFullPath(args[0]));
server.WaitForShutdown();
return 0;
