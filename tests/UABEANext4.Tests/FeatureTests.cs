/*
 * Feature tests that each open a fresh headless main window through the TestApp helpers, usually
 * with the sample asset file, and drive one feature: docking, type-tree reading, opening,
 * filtering, previewing, hierarchy, file info, externals, closing, byte search, options and
 * texture export. Dialogs are handled by starting the async command without awaiting it, getting
 * the dialog's view model with Dialog<T>, clicking a button on it, then awaiting the task. Tests
 * that save work on a temp copy so the sample stays unchanged.
 */
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using UABEANext4.Controls;
using UABEANext4.Controls.MessageBox;
using UABEANext4.Logic;

namespace UABEANext4.Tests;

public class FeatureTests
{
    [AvaloniaFact]
    public async Task WindowHasTheFourToolsThatToggleAndTheThemesDrawControls()
    {
        var vm = await Start();
        // Titles are sorted so the check does not depend on where the layout places each tool.
        Assert.Equal(new[] { "Hierarchy", "Inspector", "Previewer", "Workspace Explorer" }, ToolTitles(vm.Layout).Order());
        var (headered, slider) = (new HeaderedContentControl(), new Slider());
        // The window content is replaced by bare controls, so only the theme's templates produce
        // the parts checked below.
        App.MainWindow!.Content = new StackPanel { Children = { headered, slider } };
        App.MainWindow.UpdateLayout();
        Assert.Equal(new[] { "PART_HeaderPresenter", "PART_ContentPresenter" }, headered.GetVisualDescendants().OfType<ContentPresenter>().Select(p => p.Name));
        Assert.IsType<Avalonia.Controls.Shapes.Rectangle>(slider.GetVisualDescendants().OfType<Thumb>().Single().GetVisualChildren().Single());
        // ToolTitles walks only visible dockables, so hiding the tool removes its title and
        // showing it brings it back.
        vm.DockHierarchyVisible = false;
        Assert.DoesNotContain("Hierarchy", ToolTitles(vm.Layout));
        vm.DockHierarchyVisible = true;
        Assert.Contains("Hierarchy", ToolTitles(vm.Layout));
    }

    [Fact]
    public void ReadsAssetsAndFieldsThroughTheTypeTree()
    {
        var assets = new WorkspaceItem("s", SerializedFile.Read(Sample)).Assets;
        // Path ids run 1 to 16 and then 100 to 105, 22 assets in all, so index 16 is path id 100
        // and index 20 is path id 104.
        Assert.Equal(Enumerable.Range(1, 16).Concat(Enumerable.Range(100, 6)), assets.Select(a => (int)a.PathId));
        Assert.Equal("Texture2D Checker", $"{assets[16].TypeName} {assets[16].Name}");
        var mono = assets[20].GetBaseField()!;
        // m_Name comes from the common string table, speed from the file's own strings
        Assert.Equal("m_GameObject m_Enabled m_Script m_Name speed lives", string.Join(" ", mono.Children.Select(c => c.Name)));
        Assert.Equal((2.5f, 3), (mono["speed"]!.Value, mono["lives"]!.Value));
    }

    [AvaloniaFact]
    public async Task OpenRefusesNonAssetFilesWithAMessageAndOpenFolderSkipsThem()
    {
        var vm = await Start();
        // Not awaited yet: the text file raises a message box naming it, and the open only
        // finishes after the box is dismissed.
        var open = vm.OpenFiles(new[] { Data("level/notes.txt"), Sample });
        Assert.Contains("notes.txt", Dialog<MessageBoxViewModel>().MsgText);
        Dialog<MessageBoxViewModel>().BtnA_Click();
        await open;
        // The folder contributes level1.assets only, after the sample loaded above.
        await vm.OpenFolder(Data("level"));
        Assert.Equal(new[] { "sample.assets", "level1.assets" }, vm.Workspace.RootItems.Select(i => i.Name));

        var result = MessageBoxUtil.ShowDialog("t", "m", MessageBoxType.Custom, "First", "Second", "Third");
        // Called just to wait until the message box window exists; clicking "First" must resolve
        // to MessageBoxResult.A.
        Dialog<MessageBoxViewModel>();
        var buttons = App.MainWindow!.OwnedWindows[0].GetVisualDescendants().OfType<Button>();
        buttons.Single(b => (string?)b.Content == "First").Command!.Execute(null);
        Assert.Equal(MessageBoxResult.A, await result);
    }

    [AvaloniaFact]
    public async Task DocumentFilterDuplicateTabContainersAndInspector()
    {
        var vm = await Start(Sample);
        var doc = vm.ActiveDocument!;
        // The first pass keeps only type 5 and accepts; the second deselects everything but
        // cancels, so the first filter must still apply to the duplicate tab.
        foreach (var ok in new[] { true, false })
        {
            var filtering = doc.ShowFilter();
            var filter = Dialog<SelectTypeFilterViewModel>();
            filter.DeselectAll();
            filter.FilterTypes[5].IsSelected = ok;
            (ok ? filter.Accept : (Action)filter.Cancel)();
            await filtering;
        }
        vm.ViewDuplicateTab();
        Assert.NotSame(doc, vm.ActiveDocument);
        Assert.Equal(new[] { "Checker", "Bricks" }, vm.ActiveDocument!.Items.Select(a => a.Name));
        vm.LoadContainers = true;
        Assert.Equal("assets/textures/checker.png", vm.ActiveDocument.Items[0].Container);

        // The selection reaches the inspector through the messenger, so jobs are run and layout is
        // updated before the tree is read.
        vm.ActiveDocument.SelectionChanged(vm.ActiveDocument.Items);
        Dispatcher.UIThread.RunJobs();
        App.MainWindow!.UpdateLayout();
        var root = ((List<AssetDataTreeRow>)App.MainWindow.GetVisualDescendants().OfType<AssetDataTreeView>().Single().ItemsSource!)[0];
        // Checks the root row, a plain field, a byte array summary and a nested empty string.
        Assert.Equal("Texture2D, Checker, 100|m_Width: 4|image data (TypelessData): 64 bytes|path: ",
            $"{root.Text}|{root.Children[1].Text}|{root.Children[7].Text}|{root.Children[8].Children[2].Text}");
    }

    [AvaloniaFact]
    public async Task PreviewerShowsTexturesTextMeshesAndNothingElse()
    {
        var vm = await Start(Sample);
        var preview = vm.PreviewerTool;
        preview.Preview(Asset(vm, "Checker"));
        Assert.NotNull(preview.ActiveImage);
        // Collects the distinct pixels as little-endian uints, so bytes R,G,B,A read as
        // 0xAABBGGRR; e.g. 0xFF0000FF is opaque red.
        HashSet<uint> Colors(string name) => TextureDecoder.Decode(Asset(vm, name))!.Rgba.Chunk(4).Select(p => BitConverter.ToUInt32(p)).ToHashSet();
        Assert.Equal(new HashSet<uint> { 0xFF0000FF, 0xFFFF0000 }, Colors("Checker"));
        Assert.Equal(new HashSet<uint> { 0xFF0000FF, 0xFF00FF00, 0xFFFF0000, 0xFFFFFFFF }, Colors("Bricks"));
        preview.Preview(Asset(vm, "readme"));
        Assert.Equal("Hello from the sample file.\nSecond line: café.", preview.ActiveDocument!.Text);
        preview.Preview(Asset(vm, "Quad"));
        Assert.Equal((4, 6), (preview.ActiveMesh!.Vertices.Length, preview.ActiveMesh.Indices.Length));
        // An asset of none of the three previewed classes leaves the preview type null.
        preview.Preview(Asset(vm, "World"));
        Assert.Null(preview.ActivePreviewType);
        var checker = Asset(vm, "Checker");
        // Only the in-memory bytes change; an unreadable format makes the decode return null, so
        // the class-28 case is skipped and nothing is shown.
        checker.Item.File.Bytes[checker.Item.File.DataOffset + checker.Info.ByteStart + 24] = 99; // m_TextureFormat
        preview.Preview(checker);
        Assert.Null(preview.ActivePreviewType);
    }

    [AvaloniaFact]
    public async Task HierarchyBuildsSortsAndSelectsIntoTheInspector()
    {
        var vm = await Start(Sample);
        await vm.HierarchyTool.Loading;
        var roots = vm.HierarchyTool.RootItems;
        var body = roots[1].Children[1];
        // Roots are World, Player and Alpha, Player's children are Camera and Body, and Body holds
        // Hand.
        Assert.Equal("World Player Alpha Camera Body Hand", string.Join(" ", roots.Concat(roots[1].Children).Concat(body.Children).Select(i => i.Name)));
        // The same roots list is read again, so sorting must reorder it in place.
        vm.HierarchyTool.SortAlphabetically = true;
        Assert.Equal("Alpha Player World", string.Join(" ", roots.Select(i => i.Name)));
        vm.HierarchyTool.SelectedItemsChanged(body.Children[0].Asset!);
        Assert.Equal("Hand", vm.InspectorTool.ActiveAssets.Single().Name);
    }

    [AvaloniaFact]
    public async Task AssetInfoShowsHeaderTypeTreesAndScripts()
    {
        var vm = await Start(Sample);
        var info = new AssetInfoViewModel(vm.Workspace) { SelectedItem = vm.Workspace.RootItems[0] };
        var g = info.GeneralInfo!;
        Assert.Equal((6180u, 7736L, 22u, 6240L, false, "2021.3.5f1", 19u, true),
            (g.MetadataSize, g.FileSize, g.Format, g.FirstFileOffset, g.Endianness, g.EngineVersion, g.Platform, g.TypeTreeEnabled));
        var types = info.TypeTreeInfo!;
        // Selecting a type fills the id, hash and script fields; type 0 has an empty mono hash
        // while the MonoBehaviour type has a 32-character one.
        types.SelectedType = types.TypeTreeTypeInfos[0];
        Assert.Equal((5, "1", 32, ""), (types.TypeTreeNodes[0].Children.Count, types.SelectedTypeId, types.SelectedTypeHash.Length, types.SelectedMonoHash));
        types.SelectedType = types.TypeTreeTypeInfos[5];
        Assert.Equal(("MonoBehaviour", "0", 32), (types.SelectedTypeName, types.SelectedScriptId, types.SelectedMonoHash.Length));
        Assert.Equal("file index 2, path id 11500000", info.ScriptsInfo!.ScriptsDisplay.Single());
    }

    [AvaloniaFact]
    public async Task EditedExternalsAreSavedAndEverythingElseStays()
    {
        var path = CopySample();
        var vm = await Start(path);
        var externals = new AssetInfoViewModel(vm.Workspace) { SelectedItem = vm.Workspace.RootItems[0] }.ExternalsInfo!;
        // The first try pairs type 1 with a non-GUID string and must set HasErrors while the
        // dialog stays open; the second, a file name, closes it.
        var adding = externals.Add_Click();
        var add = Dialog<AddExternalViewModel>();
        (add.ExternalType, add.GuidString) = (1, "xyz");
        add.BtnOk_Click();
        Assert.True(add.HasErrors);
        (add.ExternalType, add.FileName) = (0, "extra.assets");
        add.BtnOk_Click();
        await adding;
        // The new external lands last at index 2 of three, so it can move up but not down.
        Assert.Equal((2, true, false), (externals.SelectedExternIndex, externals.CanSelectedAssetMoveUp, externals.CanSelectedAssetMoveDown));
        externals.MoveUp_Click();
        vm.FileSave();
        var (saved, original) = (SerializedFile.Read(path), SerializedFile.Read(Sample));
        Assert.Equal(new[] { original.Externals[0].PathName, "extra.assets", original.Externals[1].PathName }, saved.Externals.Select(e => e.PathName));
        // Object data must come back byte for byte the same after externals are edited.
        Assert.Equal(original.Objects.Select(original.GetObjectData), saved.Objects.Select(saved.GetObjectData));
        // The removal is saved only to the second path, which ends with two externals while the
        // first keeps three.
        externals.Remove_Click();
        vm.Workspace.RootItems[0].Save(path + "2");
        Assert.Equal((2, 3), (SerializedFile.Read(path + "2").Externals.Count, SerializedFile.Read(path).Externals.Count));
    }

    [AvaloniaFact]
    public async Task CloseAllAsksFirstWhenFilesChanged()
    {
        var path = CopySample();
        // Each answer gets a fresh window on the same copy; A saves, so it runs last, after C and
        // B have left the file alone.
        foreach (var answer in "CBA")
        {
            var vm = await Start(path);
            vm.Workspace.RootItems[0].File.Externals.RemoveAt(0);
            vm.Workspace.RootItems[0].Changed = true;
            var closing = vm.FileCloseAll();
            // Reflection clicks BtnC_Click, BtnB_Click or BtnA_Click.
            typeof(MessageBoxViewModel).GetMethod($"Btn{answer}_Click")!.Invoke(Dialog<MessageBoxViewModel>(), null);
            await closing;
            // C cancels and keeps the file open; B closes without saving; A saves the removed
            // external and closes.
            Assert.Equal((answer == 'C' ? 1 : 0, answer == 'A' ? 1 : 2), (vm.Workspace.RootItems.Count, SerializedFile.Read(path).Externals.Count));
        }
    }

    [AvaloniaFact]
    public async Task SearchBytesFindsAssetsAndRefusesBadHex()
    {
        var vm = await Start(Sample);
        var search = new SearchBytesViewModel(vm.Workspace);
        // "zz" must set an error; the last pattern is 2.5f as little-endian bytes, found in an
        // asset whose name is empty.
        foreach (var (hex, found) in new[] { ("zz", null), ("48 65 6C 6C 6F", "readme"), ("DE AD BE EF 01", null), ("00 00 20 40", "") })
        {
            search.HexText = hex;
            search.Search();
            Assert.Equal(found, search.Results.SingleOrDefault()?.Asset.Name);
            Assert.Equal(hex == "zz", search.ErrorText != "");
        }
        search.SelectedResult = search.Results[0];
        // Choosing a search result sends its asset to the inspector.
        Assert.Equal(114, vm.InspectorTool.ActiveAssets[0].ClassId);
    }

    [AvaloniaFact]
    public async Task OptionsAreSavedAndAppliedAtStart()
    {
        var showing = (await Start()).ShowOptionsDialog();
        // Both options are set through one dialog; a new Start must read them back from the
        // settings file.
        Dialog<OptionsViewModel>().LoadContainers = Dialog<OptionsViewModel>().SortAlphabetically = true;
        Dialog<OptionsViewModel>().BtnOk_Click();
        await showing;
        var vm = await Start();
        Assert.True(vm.LoadContainers && vm.HierarchyTool.SortAlphabetically);
        // Deleted so later tests start with default settings.
        File.Delete(Settings.FilePath);
    }

    [AvaloniaFact]
    public async Task TexturePluginExportsSelectedTextures()
    {
        var vm = await Start(Sample);
        var doc = vm.ActiveDocument!;
        doc.SelectionChanged(new[] { Asset(vm, "readme") });
        // A selection with no texture offers no plugin items.
        Assert.Empty(doc.PluginItems);
        var textures = doc.Items.Where(a => a.ClassId == 28).ToList();
        doc.SelectionChanged(textures);
        var running = doc.PluginItems.Single().Run();
        ((dynamic)Dialog<object>()).BtnCancel_Click();
        await running;

        var folder = Directory.CreateTempSubdirectory().FullName;
        Assert.Empty(Directory.GetFiles(folder));
        // Formats 0, 1 and 2 write the .png, .tga and .bmp files checked below.
        for (int format = 0; format < 3; format++)
            ((dynamic)doc.PluginItems[0].Option).Export(textures, folder, format, 90);
        StbImageSharp.ImageResult Image(string name) => StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(folder, name)), StbImageSharp.ColorComponents.RedGreenBlueAlpha);
        // Checker is 4 pixels wide, so 16 bytes make one row; the PNG's first row must equal the
        // decoded data's last row.
        Assert.Equal(Logic.TextureDecoder.Decode(textures[0])!.Rgba[^16..], Image("Checker-100.png").Data[..16]); // top row first
        Assert.Equal((8, 4, 8), (Image("Bricks-101.png").Width, Image("Checker-100.tga").Height, Image("Bricks-101.bmp").Width));
    }
}
