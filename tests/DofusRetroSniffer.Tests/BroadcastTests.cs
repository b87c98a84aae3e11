using System.Net.Sockets;
using DofusRetroSniffer.Network;
using DofusRetroSniffer.Network.Packets;
using DofusRetroSniffer.UI;
using DofusRetroSniffer.Utils;
using Xunit;

namespace DofusRetroSniffer.Tests;

public class BroadcastTests
{
   [Fact]
   public async Task WrittenPacketReachesClientAsOneJsonLine()
   {
      SnifferConfig config = TestNetwork.LoopbackConfig();
      using var broadcaster = new TcpBroadcaster(config);
      broadcaster.Start();
      var logger = new PacketLogger(new PacketViewerApp(), broadcaster);
      using var client = new TcpClient("127.0.0.1", config.BroadcastPort);
      var reader = new StreamReader(client.GetStream());
      var date = new DateTime(2026, 12, 13, 9, 30, 15, 123, DateTimeKind.Utc).AddTicks(4567);

      var json = await TestNetwork.WriteUntilRead(logger, reader, new RawDofusPacket(true, date, "GAS1|é", 7, 4321));

      Assert.True(json.GetProperty("IsIncoming").GetBoolean());
      Assert.Equal(date.ToString("o"), json.GetProperty("DateCaptured").GetString());
      Assert.Equal("GAS1|é", json.GetProperty("RawData").GetString());
      Assert.Equal(7, json.GetProperty("SessionId").GetInt32());
      Assert.Equal(4321, json.GetProperty("LocalPort").GetInt32());
   }

   [Fact]
   public async Task ClientsLeavingDuringBroadcastsDoNotStopThem()
   {
      SnifferConfig config = TestNetwork.LoopbackConfig();
      using var broadcaster = new TcpBroadcaster(config);
      broadcaster.Start();
      // Clients keep connecting and resetting: each one's writer fails and completes its queue
      // while the broadcasts go on.
      Task leaving = Task.Run(() =>
      {
         for (int round = 0; round < 100; round++)
         {
            var clients = Enumerable.Range(0, 10).Select(_ => new TcpClient("127.0.0.1", config.BroadcastPort)).ToList();
            foreach (TcpClient client in clients)
            {
               client.GetStream().ReadByte(); // its writer is running
               client.LingerState = new LingerOption(true, 0);
               client.Close();
            }
         }
      });
      while (!leaving.IsCompleted)
         broadcaster.Broadcast(new RawDofusPacket(true, DateTime.Now, "GAS1"));
      await leaving;
   }
}
