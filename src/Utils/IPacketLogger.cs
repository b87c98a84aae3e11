/*
 * Single-method sink that receives captured messages as RawDofusPacket records.
 */
using DofusRetroSniffer.Network.Packets;

namespace DofusRetroSniffer.Utils;

public interface IPacketLogger
{
   void Write(RawDofusPacket rawDofusPacket);
}
