/*
 * Keeps the two user options in a JSON file under the user's application data folder. Load returns
 * defaults, both false, when the file is absent, and Save writes the whole object back.
 */
using System.Text.Json;

namespace UABEANext4;

public class Settings
{
    public bool LoadContainers { get; set; }
    public bool SortAlphabetically { get; set; }

    public static string FilePath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UABEANext4", "settings.json");

    public static Settings Load() =>
        File.Exists(FilePath) ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(FilePath))! : new Settings();

    public void Save()
    {
        // WriteAllText does not create folders, so the folder is created first; this does nothing
        // if the folder already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(this));
    }
}
