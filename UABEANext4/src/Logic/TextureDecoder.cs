/*
 * Turns a texture asset into RGBA bytes for display. Decode reads the pixel bytes from the asset
 * itself, or, when those are empty, from a stream file beside the asset's file. It then picks a
 * decoder by format number: Convert reorders uncompressed bytes per pixel, and Bc hands
 * block-compressed data to BCnEncoder. Unsupported formats, missing stream files and too short
 * data all give null.
 */
using System.Runtime.InteropServices;
using BCnEncoder.Decoder;
using BCnEncoder.Shared;
using UABEANext4.AssetWorkspace;

namespace UABEANext4.Logic;

/// <summary>RGBA pixels of a texture, rows bottom-up as stored.</summary>
public record DecodedTexture(int Width, int Height, byte[] Rgba);

public static class TextureDecoder
{
    /// <summary>Decodes a Texture2D; null when its format is not supported or its bytes are missing.</summary>
    public static DecodedTexture? Decode(AssetInst asset)
    {
        var f = asset.GetBaseField();
        // Only class id 28 is handled.
        if (f == null || asset.ClassId != 28)
            return null;
        int w = (int)f["m_Width"]!.AsLong, h = (int)f["m_Height"]!.AsLong, n = w * h;
        var data = f["image data"]?.AsBytes ?? Array.Empty<byte>();
        if (data.Length == 0 && f["m_StreamData"] is { } stream && stream["path"]!.AsString != "")
        {
            // Only the file name of the stored path is kept, and it is looked up in the folder of
            // the asset's own file.
            var path = Path.Combine(Path.GetDirectoryName(asset.Item.FilePath)!, Path.GetFileName(stream["path"]!.AsString));
            if (!File.Exists(path))
                return null;
            using var fs = File.OpenRead(path);
            fs.Position = stream["offset"]!.AsLong;
            data = new byte[stream["size"]!.AsLong];
            // ReadExactly throws if the stream file ends before size bytes are read.
            fs.ReadExactly(data);
        }
        // E.g. format 14 with source bytes 10, 20, 30, 40 gives R 30, G 20, B 10, A 40; format 1
        // puts its one byte in alpha and sets R, G and B to 255.
        byte[]? rgba = f["m_TextureFormat"]!.AsLong switch
        {
            1 => Convert(data, n, 1, -1, -1, -1, 0),
            3 => Convert(data, n, 3, 0, 1, 2, -1),
            4 => Convert(data, n, 4, 0, 1, 2, 3),
            5 => Convert(data, n, 4, 1, 2, 3, 0),
            14 => Convert(data, n, 4, 2, 1, 0, 3),
            10 => Bc(data, w, h, CompressionFormat.Bc1, 8),
            12 => Bc(data, w, h, CompressionFormat.Bc3, 16),
            _ => null,
        };
        return rgba == null ? null : new DecodedTexture(w, h, rgba);
    }

    /// <summary>map gives, for R, G, B and A, the source byte of a pixel, or -1 for 255.</summary>
    private static byte[]? Convert(byte[] data, int pixels, int size, params int[] map)
    {
        if (data.Length < pixels * size)
            return null;
        var rgba = new byte[pixels * 4];
        for (int i = 0; i < rgba.Length; i++)
            rgba[i] = map[i % 4] < 0 ? (byte)255 : data[i / 4 * size + map[i % 4]];
        return rgba;
    }

    /// <summary>
    /// Needs one block per 4x4 tile, rounded up: a 10x6 Bc1 texture needs 3 * 2 blocks of 8 bytes,
    /// 48 in all. The decoded pixel structs are then reinterpreted as a flat byte array.
    /// </summary>
    private static byte[]? Bc(byte[] data, int w, int h, CompressionFormat format, int blockSize) =>
        data.Length < (w + 3) / 4 * ((h + 3) / 4) * blockSize ? null
            : MemoryMarshal.AsBytes(new BcDecoder().DecodeRaw(data, w, h, format).AsSpan()).ToArray();
}
