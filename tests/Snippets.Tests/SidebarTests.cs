/*
 * Drives sidebar, label and snippet edits through their view models and commands. Each test checks
 * the sync rows queued and the values read back after ResetContext. NewItem and NewSnippet add
 * rows through the store alone. Queued drains the queue and returns each row as "type state key"
 * for exact comparison. MainViewModel builds a MainWindowVM without its constructor for the
 * commands, and Feedback answers in place of the view, giving the commands the selected snippet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Snippets.Storage;
using Snippets.ViewModels;
using Xunit;

/// <summary>
/// The sidebar jobs through their commands and view models. No library view model stays alive
/// while a sidebar item is saved: its change handler refreshes a WPF collection view. Each test
/// starts and ends with an empty sync queue.
/// </summary>
[Collection("store")]
public class SidebarTests : IDisposable
{
    private readonly SnippetStore _store;

    public SidebarTests(StoreFixture fixture)
    {
        _store = fixture.Store;
        // Drains rows left by earlier tests on the shared store, so the first Queued call here
        // sees only this test's rows.
        Queued();
    }

    public void Dispose()
    {
        Queued();
    }

    private List<string> Queued()
    {
        List<string> rows = new List<string>();
        for (PendingChange change = _store.SyncQueue.GetNextChange(); change != null; change = _store.SyncQueue.GetNextChange()) {
            rows.Add(change.ItemType + " " + change.ItemState + " " + change.ItemKey);
            change.Acknowledge();
        }
        return rows;
    }

    private SidebarItem NewItem(string name, SidebarItemTypeEnum type, SidebarItem parent)
    {
        // Adding through the store alone queues nothing. GroupIsRenamedThroughItsViewModel finds
        // only the Edited row after using this helper.
        SidebarItem item = new SidebarItem { Name = name, Type = type, Parent = parent };
        _store.Add(item);
        return item;
    }

    private Snippet NewSnippet()
    {
        Snippet snippet = new Snippet { Name = "Snippet", DateAdded = DateTime.Now, DateModified = DateTime.Now };
        _store.Add(snippet);
        return snippet;
    }

    [Fact]
    public void NewFolderUnderTheLibraryIsStoredLastAndSelected()
    {
        // Root items already in order, so creating the folder saves no other item.
        SidebarIndexHelper.ReindexChildren(null);
        // The index the new folder is expected to take as the last root item.
        long next = SidebarIndexHelper.GetNextIndex(null);
        LibraryElementVM library = new LibraryElementVM(null, null);
        // The library view model is disposed in finally so it never outlives the test.
        try {
            library.CreateFolderCommand.Execute(null);
            FolderVM folder = library.Children.OfType<FolderVM>().Single(f => f.IsSelected);
            Assert.Equal(SidebarItemTypeEnum.Folder, folder.Type);
            Assert.Equal(next, folder.Index);
            Assert.True(folder.IsExpanded);
            // Creating the folder queues exactly one New row, so no other item was saved.
            Assert.Equal(new[] { "SidebarItem New " + folder.Key }, Queued());
            _store.ResetContext();
            // A null parent after the reload means the folder was stored at the root.
            Assert.Null(_store.GetSidebarItemByKey(folder.Key).Parent);
        } finally {
            library.Dispose();
        }
    }

    [Fact]
    public void GroupIsRenamedThroughItsViewModel()
    {
        SidebarItem item = NewItem("Group", SidebarItemTypeEnum.Group, null);
        GroupVM group = new GroupVM(item, null, null);
        group.Name = "Renamed";
        // An empty name is refused without an exception and "Renamed" is kept, so only one Edited
        // row is queued.
        group.Name = "";
        Assert.Equal(new[] { "SidebarItem Edited " + item.Key }, Queued());
        _store.ResetContext();
        Assert.Equal("Renamed", _store.GetSidebarItemByKey(item.Key).Name);
    }

    [Fact]
    public void DeletingAGroupKeepsItsSnippets()
    {
        SidebarItem item = NewItem("Group", SidebarItemTypeEnum.Group, null);
        Snippet snippet = NewSnippet();
        snippet.Groups.Add(item);
        _store.Update(snippet);
        GroupVM group = new GroupVM(item, null, null);
        // The view model lists the one snippet linked to the group.
        Assert.Single(group.Snippets);

        // Deleting the group unlinks the snippet and queues a Snippet Edited row for it. Contains
        // is used because the delete may queue other rows too.
        group.DeleteCommand.Execute(null);
        Assert.Empty(group.Snippets);
        group.Dispose();
        Assert.Contains("Snippet Edited " + snippet.Key, Queued());
        _store.ResetContext();
        Assert.Null(_store.GetSidebarItemByKey(item.Key));
        Assert.Empty(_store.GetSnippetByKey(snippet.Key).Groups);
    }

    [Fact]
    public void DeletingAFolderDeletesItsChildren()
    {
        SidebarItem folder = NewItem("Folder", SidebarItemTypeEnum.Folder, null);
        SidebarItem inner = NewItem("Inner", SidebarItemTypeEnum.Folder, folder);
        SidebarItem group = NewItem("Group", SidebarItemTypeEnum.Group, inner);

        // Deleting the top folder also removes the nested folder and the group below it, two
        // levels down.
        new FolderVM(folder, null, null).DeleteCommand.Execute(null);
        _store.ResetContext();
        Assert.Null(_store.GetSidebarItemByKey(folder.Key));
        Assert.Null(_store.GetSidebarItemByKey(inner.Key));
        Assert.Null(_store.GetSidebarItemByKey(group.Key));
    }

    [Fact]
    public void HiddenHighlightLeavesTheHighlightsEntry()
    {
        HighlightsElementVM highlights = new HighlightsElementVM();
        HighlightVM highlight = highlights.Children.Cast<HighlightVM>().First();
        // Hiding removes the highlight from the entry's children and stores IsHidden.
        highlight.HideCommand.Execute(null);
        Assert.DoesNotContain(highlight, highlights.Children);
        highlights.Dispose();
        _store.ResetContext();
        Assert.True(_store.GetHighlightByKey(highlight.Key).IsHidden);
    }

    [Fact]
    public void LabelIsRenamedThroughItsViewModel()
    {
        Label label = new Label { Name = "Label" };
        _store.Add(label);
        LabelsElementVM labels = new LabelsElementVM();
        // Setting Name on the child view model saves the rename without any further call.
        labels.Children.Single(l => l.Key == label.Key).Name = "Renamed";
        labels.Dispose();
        _store.ResetContext();
        Assert.Equal("Renamed", _store.GetLabelByKey(label.Key).Name);
    }

    [Fact]
    public void DeletingALabelKeepsItsSnippets()
    {
        // The view model is built before the label exists, yet the label is then found in its
        // Children.
        LabelsElementVM labels = new LabelsElementVM();
        Label label = new Label { Name = "Label" };
        _store.Add(label);
        Snippet snippet = NewSnippet();
        snippet.Labels.Add(label);
        _store.Update(snippet);
        LabelVM vm = labels.Children.Cast<LabelVM>().Single(l => l.Key == label.Key);

        // The label disappears from the list and from the snippet, but the snippet itself stays.
        vm.DeleteCommand.Execute(null);
        Assert.DoesNotContain(vm, labels.Children);
        labels.Dispose();
        _store.ResetContext();
        Assert.Null(_store.GetLabelByKey(label.Key));
        Assert.Empty(_store.GetSnippetByKey(snippet.Key).Labels);
    }

    [Fact]
    public void SnippetDetailEditIsSavedAndQueued()
    {
        Snippet snippet = NewSnippet();
        SnippetVM vm = SnippetVM.CreateFor(snippet);
        vm.Snippet_Title = "Edited";
        // Each property setter saves and queues its own Edited row, which gives two identical
        // rows.
        vm.Snippet_IsLocked = true;
        Assert.Equal(new[] { "Snippet Edited " + snippet.Key, "Snippet Edited " + snippet.Key }, Queued());
        _store.ResetContext();
        Snippet saved = _store.GetSnippetByKey(snippet.Key);
        Assert.Equal("Edited", saved.Name);
        Assert.True(saved.IsLocked);
    }

    [Fact]
    public void BlankSnippetTitleIsRefused()
    {
        Snippet snippet = NewSnippet();
        // A whitespace-only title throws ArgumentException, and nothing is queued or saved.
        Assert.Throws<ArgumentException>(() => SnippetVM.CreateFor(snippet).Snippet_Title = " ");
        Assert.Empty(Queued());
        _store.ResetContext();
        Assert.Equal("Snippet", _store.GetSnippetByKey(snippet.Key).Name);
    }

    /// <summary>
    /// The main window's view model lists every snippet when it is built, which the hidden
    /// Include paths stop here; the commands get one with only the parts they read.
    /// </summary>
    private static MainWindowVM MainViewModel(IViewFeedback feedback)
    {
        // GetUninitializedObject runs no constructor. Only ViewFeedback and Sidebar are set, so
        // any other member a command reads stays null or default.
        MainWindowVM main = (MainWindowVM)FormatterServices.GetUninitializedObject(typeof(MainWindowVM));
        typeof(MainWindowVM).GetProperty("ViewFeedback").SetValue(main, feedback);
        // The sidebar is also built without a constructor. Tests set only its SelectedNode.
        typeof(MainWindowVM).GetProperty("Sidebar").SetValue(main, FormatterServices.GetUninitializedObject(typeof(SidebarVM)));
        return main;
    }

    [Fact]
    public void NewSnippetAndLabelChangesAreQueued()
    {
        Feedback feedback = new Feedback();
        MainWindowVM main = MainViewModel(feedback);
        new NewSnippetCommand(main).Execute(null);
        // The trailing key is cut off because the new snippet's key is not known before the
        // command runs.
        Assert.Equal(new[] { "Snippet New" }, Queued().Select(row => row.Remove(row.LastIndexOf(' '))));

        SidebarItem item = NewItem("Group", SidebarItemTypeEnum.Group, null);
        GroupVM group = new GroupVM(item, null, null);
        // With a group selected, the command queues a New row with empty source code, then an
        // Edited row whose single action value is an array holding the group's key.
        main.Sidebar.SelectedNode = group;
        new NewSnippetCommand(main).Execute(null);
        group.Dispose();
        PendingChange change = _store.SyncQueue.GetNextChange();
        SnippetContract created = Assert.IsType<SnippetContract>(change.ItemData);
        Assert.Equal("Snippet New " + created.Key, change.ItemType + " " + change.ItemState + " " + change.ItemKey);
        Assert.Equal(string.Empty, created.SourceCode);
        change.Acknowledge();
        change = _store.SyncQueue.GetNextChange();
        Assert.Equal("Snippet Edited " + created.Key, change.ItemType + " " + change.ItemState + " " + change.ItemKey);
        Assert.Equal(new[] { item.Key }, Assert.IsType<FieldEditActionContainer>(change.ItemData).Actions.Single().Value);
        change.Acknowledge();

        feedback.Selected = SnippetVM.CreateFor(_store.GetSnippetByKey(created.Key));
        // AddLabelCommand creates the label named by its parameter and attaches it to the snippet
        // Feedback reports as selected. It queues Label New and then Snippet Edited.
        new AddLabelCommand(main).Execute("Label");
        Label label = _store.FindLabelByName("Label");
        Assert.Equal(new[] { "Label New " + label.Key, "Snippet Edited " + created.Key }, Queued());
        // A LabelVM built directly on the stored label queues one Edited row for the rename and
        // one Deleted row for the delete.
        LabelVM vm = new LabelVM(label);
        vm.Name = "Renamed";
        Assert.Equal(new[] { "Label Edited " + label.Key }, Queued());
        vm.DeleteCommand.Execute(null);
        Assert.Equal(new[] { "Label Deleted " + label.Key }, Queued());
    }

    private sealed class Feedback : IViewFeedback
    {
        public SnippetVM Selected;

        /// <summary>
        /// SelectedSnippets returns null when nothing is selected. The other members do nothing,
        /// because the commands under test need only the selection.
        /// </summary>
        public IEnumerable<SnippetVM> SelectedSnippets() { return Selected == null ? null : new[] { Selected }; }
        public void RememberSortings() { }
        public void ApplySortings() { }
        public void SelectFirstSnippet() { }
        public void FocusCodeEditor() { }
        public void MoveSelectionToNextSnippet() { }
        public void ScrollToSelectedSnippet() { }
        public void PrepareSnippetsListShow() { }
        public void PrepareSnippetsTableShow() { }
        public void SelectSnippet(SnippetVM snippet) { }
        public void UnSelectSnippet(SnippetVM snippet) { }
        public void SelectSnippets(IEnumerable<SnippetVM> snippets) { }
    }
}
