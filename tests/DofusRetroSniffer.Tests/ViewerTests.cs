using DofusRetroSniffer.Network;
using DofusRetroSniffer.Network.Packets;
using DofusRetroSniffer.UI;
using DofusRetroSniffer.Utils;
using Terminal.Gui;
using Xunit;

namespace DofusRetroSniffer.Tests;

public class ViewerTests
{
   private static string Screen(FakeDriver driver) =>
      string.Join("\n", Enumerable.Range(0, driver.Rows).Select(row =>
         string.Concat(Enumerable.Range(0, driver.Cols).Select(col => (char)driver.Contents[row, col, 0]))));

   [Fact]
   public void ShowsLoggedPacketsTogglesAutoScrollAndQuits()
   {
      // Earlier tests' never-run viewers hand their packets on through pool tasks: those must be
      // done before a main loop exists, or they would run on it against a viewer with no table.
      Thread.Sleep(500);
      // Run() calls Application.Init() itself; initialized here first, it keeps the fake driver.
      var driver = new FakeDriver();
      Application.Init(driver);
      var viewer = new PacketViewerApp();
      // Never started: with no client connected, Broadcast does nothing.
      var logger = new PacketLogger(viewer, new TcpBroadcaster(TestNetwork.LoopbackConfig()));
      string? shown = null, toggled = null;
      int iterations = 0;
      Application.Iteration += () =>
      {
         iterations++;
         if (iterations == 1)
         {
            logger.Write(new RawDofusPacket(true, DateTime.Now, "GAS1", 1, 1234));
            logger.Write(new RawDofusPacket(false, DateTime.Now, "cC+i", 1, 1234));
         }
         else if (shown is null && Screen(driver).Contains("Packets: 2"))
         {
            shown = Screen(driver);
            driver.SendKeys(' ', ConsoleKey.Spacebar, false, false, false);
         }
         else if (shown is not null && toggled is null)
         {
            toggled = Screen(driver);
            driver.SendKeys('q', ConsoleKey.Q, false, false, true); // Ctrl+Q
         }
         else if (iterations > 500)
            Application.RequestStop();
         Thread.Sleep(10);
      };

      viewer.Run();

      Assert.Matches(@"<---\s*│GameActionsStart\s*│GAS1", shown);
      Assert.Matches(@"--->\s*│ChatRequestSubscribeChannelAdd\s*│cC\+i", shown);
      Assert.Contains("Auto-scroll: ON", shown);
      Assert.Contains("Packets: 2 | Auto-scroll: OFF", toggled);
      Assert.Null(Application.Top); // Ctrl+Q ended Run, which shut the application down
   }
}
