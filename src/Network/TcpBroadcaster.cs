using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using DofusRetroSniffer.Network.Packets;
using Serilog;

namespace DofusRetroSniffer.Network;

/// <summary>
/// TCP server on the loopback address and the configured broadcast port that streams captured
/// traffic to all connected clients as newline-delimited JSON.
/// Connections are accepted and written to in the background: the capture thread never
/// blocks waiting for a client. Each client has its own bounded queue: if a client falls behind,
/// it loses packets on its own (until the queue is full) rather than slowing down the sniffer.
/// </summary>
public sealed class TcpBroadcaster : ITcpBroadcaster, IDisposable
{
   /// <summary>
   /// Backlog limit per client, counted in serialized lines. Once 1000 lines are waiting, further
   /// packets are dropped for that client only.
   /// </summary>
   private const int ClientQueueCapacity = 1000;
   /// <summary>
   /// Bound to 127.0.0.1: only local clients are accepted.
   /// </summary>
   private readonly TcpListener _listener;
   private readonly int _port;

   private int _nextId; //thread safe counter
   private bool _disposed;
   private readonly ILogger _logger = Log.ForContext<TcpBroadcaster>();
   private readonly ConcurrentDictionary<int, ClientHandle> _clients = new();

   public TcpBroadcaster(SnifferConfig config)
   {
      _port = config.BroadcastPort;
      _listener = new TcpListener(IPAddress.Loopback, _port);
   }

   public void Start()
   {
      _listener.Start();
      _logger.Information("TCP broadcaster listening on port {Port}", _port);
      _ = Task.Run(() => AcceptLoop());
   }

   /// <summary>
   /// Serializes and sends the packet to all clients. TryAdd: if a client's queue is full
   /// (receiving too slowly), the packet isn't queued for it (it loses only its own data) and we
   /// keep going: blocking the capture thread would risk losing packets
   /// (buffer filling up → kernel dropping on its side).
   /// </summary>
   public void Broadcast(RawDofusPacket packet)
   {
      if (_clients.IsEmpty)
         return; //no client connected: no point paying the serialization cost
      // Keys are named explicitly, so the JSON fields keep these names. The date uses the
      // round-trip "o" format.
      string line = JsonSerializer.Serialize(
          new { IsIncoming = packet.IsIncoming, DateCaptured = packet.DateCaptured.ToString("o"), RawData = packet.RawData, SessionId = packet.SessionId, LocalPort = packet.LocalPort });
      //text encoded once per packet: no per-client re-encoding
      byte[] data = Encoding.UTF8.GetBytes(line + "\n");
      foreach ((int id, ClientHandle handle) in _clients)
      {
         // With no timeout, TryAdd returns false at once when the queue already holds
         // ClientQueueCapacity lines.
         try
         {
            if (!handle.Queue.TryAdd(data))
            {
               _logger.Warning("Client #{Id} : file d'envoi pleine (client trop lent) → paquet perdu pour lui uniquement", id);
            }
         }
         catch (InvalidOperationException)
         {
            //client removed meanwhile: its queue is completed, so it is skipped
         }
      }
   }

   private async Task AcceptLoop()
   {
      while (!_disposed)
      {
         TcpClient client;
         try
         {
            client = await _listener.AcceptTcpClientAsync();
            client.NoDelay = true; //no Nagle buffering: we want to see each line right away
            // Ids start at 1 and are never reused, so a late Remove for a gone client cannot evict
            // a newer one.
            int id = Interlocked.Increment(ref _nextId);
            var handle = new ClientHandle { Client = client, Queue = new BlockingCollection<byte[]>(ClientQueueCapacity) };
            //separate send task: a client that receives too slowly doesn't slow down this loop,
            //it drains its own queue on its own.
            _clients[id] = handle;
            // The handle is registered before the writer starts, so the writer's final Remove
            // always finds it.
            _ = Task.Run(() => WriterLoop(id, handle));
            _logger.Information("TCP client #{Id} connected on port {Port}", id, _port);
         }
         catch when (_disposed)
         {
            break; //listener stopped by Dispose: normal exit from the loop
         }
         catch (Exception e)
         {
            _logger.Warning(e, "Error accepting TCP client");
         }
      }
   }

   private sealed class ClientHandle
   {
      public required TcpClient Client;
      public required BlockingCollection<byte[]> Queue;
   }

   private void WriterLoop(int id, ClientHandle handle)
   {
      try
      {
         NetworkStream stream = handle.Client.GetStream();
         stream.WriteTimeout = 5000; //5 s without the client reading → we cut it off
         // This blocks while the queue is empty and ends only once CompleteAdding has been called.
         foreach (byte[] data in handle.Queue.GetConsumingEnumerable())
         {
            stream.Write(data);
         }
      }
      catch
      {
         //client disconnected / write timeout: we'll clean up below
      }
      finally { Remove(id); }
   }

   private void Remove(int id)
   {
      // TryRemove succeeds once per id, so this cleanup runs at most once. After Dispose has
      // cleared the map, the writer's own call does nothing.
      if (_clients.TryRemove(id, out ClientHandle? handle))
      {
         _logger.Debug("TCP client #{Id} disconnected", id);
         // Completing the queue ends the writer's consuming loop if it is still waiting.
         try { handle.Queue.CompleteAdding(); } catch { }
         try { handle.Client.Dispose(); } catch { } //the TcpClient owns the NetworkStream: the Dispose closes it
      }
   }

   public void Dispose()
   {
      // This is set before stopping the listener, so the accept failure that Stop causes is
      // treated as a normal exit.
      _disposed = true;
      _listener.Stop();
      foreach ((int _, ClientHandle handle) in _clients)
      {
         try { handle.Queue.CompleteAdding(); } catch { }
         try { handle.Client.Dispose(); } catch { }
      }
      _clients.Clear();
   }
}
