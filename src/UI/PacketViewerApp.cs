/*
 * Shows captured packets in a full-screen Terminal.Gui table, one row per packet, with a status
 * bar underneath. Run builds the window, wires up the keys and then blocks in the UI main loop.
 * AddPacket posts each packet onto that loop, decodes it, and appends a row to the shared
 * DataTable. GetRowColor reads the direction arrow back from that row to pick a color. AddPacket
 * does nothing until Run has initialized the application.
 */
using System.Data;
using Terminal.Gui;
using DofusRetroSniffer.Network.Packets;
using DofusRetroSniffer.Protocol;

namespace DofusRetroSniffer.UI;

public sealed class PacketViewerApp
{
    /// <summary>
    /// Run sizes columns by index 0–2, and GetRowColor reads "Dir" by name, so renaming or
    /// reordering columns breaks both.
    /// </summary>
    private readonly DataTable _dataTable;
    /// <summary>
    /// Assigned only in Run; it is null before then.
    /// </summary>
    private TableView _tableView;
    private Label _statusLabel;
    /// <summary>
    /// Counts only rows added through AddPacket; it feeds the status bar.
    /// </summary>
    private int _packetCount;
    /// <summary>
    /// Created lazily because Application.Driver exists only after Application.Init.
    /// </summary>
    private ColorScheme? _incomingScheme;
    private ColorScheme? _outgoingScheme;
    /// <summary>
    /// Flipped by the Space key; while ON, each new packet selects and scrolls to the last row.
    /// </summary>
    private bool _autoScroll = true;

    public PacketViewerApp()
    {
        _dataTable = new DataTable();
        _dataTable.Columns.Add("Heure", typeof(string));
        _dataTable.Columns.Add("Dir", typeof(string));
        _dataTable.Columns.Add("Message", typeof(string));
        _dataTable.Columns.Add("Data", typeof(string));
    }

    public void Run()
    {
        Application.Init();

        _tableView = new TableView(_dataTable)
        {
            X = 0,
            Y = 0,
            Width = Dim.Fill(),
            Height = Dim.Fill(),
            FullRowSelect = true
        };

        _tableView.Style.AlwaysShowHeaders = true;
        _tableView.Style.ShowHorizontalHeaderOverline = false;
        _tableView.Style.ShowHorizontalHeaderUnderline = true;
        _tableView.Style.ShowVerticalCellLines = true;
        _tableView.Style.ShowVerticalHeaderLines = true;
        // Called for each drawn row, so incoming and outgoing rows get different colors.
        _tableView.Style.RowColorGetter = GetRowColor;

        var heureStyle = _tableView.Style.GetOrCreateColumnStyle(_dataTable.Columns[0]);
        // Twelve is the exact length of "HH:mm:ss.fff", for example "14:03:27.512".
        heureStyle.MinWidth = 12;
        heureStyle.MaxWidth = 12;

        var dirStyle = _tableView.Style.GetOrCreateColumnStyle(_dataTable.Columns[1]);
        // Four fits the direction arrows "<---" and "--->".
        dirStyle.MinWidth = 4;
        dirStyle.MaxWidth = 4;

        var messageStyle = _tableView.Style.GetOrCreateColumnStyle(_dataTable.Columns[2]);
        messageStyle.MinWidth = 20;
        messageStyle.MaxWidth = 45;

        // UpdateStatus rebuilds this same text, so the two strings must stay in step.
        _statusLabel = new Label("Packets: 0 | Auto-scroll: ON | [Espace] toggle scroll | [Ctrl+Q] quitter")
        {
            X = 0,
            Y = Pos.AnchorEnd(1),
            Width = Dim.Fill(),
            ColorScheme = new ColorScheme
            {
                Normal = Application.Driver.MakeAttribute(Color.White, Color.Blue)
            }
        };

        var top = Application.Top;

        var win = new Window("DofusRetroSniffer - Packet Viewer")
        {
            X = 0,
            Y = 0,
            Width = Dim.Fill(),
            Height = Dim.Fill(1)
        };

        win.Add(_tableView);
        top.Add(win);
        top.Add(_statusLabel);
        top.KeyPress += e =>
        {
            if (e.KeyEvent.Key == Key.Space)
            {
                _autoScroll = !_autoScroll;
                UpdateStatus();
                // Marking it handled keeps Space from also reaching the table.
                e.Handled = true;
            }
        };

        // Blocks until the application stops; Shutdown then restores the terminal.
        Application.Run();
        Application.Shutdown();
    }

    public void AddPacket(RawDofusPacket packet)
    {
        // If the main loop does not exist yet, the ?. skips the call and the packet is dropped.
        Application.MainLoop?.Invoke(() =>
        {
            var direction = packet.IsIncoming ? "<---" : "--->";
            var timestamp = packet.DateCaptured.ToString("HH:mm:ss.fff");
            var decodedMessage = DofusProtocol.Decode(packet.RawData, packet.IsIncoming);

            var row = new object[] { timestamp, direction, decodedMessage, packet.RawData };
            _dataTable.Rows.Add(row);
            _packetCount++;

            _tableView.Update();

            if (_autoScroll && _dataTable.Rows.Count > 0)
            {
                // With 5 rows this selects index 4; EnsureSelectedCellIsVisible then scrolls to
                // it.
                _tableView.SelectedRow = _dataTable.Rows.Count - 1;
                _tableView.EnsureSelectedCellIsVisible();
            }

            UpdateStatus();
        });
    }

    private void UpdateStatus()
    {
        var scrollStatus = _autoScroll ? "ON" : "OFF";
        _statusLabel.Text = $"Packets: {_packetCount} | Auto-scroll: {scrollStatus} | [Espace] toggle scroll | [Ctrl+Q] quitter";
    }

    /// <summary>
    /// ??= builds the scheme once and reuses it for every later row.
    /// </summary>
    private ColorScheme IncomingScheme => _incomingScheme ??= new ColorScheme
    {
        Normal = Application.Driver.MakeAttribute(Color.BrightCyan, Color.Black),
        Focus = Application.Driver.MakeAttribute(Color.Black, Color.BrightCyan),
        HotNormal = Application.Driver.MakeAttribute(Color.BrightCyan, Color.Black),
        HotFocus = Application.Driver.MakeAttribute(Color.Black, Color.BrightCyan)
    };

    private ColorScheme OutgoingScheme => _outgoingScheme ??= new ColorScheme
    {
        Normal = Application.Driver.MakeAttribute(Color.BrightGreen, Color.Black),
        Focus = Application.Driver.MakeAttribute(Color.Black, Color.BrightGreen),
        HotNormal = Application.Driver.MakeAttribute(Color.BrightGreen, Color.Black),
        HotFocus = Application.Driver.MakeAttribute(Color.Black, Color.BrightGreen)
    };

    private ColorScheme GetRowColor(TableView.RowColorGetterArgs args)
    {
        var row = _dataTable.Rows[args.RowIndex];
        var direction = row["Dir"]?.ToString();
        // Any other value, null included, is colored as outgoing.
        return direction == "<---" ? IncomingScheme : OutgoingScheme;
    }
}
