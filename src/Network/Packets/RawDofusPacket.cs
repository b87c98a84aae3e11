namespace DofusRetroSniffer.Network.Packets;

/// <summary>
/// A message annotated with its capture context: direction (received from the server vs sent by
/// the client), capture date/time, payload as a string, and session id and local port of the
/// captured connection. No logic inside: just readable, serializable data.
/// </summary>
public readonly record struct RawDofusPacket(bool IsIncoming, DateTime DateCaptured, string RawData,
                                            int SessionId = 0, ushort LocalPort = 0);
