// Starts the server stand-in on its own: `dotnet run --project stubs/Server [PORT]` (default 5080).
using System;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        var server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : 5080);
        Console.WriteLine("game server stand-in on " + server.url);
        Thread.Sleep(Timeout.Infinite);
    }
}
