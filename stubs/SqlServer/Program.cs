// SQL Server stand-in (TDS listener handing statements to MariaDB): entry point.
// Usage: SqlServer <port> [mariadbHost] [mariadbPort]   (set TDS_TRACE=1 to log each statement to stderr)
using System.Net;
using System.Net.Sockets;
using SqlServerStandIn;

if (args.Length < 1 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: SqlServer <port> [mariadbHost] [mariadbPort]");
    return 2;
}
string dbHost = args.Length > 1 ? args[1] : "127.0.0.1";
int dbPort = args.Length > 2 ? int.Parse(args[2]) : 3306;

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"listening on 127.0.0.1:{port}");

int spid = 50;
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    client.NoDelay = true;
    var session = new Session(client, dbHost, dbPort, Interlocked.Increment(ref spid));
    new Thread(session.Run) { IsBackground = true, Name = $"tds-{spid}" }.Start();
}
