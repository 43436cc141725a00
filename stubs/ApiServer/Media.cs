// STAND-IN server (stubs/ApiServer): the media it serves, made from the seed data and the request:
// WAV audio (8 kHz, 16-bit mono) and BMP images (covers, payment QR codes).
using ZXing;
using ZXing.Common;

namespace ApiServer;

static class Media
{
    const int Rate = 8000;

    /// <summary>Silence of the given length with a tone over each (start, end) span in milliseconds.</summary>
    static byte[] Wav(int lengthMs, IEnumerable<(int Start, int End, double Hz)> tones)
    {
        var samples = new short[Rate * lengthMs / 1000];
        foreach (var (start, end, hz) in tones)
            for (var i = start * Rate / 1000; i < Math.Min(samples.Length, end * Rate / 1000); i++)
                samples[i] = (short)(6000 * Math.Sin(2 * Math.PI * hz * i / Rate));
        using var stream = new MemoryStream();
        using var w = new BinaryWriter(stream);
        w.Write("RIFF"u8); w.Write(36 + samples.Length * 2); w.Write("WAVEfmt "u8);
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
        w.Write("data"u8); w.Write(samples.Length * 2);
        foreach (var s in samples) w.Write(s);
        w.Flush();
        return stream.ToArray();
    }

    /// <summary>A sentence's tone lasts from its start to its end time; the audio ends half a second after the last.</summary>
    public static byte[] ChapterWav(SeedChapter chapter) =>
        Wav(chapter.sentences.Max(s => s.end) + 500, chapter.sentences.Select(s => (s.start, s.end, 220.0 + s.en.Sum(c => c) % 440)));

    /// <summary>A word's pronunciation: one short tone a letter, higher for the US accent.</summary>
    public static byte[] WordWav(string word, bool isUS) =>
        Wav(word.Length * 150 + 100, word.Select((c, i) => (i * 150 + 50, i * 150 + 170, (isUS ? 330.0 : 260.0) + char.ToLowerInvariant(c) % 32 * 20)));

    /// <summary>A 32-bit top-down BMP; pixel gives each (x, y) as 0xAARRGGBB.</summary>
    static byte[] Bmp(int width, int height, Func<int, int, uint> pixel)
    {
        using var stream = new MemoryStream();
        using var w = new BinaryWriter(stream);
        w.Write("BM"u8); w.Write(54 + width * height * 4); w.Write(0); w.Write(54);
        w.Write(40); w.Write(width); w.Write(-height); w.Write((short)1); w.Write((short)32);
        w.Write(0); w.Write(width * height * 4); w.Write(2835); w.Write(2835); w.Write(0); w.Write(0);
        for (var y = 0; y < height; y++)
            for (var x = 0; x < width; x++)
                w.Write(pixel(x, y));
        w.Flush();
        return stream.ToArray();
    }

    /// <summary>A book cover: a plain colour taken from the book id.</summary>
    public static byte[] Cover(int bookId) => Bmp(120, 160, (x, y) => 0xFF000000 | (uint)(bookId * 2654435761u) & 0xFFFFFF);

    /// <summary>A QR code of the text (the payment text of an order).</summary>
    public static byte[] Qr(string text)
    {
        var px = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 300, Height = 300, Margin = 1 } }.Write(text);
        return Bmp(px.Width, px.Height, (x, y) => BitConverter.ToUInt32(px.Pixels, (y * px.Width + x) * 4));
    }
}
