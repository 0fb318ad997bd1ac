using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace UABEANext4.AssetWorkspace;

public class AssetInst
{
    public required WorkspaceItem Item;
    public required ObjectInfo Info;
    public required SerializedType Type;
    public long PathId => Info.PathId;
    public int ClassId => Type.ClassId;
    public string TypeName => Type.Name;
    public uint Size => Info.ByteSize;
    public string Name { get; set; } = "";
    public string Container { get; set; } = "";
    public byte[] Data => Item.File.GetObjectData(Info);
    public AssetField? GetBaseField() => Type.Root == null ? null : AssetField.Read(Type.Root, Data);
}

public partial class WorkspaceItem : ObservableObject
{
    [ObservableProperty] private string _name;
    [ObservableProperty] private bool _changed;
    public string FilePath { get; private set; }
    public SerializedFile File { get; private set; }
    public List<AssetInst> Assets { get; }

    public WorkspaceItem(string path, SerializedFile file)
    {
        _name = Path.GetFileName(path);
        FilePath = path;
        File = file;
        Assets = file.Objects.Select(o => new AssetInst { Item = this, Info = o, Type = file.Types[o.TypeIndex] }).ToList();
        foreach (var a in Assets.Where(a => a.Type.Root?.Children.Any(c => c.Name == "m_Name") == true))
            a.Name = a.GetBaseField()?["m_Name"]?.AsString ?? "";
    }

    /// <summary>Writes the file to path; the item then stands for that file.</summary>
    public void Save(string path)
    {
        System.IO.File.WriteAllBytes(path, File.Write());
        File = SerializedFile.Read(path);
        FilePath = path;
        Name = Path.GetFileName(path);
        Changed = false;
    }

    public void LoadContainers()
    {
        var byPathId = Assets.ToDictionary(a => a.PathId);
        foreach (var bundle in Assets.Where(a => a.ClassId == 142))
            foreach (var pair in bundle.GetBaseField()?["m_Container"]?.Children ?? new())
            {
                var ptr = pair["second"]?["asset"];
                if (ptr?["m_FileID"]?.AsLong == 0 && byPathId.TryGetValue(ptr["m_PathID"]!.AsLong, out var asset))
                    asset.Container = pair["first"]!.AsString;
            }
    }
}

public partial class Workspace : ObservableObject
{
    public ObservableCollection<WorkspaceItem> RootItems { get; } = new();
    [ObservableProperty] private double _progressValue;
    [ObservableProperty] private string _progressText = "";

    /// <summary>Reads the files off the UI thread; returns the errors.</summary>
    public async Task<List<string>> LoadFiles(IReadOnlyList<string> paths)
    {
        var errors = new List<string>();
        for (int i = 0; i < paths.Count; i++)
        {
            ProgressText = "Loading " + Path.GetFileName(paths[i]);
            try
            {
                var path = paths[i];
                RootItems.Add(await Task.Run(() => new WorkspaceItem(path, SerializedFile.Read(path))));
            }
            catch (Exception e) when (e is InvalidDataException or IOException or ArgumentException)
            {
                errors.Add(e.Message);
            }
            ProgressValue = (i + 1.0) / paths.Count;
        }
        ProgressText = $"Loaded {paths.Count - errors.Count} file(s)";
        return errors;
    }
}
