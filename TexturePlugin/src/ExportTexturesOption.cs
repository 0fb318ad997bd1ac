using Avalonia.Platform.Storage;
using StbImageWriteSharp;
using TexturePlugin.ViewModels;
using UABEANext4;
using UABEANext4.AssetWorkspace;
using UABEANext4.Controls.MessageBox;
using UABEANext4.Logic;
using UABEANext4.Plugins;

namespace TexturePlugin;

public class ExportTexturesOption : IUavPluginOption
{
    private static readonly string[] Extensions = { "png", "tga", "bmp", "jpg" };
    public string Name => "Export textures";

    public bool SupportsSelection(IReadOnlyList<AssetInst> selection) => selection.All(a => a.ClassId == 28);

    public async Task Execute(IReadOnlyList<AssetInst> selection)
    {
        var options = await DialogHost.Show(new ExportBatchOptionsViewModel());
        if (options == null)
            return;
        var folders = await App.MainWindow!.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions { Title = "Export to" });
        if (folders.Count == 0)
            return;
        var skipped = Export(selection, folders[0].Path.LocalPath, options.SelectedExportType, options.Quality);
        if (skipped.Count > 0)
            await MessageBoxUtil.ShowDialog("Export textures", "Not exported (format not supported):\n" + string.Join("\n", skipped));
    }

    /// <summary>Writes the textures top row first; returns the names of those it skipped.</summary>
    public List<string> Export(IReadOnlyList<AssetInst> textures, string folder, int format, int quality)
    {
        var skipped = new List<string>();
        foreach (var asset in textures)
        {
            if (TextureDecoder.Decode(asset) is not (var w, var h, var rgba))
            {
                skipped.Add(asset.Name);
                continue;
            }
            var pixels = rgba.Chunk(w * 4).Reverse().SelectMany(row => row).ToArray();
            using var stream = File.Create(Path.Combine(folder, $"{asset.Name}-{asset.PathId}.{Extensions[format]}"));
            var (writer, c) = (new ImageWriter(), ColorComponents.RedGreenBlueAlpha);
            switch (format)
            {
                case 0: writer.WritePng(pixels, w, h, c, stream); break;
                case 1: writer.WriteTga(pixels, w, h, c, stream); break;
                case 2: writer.WriteBmp(pixels, w, h, c, stream); break;
                default: writer.WriteJpg(pixels, w, h, c, stream, quality); break;
            }
        }
        return skipped;
    }
}
