// Stand-in for SQL Server: starts the TDS listener on 127.0.0.1 with a fresh SQLite database.
// Usage: dotnet run --project stubs/SqlServerStandIn [PORT]   (0 picks a free port)
using SqlServerStandIn;

using StandInServer server = new StandInServer(args.Length > 0 ? int.Parse(args[0]) : 1433);
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1,{server.Port}");
await Task.Delay(Timeout.Infinite);
