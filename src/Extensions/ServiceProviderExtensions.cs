using Microsoft.Extensions.DependencyInjection;

namespace DofusRetroSniffer.Extensions;

public static class ServiceProviderExtensions
{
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
