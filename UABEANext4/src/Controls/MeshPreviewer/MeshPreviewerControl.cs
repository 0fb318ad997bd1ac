using System.Numerics;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using UABEANext4.Logic;

namespace UABEANext4.Controls.MeshPreviewer;

public class MeshPreviewerControl : Control
{
    public static readonly StyledProperty<MeshData?> ActiveMeshProperty =
        AvaloniaProperty.Register<MeshPreviewerControl, MeshData?>(nameof(ActiveMesh));

    public MeshData? ActiveMesh { get => GetValue(ActiveMeshProperty); set => SetValue(ActiveMeshProperty, value); }

    static MeshPreviewerControl() => AffectsRender<MeshPreviewerControl>(ActiveMeshProperty);

    public override void Render(DrawingContext context)
    {
        var mesh = ActiveMesh;
        if (mesh == null || mesh.Vertices.Length == 0)
            return;
        var rotation = Matrix4x4.CreateRotationY(0.5f) * Matrix4x4.CreateRotationX(0.35f);
        var points = mesh.Vertices.Select(v => Vector3.Transform(v, rotation)).Select(v => new Point(v.X, -v.Y)).ToArray();
        double minX = points.Min(p => p.X), maxX = points.Max(p => p.X), minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y);
        double scale = 0.9 * Math.Min(Bounds.Width / Math.Max(maxX - minX, 1e-6), Bounds.Height / Math.Max(maxY - minY, 1e-6));
        var center = new Point((minX + maxX) / 2, (minY + maxY) / 2);
        Point Fit(int i) => (points[i] - center) * scale + new Point(Bounds.Width / 2, Bounds.Height / 2);
        var pen = new Pen(Brushes.LightGreen, 1);
        for (int t = 0; t + 2 < mesh.Indices.Length; t += 3)
            for (int e = 0; e < 3; e++)
                context.DrawLine(pen, Fit(mesh.Indices[t + e]), Fit(mesh.Indices[t + (e + 1) % 3]));
    }
}
