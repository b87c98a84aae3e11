using System.Runtime.InteropServices;
using System.Text;
using DofusRetroSniffer.Network.Packets;
using DofusRetroSniffer.Utils;
using PacketDotNet;
using SharpPcap;
using SharpPcap.LibPcap;

namespace DofusRetroSniffer;

/// <summary>
/// Captures the game's TCP traffic with libpcap, cuts it into protocol messages and hands each one
/// to the packet logger. Packets arrive on SharpPcap's own capture thread, the only one that
/// touches the connection state below.
/// </summary>
public sealed class Sniffer : ISniffer
{
   private readonly SnifferConfig _config;
   private readonly IPacketLogger _packetLogger;
   /// <summary>
   /// Session id of each open connection, keyed by its local port.
   /// </summary>
   private readonly Dictionary<ushort, int> _sessions = new();
   /// <summary>
   /// Bytes of a message not yet complete, per local port and direction.
   /// </summary>
   private readonly Dictionary<(ushort LocalPort, bool IsIncoming), List<byte>> _buffers = new();
   /// <summary>
   /// Directions of open connections that have sent their FIN.
   /// </summary>
   private readonly HashSet<(ushort LocalPort, bool IsIncoming)> _finished = new();
   private int _lastSessionId;
   private LibPcapLiveDevice? _device;

   public Sniffer(SnifferConfig config, IPacketLogger packetLogger)
   {
      _config = config;
      _packetLogger = packetLogger;
   }

   public void StartCapture()
   {
      _device = LibPcapLiveDeviceList.Instance.FirstOrDefault(
                   d => d.Addresses.Any(a => a.Addr?.ipAddress?.ToString() == _config.LocalIp))
                ?? throw new InvalidOperationException($"No capture device holds the address {_config.LocalIp}");
      _device.OnPacketArrival += OnPacketArrival;
      _device.Open(new DeviceConfiguration { Mode = DeviceModes.None, ReadTimeout = 100 });
      // The proxy, when set, stands between the client and the servers: its traffic is captured too.
      IEnumerable<string> peers = _config.ProxyIp is null ? _config.Servers : _config.Servers.Append(_config.ProxyIp);
      _device.Filter = $"tcp port {_config.GamePort} and host {_config.LocalIp} and ({string.Join(" or ", peers.Select(ip => $"host {ip}"))})";
      _device.StartCapture();
   }

   public void StopCapture()
   {
      _device?.StopCapture();
      _device?.Close();
   }

   private void OnPacketArrival(object sender, PacketCapture e)
   {
      RawCapture raw = e.GetPacket();
      var tcp = raw.GetPacket().Extract<TcpPacket>();
      if (tcp is null)
         return;
      // On loopback both ends share one address, so the direction comes from the game port's side.
      bool isIncoming = tcp.SourcePort == _config.GamePort;
      ushort localPort = isIncoming ? tcp.DestinationPort : tcp.SourcePort;

      if (tcp.PayloadData is { Length: > 0 } payload)
      {
         // A connection gets its id with its first payload, so the bare ACKs that close it don't
         // open a new session.
         if (!_sessions.TryGetValue(localPort, out int sessionId))
            _sessions[localPort] = sessionId = ++_lastSessionId;
         if (!_buffers.TryGetValue((localPort, isIncoming), out List<byte>? buffer))
            _buffers[(localPort, isIncoming)] = buffer = new List<byte>();
         buffer.AddRange(payload);

         // Every message ends with a zero byte; the client's also have a '\n' just before it.
         int end;
         while ((end = buffer.IndexOf(0)) >= 0)
         {
            int length = !isIncoming && end > 0 && buffer[end - 1] == '\n' ? end - 1 : end;
            string text = Encoding.UTF8.GetString(CollectionsMarshal.AsSpan(buffer)[..length]);
            buffer.RemoveRange(0, end + 1);
            _packetLogger.Write(new RawDofusPacket(isIncoming, raw.Timeval.Date.ToLocalTime(), text, sessionId, localPort));
         }
      }

      // A FIN ends one direction only: the connection is forgotten once both have ended, or on a reset.
      if (tcp.Finished)
         _finished.Add((localPort, isIncoming));
      if (tcp.Reset || (_finished.Contains((localPort, true)) && _finished.Contains((localPort, false))))
      {
         _sessions.Remove(localPort);
         _buffers.Remove((localPort, true));
         _buffers.Remove((localPort, false));
         _finished.Remove((localPort, true));
         _finished.Remove((localPort, false));
      }
   }
}
