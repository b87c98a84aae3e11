using System.Text.Json;
using DofusRetroSniffer;
using DofusRetroSniffer.Extensions;
using DofusRetroSniffer.Network;
using DofusRetroSniffer.UI;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

// A settings file without one of SnifferConfig's required members fails here, naming it.
var config = JsonSerializer.Deserialize<SnifferConfig>(
   File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")))!;

// The terminal belongs to the viewer, so log lines go to a file beside the program.
Log.Logger = new LoggerConfiguration()
   .WriteTo.File(Path.Combine(AppContext.BaseDirectory, "sniffer.log"))
   .CreateLogger();

using (ServiceProvider provider = config.BuildSnifferServices())
{
   provider.GetRequiredService<ITcpBroadcaster>().Start();
   provider.StartSniffer();
   provider.GetRequiredService<PacketViewerApp>().Run(); // blocks until Ctrl+Q
   provider.StopSniffer();
}

Log.CloseAndFlush();
