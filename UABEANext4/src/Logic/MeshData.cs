/*
 * Reads vertex positions and triangle indices out of a mesh asset's stored fields. FromAsset
 * rejects anything but class id 43 with vertex data and a position channel of format 0 in stream
 * 0. It then computes the byte stride of stream 0 from the channel list and reads three
 * little-endian floats per vertex. Last it reads the index buffer as 16- or 32-bit values.
 */
using System.Buffers.Binary;
using System.Numerics;
using UABEANext4.AssetWorkspace;

namespace UABEANext4.Logic;

public class MeshData
{
    /// <summary>
    /// Bytes per component, indexed by a channel's format number; entry 0 is 4, which matches the
    /// float reads below.
    /// </summary>
    private static readonly int[] FormatSizes = { 4, 2, 1, 1, 2, 2, 1, 1, 2, 2, 4, 4 };
    public Vector3[] Vertices { get; init; } = Array.Empty<Vector3>();
    public int[] Indices { get; init; } = Array.Empty<int>();

    public static MeshData? FromAsset(AssetInst asset)
    {
        var mesh = asset.GetBaseField();
        var vertexData = mesh?["m_VertexData"];
        if (asset.ClassId != 43 || vertexData == null)
            return null;
        var channels = vertexData["m_Channels"]!.Children;
        var position = channels[0];
        if (position["format"]!.AsLong != 0 || position["stream"]!.AsLong != 0)
            return null;
        // The stride is the sum, over the stream 0 channels, of component size times the low four
        // bits of dimension; e.g. two format 0 channels of dimension 3 and one format 1 channel of
        // dimension 2 give 12 + 12 + 4 = 28.
        int stride = channels.Where(c => c["stream"]!.AsLong == 0)
            .Sum(c => FormatSizes[c["format"]!.AsLong] * ((int)c["dimension"]!.AsLong & 0xF));
        int offset = (int)position["offset"]!.AsLong;
        var bytes = vertexData["m_DataSize"]!.AsBytes;
        var vertices = Enumerable.Range(0, (int)vertexData["m_VertexCount"]!.AsLong).Select(i =>
        {
            // Vertex i starts i * stride bytes in, plus the position channel's offset.
            var s = bytes.AsSpan(i * stride + offset);
            return new Vector3(BinaryPrimitives.ReadSingleLittleEndian(s), BinaryPrimitives.ReadSingleLittleEndian(s[4..]), BinaryPrimitives.ReadSingleLittleEndian(s[8..]));
        }).ToArray();
        var indexBytes = mesh!["m_IndexBuffer"]!.AsBytes;
        // Format 1 means 4-byte indices, and any other value or a missing field means 2-byte ones;
        // trailing bytes that do not fill an index are dropped, e.g. 11 bytes give 5 two-byte
        // indices.
        int[] indices = mesh["m_IndexFormat"]?.AsLong == 1
            ? Enumerable.Range(0, indexBytes.Length / 4).Select(i => (int)BinaryPrimitives.ReadUInt32LittleEndian(indexBytes.AsSpan(i * 4))).ToArray()
            : Enumerable.Range(0, indexBytes.Length / 2).Select(i => (int)BinaryPrimitives.ReadUInt16LittleEndian(indexBytes.AsSpan(i * 2))).ToArray();
        return new MeshData { Vertices = vertices, Indices = indices };
    }
}
