/*
 * Runs the SnippetStore shared through the "store" collection against its SQLite database. The
 * tests cover the first start, add, update and delete round trips for sidebar items and snippets,
 * and the replacement of a database file that is not SQLite. Each test calls ResetContext between
 * writing and reading back, then looks items up again by key. Listen records the store's added,
 * changed and removing notices as text, so a test can assert their exact order.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Snippets.Storage;
using Xunit;

[Collection("store")]
public class DataLayerTests
{
    private readonly StoreFixture _fixture;
    /// <summary>
    /// xUnit builds a new class instance for each test, so this list holds only the current test's
    /// notices.
    /// </summary>
    private readonly List<string> _events = new List<string>();

    public DataLayerTests(StoreFixture fixture)
    {
        _fixture = fixture;
    }

    private void Listen()
    {
        // Each notice becomes "verb TypeName key", which is the form the asserts compare against.
        _fixture.Store.Subscribe(new EntityAddedHandler((t, k, e) => _events.Add("added " + t.Name + " " + k)));
        _fixture.Store.Subscribe(new EntityChangedHandler((t, k, e) => _events.Add("changed " + t.Name + " " + k)));
        _fixture.Store.Subscribe(new EntityRemovingHandler((t, k, e) => _events.Add("removing " + t.Name + " " + k)));
    }

    [Fact]
    public void FirstStartCreatesTheDatabaseAndImportsTheHighlights()
    {
        // The database is expected under DataHome, because XDG_DATA_HOME points there and the last
        // test restores it to that value.
        string db = Path.Combine(_fixture.DataHome, StringResources.AppDataDir, StringResources.SnippetsDatabase);
        Assert.True(File.Exists(db));
        List<Highlight> highlights = _fixture.Store.GetAllHighlights().ToList();
        Assert.True(highlights.Count > 1);
        // Of the imported highlights, exactly one may be flagged as the default.
        Assert.Single(highlights, h => h.IsDefault);
        Assert.Equal(VersionInfo.GetVersion(), _fixture.Store.Settings.App_Version);
        // The store is already set up, so a second Initialize throws InvalidStateException.
        Assert.Throws<InvalidStateException>(() => _fixture.Store.Initialize());
    }

    [Fact]
    public void SidebarItemIsAddedChangedAndDeleted()
    {
        Listen();
        SnippetStore store = _fixture.Store;
        SidebarItem parent = new SidebarItem { Name = "Parent", Type = SidebarItemTypeEnum.Folder };
        store.Add(parent);
        SidebarItem child = new SidebarItem { Name = "Child", Type = SidebarItemTypeEnum.Group, Parent = parent, Index = 3 };
        store.Add(child);
        child.Name = "Renamed";
        store.Update(child);
        store.ResetContext();

        SidebarItem read = store.GetSidebarItemByKey(child.Key);
        Assert.Equal("Renamed", read.Name);
        Assert.Equal(SidebarItemTypeEnum.Group, read.Type);
        Assert.Equal(3, read.Index);
        // The parent link survives the reload and is compared by key, because the instances
        // differ.
        Assert.Equal(parent.Key, read.Parent.Key);

        store.Delete(read);
        store.ResetContext();
        Assert.Null(store.GetSidebarItemByKey(child.Key));
        // The exact list shows two adds, one change for the rename, and a removing notice for the
        // delete, with nothing else raised.
        Assert.Equal(new[] { "added SidebarItem " + parent.Key, "added SidebarItem " + child.Key, "changed SidebarItem " + child.Key, "removing SidebarItem " + child.Key }, _events);
    }

    [Fact]
    public void SnippetIsAddedChangedAndDeletedWithItsLinks()
    {
        Listen();
        SnippetStore store = _fixture.Store;
        SidebarItem group = new SidebarItem { Name = "G", Type = SidebarItemTypeEnum.Group };
        store.Add(group);
        Label label = new Label { Name = "L" };
        store.Add(label);
        Snippet snippet = new Snippet { Name = "S", SourceCode = "code", DateAdded = DateTime.Now, DateModified = DateTime.Now, Highlight = store.GetDefaultHighlight() };
        snippet.Groups.Add(group);
        snippet.Labels.Add(label);
        store.Add(snippet);
        DateTime before = snippet.DateModified;
        // Setting DateRemoved is what puts the snippet in the trash, and the update must not move
        // DateModified back.
        snippet.DateRemoved = DateTime.Now;
        store.Update(snippet);
        store.ResetContext();

        Snippet read = store.GetSnippetByKey(snippet.Key);
        Assert.True(read.IsInTrash);
        Assert.True(read.DateModified >= before);
        Assert.Equal(group.Key, read.Groups.Single().Key);
        Assert.Equal(label.Key, read.Labels.Single().Key);
        Assert.True(read.Highlight.IsDefault);

        store.Delete(read);
        store.ResetContext();
        Assert.Null(store.GetSnippetByKey(snippet.Key));
        // Deleting the snippet also removes its link from the group, but the group itself remains.
        Assert.Empty(store.GetSidebarItemByKey(group.Key).Snippets);
        Assert.Contains("changed Snippet " + snippet.Key, _events);
        // The removal is the last notice, so deleting the snippet raised nothing after it.
        Assert.Equal("removing Snippet " + snippet.Key, _events.Last());
    }

    [Fact]
    public void InvalidDatabaseFileIsReplacedAtStart()
    {
        // A separate home folder under DataHome keeps the shared database untouched.
        string home = Path.Combine(_fixture.DataHome, "other");
        string folder = Path.Combine(home, StringResources.AppDataDir);
        Directory.CreateDirectory(folder);
        string db = Path.Combine(folder, StringResources.SnippetsDatabase);
        File.WriteAllText(db, "not a database");
        // The test relies on the bootstrapper finding its folder through XDG_DATA_HOME. The
        // finally block restores the variable so that later tests resolve the fixture's folder
        // again.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        try {
            DatabaseBootstrapper bootstrapper = new DatabaseBootstrapper(_fixture.Store);
            using (SQLiteConnection connection = new SQLiteConnection(bootstrapper.GetConnectionString())) {
                connection.Open();
                SQLiteCommand count = new SQLiteCommand(StringResources.GetCountOfTablesCommand, connection);
                // The text file was replaced by a new database that holds at least nine tables.
                Assert.True((long)count.ExecuteScalar() >= 9);
            }
        }
        finally {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _fixture.DataHome);
        }
    }
}
