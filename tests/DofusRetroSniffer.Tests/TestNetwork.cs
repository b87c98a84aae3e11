using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using DofusRetroSniffer.Network.Packets;
using DofusRetroSniffer.Utils;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DofusRetroSniffer.Tests;

/// <summary>
/// Loopback helpers shared by the tests. Tests run one at a time: the viewer uses Terminal.Gui's
/// static Application.
/// </summary>
internal static class TestNetwork
{
   public static ushort FreePort()
   {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      ushort port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
   }

   public static SnifferConfig LoopbackConfig() => new()
   {
      Servers = ["127.0.0.1"],
      GamePort = FreePort(),
      LocalIp = "127.0.0.1",
      BroadcastPort = FreePort()
   };

   /// <summary>
   /// Packets written before the broadcaster has registered a client are not sent to it, so the
   /// packet is written until its line arrives. Later copies may follow it on the stream.
   /// </summary>
   public static async Task<JsonElement> WriteUntilRead(IPacketLogger logger, StreamReader reader, RawDofusPacket packet)
   {
      Task<JsonElement> read = ReadJsonLine(reader);
      while (!read.IsCompleted)
      {
         logger.Write(packet);
         await Task.Delay(50);
      }
      return await read;
   }

   public static async Task<JsonElement> ReadJsonLine(StreamReader reader)
   {
      using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
      string line = await reader.ReadLineAsync(timeout.Token) ?? throw new EndOfStreamException();
      return JsonDocument.Parse(line).RootElement;
   }
}
