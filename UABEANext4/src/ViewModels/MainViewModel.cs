/*
 * Main window view model: it builds the dock layout, opens one document per workspace item, and
 * carries out the file, view and options commands. The layout is a horizontal row of an explorer
 * and hierarchy column, the document dock, and an inspector and previewer column. Each tool sits
 * in its own ToolDock, remembered in _toolHomes so that a hidden tool can be put back there.
 * Choosing a file in the explorer opens or activates its document, and the LoadContainers option
 * is pushed to every open document. Settings are read from disk at construction and again after
 * the options dialog.
 */
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Dock.Model.Avalonia;
using Dock.Model.Avalonia.Controls;
using Dock.Model.Controls;
using Dock.Model.Core;
using UABEANext4.AssetWorkspace;
using UABEANext4.Controls.MessageBox;
using UABEANext4.Plugins;
using UABEANext4.ViewModels.Dialogs;
using UABEANext4.ViewModels.Documents;
using UABEANext4.ViewModels.Tools;

namespace UABEANext4.ViewModels;

public partial class MainViewModel : ObservableObject
{
    public Workspace Workspace { get; } = new();
    public IRootDock Layout { get; }
    public WorkspaceExplorerToolViewModel ExplorerTool { get; }
    public HierarchyToolViewModel HierarchyTool { get; }
    public InspectorToolViewModel InspectorTool { get; }
    public PreviewerToolViewModel PreviewerTool { get; }
    /// <summary>
    /// Loaded once, when the class is first used, from the plugins folder beside the application
    /// binaries.
    /// </summary>
    public static IReadOnlyList<IUavPluginOption> Plugins { get; } =
        PluginLoader.Load(Path.Combine(AppContext.BaseDirectory, "plugins"));

    [ObservableProperty] private bool _loadContainers;

    private readonly Factory _factory = new();
    /// <summary>
    /// Must get its VisibleDockables list before OpenDocument runs, which reads it without a null
    /// check; the constructor sets it.
    /// </summary>
    private readonly DocumentDock _documents = new() { Proportion = 0.5, IsCollapsable = false, CanCreateDocument = false };
    private readonly Tool _explorer, _hierarchy, _inspector, _previewer;
    /// <summary>
    /// Holds each tool's own ToolDock, filled by Home while the columns are built; IsVisible and
    /// SetVisible look tools up here.
    /// </summary>
    private readonly Dictionary<IDockable, ToolDock> _toolHomes = new();

    public MainViewModel()
    {
        ExplorerTool = new WorkspaceExplorerToolViewModel(Workspace);
        HierarchyTool = new HierarchyToolViewModel(Workspace);
        InspectorTool = new InspectorToolViewModel(Workspace);
        PreviewerTool = new PreviewerToolViewModel();
        // The tool view models must exist before MakeTool, which wraps them in view factories.
        _explorer = MakeTool("Workspace Explorer", ExplorerTool);
        _hierarchy = MakeTool("Hierarchy", HierarchyTool);
        _inspector = MakeTool("Inspector", InspectorTool);
        _previewer = MakeTool("Previewer", PreviewerTool);
        _documents.VisibleDockables = _factory.CreateList<IDockable>();

        // The proportions are 0.2 for the left column, 0.5 for the documents and 0.25 for the
        // right column.
        var main = new ProportionalDock
        {
            Orientation = Orientation.Horizontal,
            VisibleDockables = _factory.CreateList<IDockable>(
                Column(0.2, _explorer, _hierarchy), new ProportionalDockSplitter(),
                _documents, new ProportionalDockSplitter(),
                Column(0.25, _inspector, _previewer)),
        };
        var root = _factory.CreateRootDock();
        root.VisibleDockables = _factory.CreateList<IDockable>(main);
        root.DefaultDockable = root.ActiveDockable = main;
        Layout = root;
        // InitLayout runs only once the whole tree is built.
        _factory.InitLayout(root);
        // Closing a tool from the dock UI changes visibility without going through SetVisible, so
        // these events also refresh the Dock…Visible properties.
        _factory.DockableRemoved += (_, _) => RaiseToolVisibility();
        _factory.DockableClosed += (_, _) => RaiseToolVisibility();

        ExplorerTool.PropertyChanged += (_, e) =>
        {
            // Only a non-null selection opens a document; it opens unfiltered and reuses an
            // existing tab for the same item.
            if (e.PropertyName == nameof(ExplorerTool.SelectedItem) && ExplorerTool.SelectedItem is { } item)
                OpenDocument(item, null, false);
        };
        var settings = Settings.Load();
        // Setting LoadContainers here has no documents to update yet.
        LoadContainers = settings.LoadContainers;
        HierarchyTool.SortAlphabetically = settings.SortAlphabetically;
    }

    private static Tool MakeTool(string title, object vm) =>
        new() { Title = title, Content = View(vm) };

    /// <summary>A new view each time the dock builds the content.</summary>
    private static Func<IServiceProvider, object> View(object vm) => _ => ViewLocator.Create(vm);

    private ProportionalDock Column(double proportion, Tool top, Tool bottom) => new()
    {
        Proportion = proportion,
        Orientation = Orientation.Vertical,
        VisibleDockables = _factory.CreateList<IDockable>(Home(top), new ProportionalDockSplitter(), Home(bottom)),
    };

    /// <summary>
    /// Records the dock as the tool's home and returns it.
    /// </summary>
    private ToolDock Home(Tool tool) =>
        _toolHomes[tool] = new ToolDock { VisibleDockables = _factory.CreateList<IDockable>(tool), ActiveDockable = tool, IsCollapsable = false };

    public AssetDocumentViewModel? ActiveDocument => _documents.ActiveDockable?.Context as AssetDocumentViewModel;

    private void OpenDocument(WorkspaceItem item, HashSet<string>? filter, bool duplicate)
    {
        // Every document is created by OpenDocument with an AssetDocumentViewModel as its Context,
        // so the cast holds.
        var existing = _documents.VisibleDockables!.FirstOrDefault(d => ((AssetDocumentViewModel)d.Context!).Item == item);
        // duplicate forces a new tab even when one already exists for the item.
        if (existing != null && !duplicate)
        {
            _factory.SetActiveDockable(existing);
            return;
        }
        // New documents take the current LoadContainers value.
        var vm = new AssetDocumentViewModel(item, filter, LoadContainers);
        var doc = new Document { Title = item.Name, Content = View(vm), Context = vm };
        _factory.AddDockable(_documents, doc);
        _factory.SetActiveDockable(doc);
    }

    private static IStorageProvider Storage => App.MainWindow!.StorageProvider;

    public async Task FileOpen()
    {
        var files = await Storage.OpenFilePickerAsync(new FilePickerOpenOptions { Title = "Open", AllowMultiple = true });
        await OpenFiles(files.Select(f => f.Path.LocalPath).ToList());
    }

    public async Task OpenFiles(IReadOnlyList<string> paths)
    {
        // Each error is shown in its own message box, one after the other.
        foreach (var error in await Workspace.LoadFiles(paths))
            await MessageBoxUtil.ShowDialog("Could not open file", error);
    }

    public async Task FileOpenFolder()
    {
        var folders = await Storage.OpenFolderPickerAsync(new FolderPickerOpenOptions { Title = "Open Folder" });
        if (folders.Count > 0)
            await OpenFolder(folders[0].Path.LocalPath);
    }

    /// <summary>
    /// Only files directly inside the folder are considered, in path order, and only those that
    /// IsSerializedFile accepts.
    /// </summary>
    public async Task OpenFolder(string folder) =>
        await Workspace.LoadFiles(Directory.GetFiles(folder).Order().Where(SerializedFile.IsSerializedFile).ToList());

    /// <summary>
    /// Saves the explorer's selected item over its own path, changed or not; with no selection
    /// nothing happens.
    /// </summary>
    public void FileSave() => ExplorerTool.SelectedItem?.Save(ExplorerTool.SelectedItem.FilePath);

    public async Task FileSaveAs()
    {
        var item = ExplorerTool.SelectedItem;
        if (item == null)
            return;
        var file = await Storage.SaveFilePickerAsync(new FilePickerSaveOptions { Title = "Save As", SuggestedFileName = item.Name });
        if (file != null)
            item.Save(file.Path.LocalPath);
    }

    public void FileSaveAll()
    {
        // Only items marked Changed are written.
        foreach (var item in Workspace.RootItems.Where(i => i.Changed))
            item.Save(item.FilePath);
    }

    public async Task FileCloseAll()
    {
        if (Workspace.RootItems.Any(i => i.Changed))
        {
            var answer = await MessageBoxUtil.ShowDialog("Unsaved changes", "Save the changed files before closing?", MessageBoxType.YesNoCancel);
            // A means yes and saves first, B means no and closes without saving, and C or a dialog
            // closed without a button aborts.
            if (answer is MessageBoxResult.C or MessageBoxResult.Unknown)
                return;
            if (answer == MessageBoxResult.A)
                FileSaveAll();
        }
        // Copied with ToList because RemoveDockable changes the collection being walked.
        foreach (var doc in _documents.VisibleDockables!.ToList())
            _factory.RemoveDockable(doc, false);
        Workspace.RootItems.Clear();
        // An empty selection tells the listening panels to drop the assets of the closed files.
        WeakReferenceMessenger.Default.Send(new AssetsSelectedMessage(Array.Empty<AssetInst>()));
    }

    public void ViewDuplicateTab()
    {
        // The copy keeps the item and the filter; its container setting comes from the current
        // LoadContainers.
        if (ActiveDocument is { } doc)
            OpenDocument(doc.Item, doc.Filter, true);
    }

    partial void OnLoadContainersChanged(bool value)
    {
        // Setting ShowContainers reloads each document's list, and also loads containers when the
        // value is true.
        foreach (var doc in _documents.VisibleDockables!)
            ((AssetDocumentViewModel)doc.Context!).ShowContainers = value;
    }

    public bool DockWorkspaceExplorerVisible { get => IsVisible(_explorer); set => SetVisible(_explorer, value); }
    public bool DockHierarchyVisible { get => IsVisible(_hierarchy); set => SetVisible(_hierarchy, value); }
    public bool DockInspectorVisible { get => IsVisible(_inspector); set => SetVisible(_inspector, value); }
    public bool DockPreviewerVisible { get => IsVisible(_previewer); set => SetVisible(_previewer, value); }

    private bool IsVisible(Tool tool) => _toolHomes[tool].VisibleDockables!.Contains(tool);

    private void SetVisible(Tool tool, bool visible)
    {
        // The tool is already in the requested state, so there is nothing to do.
        if (visible == IsVisible(tool))
            return;
        // Showing re-adds the tool to the dock it started in and makes it active; hiding removes
        // it, and its home stays in _toolHomes so it can return there.
        if (visible)
        {
            _factory.AddDockable(_toolHomes[tool], tool);
            _factory.SetActiveDockable(tool);
        }
        else
            _factory.RemoveDockable(tool, false);
        RaiseToolVisibility();
    }

    /// <summary>
    /// An empty name means all properties changed, so the four Dock…Visible flags are read again.
    /// </summary>
    private void RaiseToolVisibility() => OnPropertyChanged(string.Empty);

    public async Task ShowAssetInfoDialog() => await DialogHost.Show(new AssetInfoViewModel(Workspace));

    public async Task ShowSearchBytesDialog() => await DialogHost.Show(new SearchBytesViewModel(Workspace));

    public async Task ShowOptionsDialog()
    {
        // Starts from the settings on disk, not the current in-memory values; null means Cancel.
        var settings = await DialogHost.Show(new OptionsViewModel(Settings.Load()));
        if (settings == null)
            return;
        // Saved before being applied; setting LoadContainers updates the open documents through
        // OnLoadContainersChanged when the value changes.
        settings.Save();
        LoadContainers = settings.LoadContainers;
        HierarchyTool.SortAlphabetically = settings.SortAlphabetically;
    }
}
