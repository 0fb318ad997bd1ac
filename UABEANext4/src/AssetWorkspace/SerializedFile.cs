using System.Buffers.Binary;
using System.Text;

namespace UABEANext4.AssetWorkspace;

public class TypeTreeNode
{
    public string Type = "", Name = "";
    public int ByteSize, MetaFlags;
    public List<TypeTreeNode> Children = new();
    public bool Aligned => (MetaFlags & 0x4000) != 0;
}

public class SerializedType
{
    public int ClassId;
    public short ScriptTypeIndex;
    public byte[]? ScriptIdHash;
    public byte[] TypeHash = new byte[16];
    public TypeTreeNode? Root;
    public string Name => Root?.Type ?? ClassId.ToString();
}

public record ObjectInfo(long PathId, long ByteStart, uint ByteSize, int TypeIndex);
public record ScriptInfo(int FileIndex, long PathId);

public class AssetExternal
{
    public string OriginalPathName = "", PathName = "";
    public byte[] Guid = new byte[16];
    public int Type;
}

/// <summary>A serialized asset file, kept whole so that it can be saved.</summary>
public class SerializedFile
{
    public uint MetadataSize, Version, Platform;
    public long FileSize, DataOffset;
    public bool BigEndian, TypeTreeEnabled;
    public string EngineVersion = "";
    public List<SerializedType> Types = new();
    public List<ObjectInfo> Objects = new();
    public List<ScriptInfo> Scripts = new();
    public List<AssetExternal> Externals = new();
    public byte[] Bytes => _b;
    private int _headerSize, _externalsStart, _externalsEnd;
    private byte[] _b = Array.Empty<byte>();
    private int _p;

    public static bool IsSerializedFile(string path)
    {
        using var fs = File.OpenRead(path);
        var f = new SerializedFile { _b = new byte[48] };
        fs.ReadAtLeast(f._b, 48, false);
        f.ReadHeader();
        return f.Version is >= 9 and <= 50 && f.FileSize == fs.Length;
    }

    public static SerializedFile Read(string path)
    {
        string name = Path.GetFileName(path);
        if (!IsSerializedFile(path))
            throw new InvalidDataException($"{name}: not a serialized asset file");
        var f = new SerializedFile { _b = File.ReadAllBytes(path) };
        f.ReadHeader();
        if (f.Version < 17)
            throw new InvalidDataException($"{name}: format {f.Version} is not supported");
        if (f.BigEndian)
            throw new InvalidDataException($"{name}: big-endian metadata is not supported");
        f.ReadMetadata();
        return f;
    }

    private void ReadHeader()
    {
        (MetadataSize, FileSize, Version, DataOffset, BigEndian, _headerSize) = ((uint)BE(0, 4), BE(4, 4), (uint)BE(8, 4), BE(12, 4), _b[16] != 0, 20);
        if (Version >= 22)
            (MetadataSize, FileSize, DataOffset, _headerSize) = ((uint)BE(20, 4), BE(24, 8), BE(32, 8), 48);
        _p = _headerSize;
    }

    private long BE(int at, int size)
    {
        long v = 0;
        for (int i = 0; i < size; i++)
            v = v << 8 | _b[at + i];
        return v;
    }

    private void ReadMetadata()
    {
        EngineVersion = CString();
        Platform = U32();
        TypeTreeEnabled = _b[_p++] != 0;
        Types = ReadTypes();
        int count = I32();
        for (int i = 0; i < count; i++)
        {
            Align();
            Objects.Add(new ObjectInfo(I64(), Version >= 22 ? I64() : U32(), U32(), I32()));
        }
        count = I32();
        for (int i = 0; i < count; i++)
        {
            int fileIndex = I32();
            Align();
            Scripts.Add(new ScriptInfo(fileIndex, I64()));
        }
        _externalsStart = _p;
        count = I32();
        for (int i = 0; i < count; i++)
            Externals.Add(new AssetExternal { OriginalPathName = CString(), Guid = Take(16), Type = I32(), PathName = CString() });
        _externalsEnd = _p;
    }

    private List<SerializedType> ReadTypes()
    {
        var types = new List<SerializedType>();
        int count = I32();
        for (int i = 0; i < count; i++)
        {
            var t = new SerializedType { ClassId = I32(), ScriptTypeIndex = (short)(_b[++_p] | _b[++_p] << 8) };
            _p++;
            if (t.ClassId == 114 || t.ClassId < 0)
                t.ScriptIdHash = Take(16);
            t.TypeHash = Take(16);
            if (TypeTreeEnabled)
            {
                t.Root = ReadTypeTree();
                if (Version >= 21)
                {
                    int dependencies = I32();
                    _p += 4 * dependencies;
                }
            }
            types.Add(t);
        }
        return types;
    }

    private TypeTreeNode ReadTypeTree()
    {
        int nodeCount = I32(), stringSize = I32(), nodeSize = Version >= 19 ? 32 : 24;
        int strings = _p + nodeCount * nodeSize;
        string Str(uint off) => (off & 0x80000000) != 0
            ? CommonStrings.Get((int)(off & 0x7FFFFFFF))
            : Encoding.UTF8.GetString(_b, strings + (int)off, Array.IndexOf(_b, (byte)0, strings + (int)off) - strings - (int)off);
        var stack = new List<TypeTreeNode>();
        for (int i = 0; i < nodeCount; i++)
        {
            var n = new TypeTreeNode();
            int level = _b[_p + 2];
            _p += 4;
            n.Type = Str(U32());
            n.Name = Str(U32());
            n.ByteSize = I32();
            _p += 4;
            n.MetaFlags = I32();
            _p += nodeSize - 24;
            if (level > 0)
                stack[level - 1].Children.Add(n);
            stack.RemoveRange(level, stack.Count - level);
            stack.Add(n);
        }
        _p = strings + stringSize;
        return stack[0];
    }

    /// <summary>Writes the file with the current externals; every other byte stays as read.</summary>
    public byte[] Write()
    {
        var ext = new MemoryStream();
        var w = new BinaryWriter(ext);
        w.Write(Externals.Count);
        foreach (var e in Externals)
        {
            w.Write(Encoding.UTF8.GetBytes(e.OriginalPathName + "\0"));
            w.Write(e.Guid);
            w.Write(e.Type);
            w.Write(Encoding.UTF8.GetBytes(e.PathName + "\0"));
        }
        var meta = _b[_headerSize.._externalsStart].Concat(ext.ToArray()).Concat(_b[_externalsEnd..(int)(_headerSize + MetadataSize)]).ToArray();
        long dataOffset = (_headerSize + meta.Length + 15) / 16 * 16;
        var data = _b.AsSpan((int)DataOffset);
        var o = new byte[dataOffset + data.Length];
        _b.AsSpan(0, _headerSize).CopyTo(o);
        meta.CopyTo(o, _headerSize);
        data.CopyTo(o.AsSpan((int)dataOffset));
        void Put(int at, long v, int size)
        {
            for (int i = 0; i < size; i++)
                o[at + i] = (byte)(v >> 8 * (size - 1 - i));
        }
        bool v22 = Version >= 22;
        Put(v22 ? 20 : 0, meta.Length, 4);
        Put(v22 ? 24 : 4, o.Length, v22 ? 8 : 4);
        Put(v22 ? 32 : 12, dataOffset, v22 ? 8 : 4);
        return o;
    }

    public byte[] GetObjectData(ObjectInfo obj) => _b.AsSpan((int)(DataOffset + obj.ByteStart), (int)obj.ByteSize).ToArray();

    private int I32() { int v = BinaryPrimitives.ReadInt32LittleEndian(_b.AsSpan(_p)); _p += 4; return v; }
    private uint U32() => (uint)I32();
    private long I64() { long v = BinaryPrimitives.ReadInt64LittleEndian(_b.AsSpan(_p)); _p += 8; return v; }
    private byte[] Take(int n) { _p += n; return _b[(_p - n).._p]; }
    private void Align() => _p = (_p + 3) & ~3;

    private string CString()
    {
        int end = Array.IndexOf(_b, (byte)0, _p);
        string s = Encoding.UTF8.GetString(_b, _p, end - _p);
        _p = end + 1;
        return s;
    }
}
