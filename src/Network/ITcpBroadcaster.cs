/*
 * Contract for pushing captured packets out to connected local TCP clients.
 */
using DofusRetroSniffer.Network.Packets;

namespace DofusRetroSniffer.Network;

public interface ITcpBroadcaster
{
   void Start();
   void Broadcast(RawDofusPacket packet);
}
