using DofusRetroSniffer.Protocol;
using Xunit;

namespace DofusRetroSniffer.Tests;

public class ProtocolTests
{
   [Fact]
   public void LongerCodeWinsAndDirectionPicksTheTable()
   {
      Assert.Equal("GameActionsStart", DofusProtocol.Decode("GAS1", true));
      Assert.Equal("GameActions", DofusProtocol.Decode("GA0;1", true));
      Assert.Equal("GameAskDisablePVPMode", DofusProtocol.Decode("GP*", false));
      Assert.Equal("GameEnabledPVPMode", DofusProtocol.Decode("GP1", false));
      Assert.Equal("ChatSubscribeChannelAdd", DofusProtocol.Decode("cC+i", true));
      Assert.Equal("ChatRequestSubscribeChannelAdd", DofusProtocol.Decode("cC+i", false));
   }

   [Fact]
   public void CaseMattersAndUnlistedDataIsUnknown()
   {
      Assert.Equal("GameEffect", DofusProtocol.Decode("GIE1", true));
      Assert.Equal("GameClearAllEffect", DofusProtocol.Decode("GIe", true));
      Assert.Equal("Unknown", DofusProtocol.Decode("", true));
      Assert.Equal("Unknown", DofusProtocol.Decode("zz", true));
      // The client table has no single-letter codes: "p" is AksPong only when it comes in.
      Assert.Equal("Unknown", DofusProtocol.Decode("p", false));
   }
}
