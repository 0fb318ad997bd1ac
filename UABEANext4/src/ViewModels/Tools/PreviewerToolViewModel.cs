/*
 * Shows a preview of the first selected asset: a bitmap for decoded class-28 assets, text from the
 * m_Script field for class 49, or mesh data for class 43. ActivePreviewType picks which of the
 * three properties the view shows.
 */
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using AvaloniaEdit.Document;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using UABEANext4.AssetWorkspace;
using UABEANext4.Logic;

namespace UABEANext4.ViewModels.Tools;

public enum PreviewerToolPreviewType { Image, Text, Mesh }

public partial class PreviewerToolViewModel : ObservableObject
{
    [ObservableProperty] private Bitmap? _activeImage;
    [ObservableProperty] private TextDocument? _activeDocument;
    [ObservableProperty] private MeshData? _activeMesh;
    /// <summary>Null shows nothing.</summary>
    [ObservableProperty] private PreviewerToolPreviewType? _activePreviewType;

    public PreviewerToolViewModel() =>
        WeakReferenceMessenger.Default.Register<AssetsSelectedMessage>(this, (_, m) => Preview(m.Assets.FirstOrDefault()));

    public void Preview(AssetInst? asset)
    {
        // Cleared first so that an unmatched class, a null asset or a failed decode or mesh read
        // shows nothing; the earlier image, text or mesh stays in its property but is hidden.
        ActivePreviewType = null;
        switch (asset?.ClassId)
        {
            case 28 when TextureDecoder.Decode(asset) is { } texture:
                unsafe
                {
                    // fixed pins the RGBA array so the pointer stays valid while the Bitmap
                    // constructor reads it; the stride is four bytes per pixel, e.g. a
                    // 4-pixel-wide texture gives 16-byte rows.
                    fixed (byte* pixels = texture.Rgba)
                        ActiveImage = new Bitmap(PixelFormat.Rgba8888, AlphaFormat.Unpremul, (nint)pixels,
                            new PixelSize(texture.Width, texture.Height), new Vector(96, 96), texture.Width * 4);
                }
                ActivePreviewType = PreviewerToolPreviewType.Image;
                break;
            case 49:
                // A missing base field or m_Script field yields an empty document rather than no
                // preview.
                ActiveDocument = new TextDocument(asset.GetBaseField()?["m_Script"]?.AsString ?? "");
                ActivePreviewType = PreviewerToolPreviewType.Text;
                break;
            case 43 when MeshData.FromAsset(asset) is { } mesh:
                ActiveMesh = mesh;
                ActivePreviewType = PreviewerToolPreviewType.Mesh;
                break;
        }
    }
}
