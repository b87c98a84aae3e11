using System.Collections.Generic;

namespace DofusRetroSniffer
{
    /// <summary>
    /// Servers, GamePort and LocalIp are required and must be set when the object is created.
    /// BroadcastPort falls back to 9999, and ProxyIp stays null when not given.
    /// </summary>
    public sealed class SnifferConfig
    {
        /// <summary>
        /// Adresse(s) IP des serveurs Dofus.
        /// </summary>
        public required IReadOnlyList<string> Servers { get; init; }

        /// <summary>
        /// Port TCP du serveur de jeu (à écouter côté pcap).
        /// </summary>
        public required ushort GamePort { get; init; }

        /// <summary>
        /// Port TCP de diffusion.
        /// </summary>
        public int BroadcastPort { get; init; } = 9999;

        /// <summary>
        /// IP de l'interface réseau locale à capturer.
        /// </summary>
        public required string LocalIp { get; init; }

        /// <summary>
        /// Optionnel : IP du proxy à filtrer.
        /// </summary>
        public string? ProxyIp { get; init; }
    }
}
