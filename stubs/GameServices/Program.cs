// Stand-in for the game's web services (not the real servers): starts GameServicesServer on 127.0.0.1 at the port given first on the command line (default 5080).
using GameServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

var app = GameServicesServer.Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
System.Console.WriteLine($"Game services stand-in listening on {string.Join(", ", app.Urls)}");
app.WaitForShutdown();
