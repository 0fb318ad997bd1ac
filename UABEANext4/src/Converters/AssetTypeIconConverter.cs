using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace UABEANext4.Converters;

public class AssetTypeIconConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var uri = new Uri($"avares://UABEANext4/Assets/Icons/{value}.png");
        return new Bitmap(AssetLoader.Open(AssetLoader.Exists(uri) ? uri : new Uri("avares://UABEANext4/Assets/Icons/Unknown.png")));
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
