using System.Text;

namespace DranoRen.Platforms.Android.Services.PrintService;

/// <summary>
/// Turns receipt text into the ESC/POS bytes that Bluetooth receipt printers take.
/// </summary>
public static class EscPosEncoder
{
    // Code page 858 is the Western European code page 850 with the euro sign; ESC/POS printers
    // select it as table 19.
    private const int CODE_PAGE = 858;
    private const byte CODE_TABLE_PC858 = 19;
    private const byte FEED_LINES = 4;

    private static readonly Encoding TextEncoding = GetTextEncoding();

    /// <summary>
    /// Initialises the printer, selects the code page, prints the text line by line, then feeds the
    /// paper past the cutter and cuts.
    /// </summary>
    public static byte[] Encode(string text)
    {
        using var bytes = new MemoryStream();
        bytes.Write([0x1B, 0x40]);                      // ESC @: reset to defaults
        bytes.Write([0x1B, 0x74, CODE_TABLE_PC858]);    // ESC t n: character code table
        // Printers end a line at LF alone; a CR would print as a glyph on some models.
        bytes.Write(TextEncoding.GetBytes(text.Replace("\r\n", "\n").TrimEnd('\n') + "\n"));
        bytes.Write([0x1B, 0x64, FEED_LINES]);          // ESC d n: feed n lines
        bytes.Write([0x1D, 0x56, 0x01]);                // GS V 1: partial cut
        return bytes.ToArray();
    }

    private static Encoding GetTextEncoding()
    {
        // .NET itself knows only Unicode and Latin-1; the OEM code pages come from this provider.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        return Encoding.GetEncoding(CODE_PAGE);
    }
}
