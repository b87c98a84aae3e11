/*
 * Sends each captured packet to a TCP broadcaster on the caller's thread, then queues a
 * thread-pool task that adds it to the viewer, so UI work never delays capture.
 */
using System.Threading.Tasks;
using DofusRetroSniffer.Network;
using DofusRetroSniffer.Network.Packets;
using DofusRetroSniffer.UI;

namespace DofusRetroSniffer.Utils
{
    public sealed class PacketLogger : IPacketLogger
    {
        public const string Incoming = "INCOMING";
        public const string Outgoing = "OUTGOING";

        private readonly PacketViewerApp _viewer;
        private readonly ITcpBroadcaster _broadcaster;

        public PacketLogger(PacketViewerApp viewer, ITcpBroadcaster broadcaster)
        {
            _viewer = viewer;
            _broadcaster = broadcaster;
        }

        public void Write(RawDofusPacket rawDofusPacket)
        {
            // Runs before the viewer task is queued, so if Broadcast throws, the packet never
            // reaches the viewer.
            _broadcaster.Broadcast(rawDofusPacket);
            // The task is discarded and not awaited, so packets can reach the viewer out of order.
            _ = Task.Run(() =>
            {
                try
                {
                    // Do not block packet processing on UI writes.
                    _viewer.AddPacket(rawDofusPacket);
                }
                catch
                {
                    // Ignore viewer disposal or Terminal.Gui lifecycle races.
                }
            });
        }
    }
}
