using DofusRetroSniffer.Network;
using DofusRetroSniffer.UI;
using DofusRetroSniffer.Utils;
using Microsoft.Extensions.DependencyInjection;

namespace DofusRetroSniffer.Extensions;

public static class ServiceProviderExtensions
{
   /// <summary>
   /// Joins the program's parts: the sniffer hands messages to the packet logger, which feeds the
   /// broadcaster and the viewer.
   /// </summary>
   public static ServiceProvider BuildSnifferServices(this SnifferConfig config) => new ServiceCollection()
      .AddSingleton(config)
      .AddSingleton<ITcpBroadcaster, TcpBroadcaster>()
      .AddSingleton<PacketViewerApp>()
      .AddSingleton<IPacketLogger, PacketLogger>()
      .AddSingleton<ISniffer, Sniffer>()
      .BuildServiceProvider();

   /// <summary>
   /// This returns the provider so startup calls can be chained. GetRequiredService throws if no
   /// ISniffer is registered.
   /// </summary>
   public static IServiceProvider StartSniffer(this IServiceProvider provider)
   {
      provider.GetRequiredService<ISniffer>().StartCapture();
      return provider;
   }

   public static IServiceProvider StopSniffer(this IServiceProvider provider)
   {
      provider.GetRequiredService<ISniffer>().StopCapture();
      return provider;
   }
}
