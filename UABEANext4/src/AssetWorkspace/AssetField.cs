using System.Buffers.Binary;
using System.Text;

namespace UABEANext4.AssetWorkspace;

public class AssetField
{
    public string Name = "", Type = "";
    /// <summary>A number, bool, string or byte[]; null for composites and arrays.</summary>
    public object? Value;
    public List<AssetField> Children = new();

    public AssetField? this[string name] => Children.FirstOrDefault(c => c.Name == name);
    public long AsLong => Convert.ToInt64(Value);
    public string AsString => Value as string ?? "";
    public byte[] AsBytes => Value as byte[] ?? Array.Empty<byte>();

    public static AssetField Read(TypeTreeNode root, byte[] data)
    {
        int pos = 0;
        return Read(root, data, ref pos);
    }

    private static AssetField Read(TypeTreeNode node, byte[] d, ref int p)
    {
        var f = new AssetField { Name = node.Name, Type = node.Type };
        bool align = node.Aligned;
        if (node.Children.Count > 0 && node.Children[0].Name == "Array")
        {
            var array = node.Children[0];
            var elem = array.Children[1];
            align |= array.Aligned;
            int count = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(p));
            p += 4;
            if (elem.Children.Count == 0 && elem.Type is "UInt8" or "SInt8" or "char")
            {
                var bytes = d[p..(p + count)];
                p += count;
                f.Value = node.Type == "string" ? Encoding.UTF8.GetString(bytes) : bytes;
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    var item = Read(elem, d, ref p);
                    item.Name = $"[{i}]";
                    f.Children.Add(item);
                }
            }
        }
        else if (node.Type == "TypelessData")
        {
            int count = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(p));
            f.Value = d[(p + 4)..(p + 4 + count)];
            p += 4 + count;
        }
        else if (node.Children.Count > 0)
        {
            foreach (var child in node.Children)
                f.Children.Add(Read(child, d, ref p));
        }
        else
        {
            var s = d.AsSpan(p);
            (f.Value, int size) = node.Type switch
            {
                "bool" => ((object)(s[0] != 0), 1),
                "UInt8" or "char" => (s[0], 1),
                "SInt8" => ((sbyte)s[0], 1),
                "SInt16" or "short" => (BinaryPrimitives.ReadInt16LittleEndian(s), 2),
                "UInt16" or "unsigned short" => (BinaryPrimitives.ReadUInt16LittleEndian(s), 2),
                "int" or "SInt32" or "Type*" => (BinaryPrimitives.ReadInt32LittleEndian(s), 4),
                "unsigned int" or "UInt32" => (BinaryPrimitives.ReadUInt32LittleEndian(s), 4),
                "float" => (BinaryPrimitives.ReadSingleLittleEndian(s), 4),
                "SInt64" or "long long" => (BinaryPrimitives.ReadInt64LittleEndian(s), 8),
                "UInt64" or "unsigned long long" or "FileSize" => (BinaryPrimitives.ReadUInt64LittleEndian(s), 8),
                "double" => (BinaryPrimitives.ReadDoubleLittleEndian(s), 8),
                _ => (null, Math.Max(node.ByteSize, 0)),
            };
            p += size;
        }
        if (align)
            p = (p + 3) & ~3;
        return f;
    }
}
