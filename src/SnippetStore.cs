/*
 * A single, process-wide store over an Entity Framework object context that looks up, adds,
 * updates, copies into and deletes labels, licenses, sidebar items, highlights and snippets.
 * GetInstance returns the instance built by the static constructor, and Initialize must run once
 * before other members, because it creates the context, settings and sync queue that they use.
 * Every Add, Update, UpdateFrom and Delete commits through SaveChanges on the shared context and
 * notifies subscribers: added and changed events fire after the save, and removing events fire
 * before the delete. Predicate lookups evaluate their predicate in memory over the rows, using
 * small key or name filter objects.
 */
using System;

using System.Collections.Generic;

using System.Data.Entity;

using System.Data.Entity.Core.Objects;

using System.Data.SQLite;

using System.Linq;

using Snippets.Storage;

#pragma warning disable 1591

internal sealed partial class SnippetStore : IEntityStorage, IDisposable {
    
    /// <summary>
    /// This plain provider connection string is used only by RunRawStatement, which works outside
    /// the object context.
    /// </summary>
    private string _connectionString;
    
    /// <summary>
    /// This entity connection string is shared by the context, settings and sync queue, and is kept
    /// so that ResetContext can build a fresh context.
    /// </summary>
    private string _contextConnectionString;
    
    /// <summary>
    /// All reads and writes go through this one context; it is null until Initialize runs and is
    /// replaced by ResetContext.
    /// </summary>
    private SnippetsContext _context;
    
    private ISettingsAccessor _settings;
    
    private ISyncQueue _syncQueue;
    
    /// <summary>
    /// The flag is set only at the end of Initialize, so a second call throws, while a call that
    /// fails partway leaves it false.
    /// </summary>
    private bool _initialized;
    
    /// <summary>
    /// The events are private, so outside code can attach handlers only through the Subscribe and
    /// Unsubscribe overloads.
    /// </summary>
    private event EntityAddedHandler EntityAdded;
    
    private event EntityRemovingHandler EntityRemoving;
    
    private event EntityChangedHandler EntityChanged;
    
    private static SnippetStore _instance;
    
    /// <summary>
    /// The instance is created eagerly, but no database work happens before Initialize.
    /// </summary>
    static SnippetStore() {
        _instance = new SnippetStore();
    }
    
    private SnippetStore() {
        _initialized = false;
    }
    
    public static SnippetStore GetInstance() {
        return _instance;
    }
    
    /// <summary>
    /// Order matters here: the bootstrapper supplies the connection strings before the logger,
    /// context, settings and sync queue are built from them, and highlights are imported and the
    /// version is stamped only after those objects exist.
    /// </summary>
    public void Initialize() {
        if (_initialized) {
            throw new InvalidStateException(StringResources.GetString(-1183898123));
        }
        DatabaseBootstrapper bootstrapper = new DatabaseBootstrapper(this);
        _contextConnectionString = bootstrapper.BuildEntityConnectionString();
        _connectionString = bootstrapper.GetConnectionString();
        Logger.Configure(new AppDataLocation(bootstrapper.GetArchiveDirectory()));
        _context = new SnippetsContext(_contextConnectionString);
        _settings = new SettingsStore(_contextConnectionString);
        _syncQueue = new SyncQueueStore(_contextConnectionString);
        bootstrapper.ImportHighlights();
        _settings.App_Version = VersionInfo.GetVersion();
        _initialized = true;
    }
    
    /// <summary>
    /// This relies on Initialize having stored the entity connection string; the old context is
    /// disposed before the replacement is assigned.
    /// </summary>
    public void ResetContext() {
        Dispose();
        _context = new SnippetsContext(_contextConnectionString);
    }
    
    /// <summary>
    /// Only the context is disposed; the settings and sync queue objects are not touched here.
    /// </summary>
    public void Dispose() {
        _context.Dispose();
    }
    
    public ISettingsAccessor Settings {
        get { return _settings; }
    }
    
    public ISyncQueue SyncQueue {
        get { return _syncQueue; }
    }
    
    public IEnumerable<Label> GetAllLabels() {
        return _context.GetLabels();
    }
    
    /// <summary>
    /// AsEnumerable makes the predicate run in memory over every label row, and Where defers the
    /// read until the result is enumerated.
    /// </summary>
    public IEnumerable<Label> GetAllLabels(Func<Label, bool> pred) {
        return _context.GetLabels().AsEnumerable().Where(pred);
    }
    
    /// <summary>
    /// This returns null when no label matches, and the first match wins when several do.
    /// </summary>
    public Label GetFirstLabel(Func<Label, bool> pred) {
        return _context.GetLabels().AsEnumerable().FirstOrDefault(pred);
    }
    
    /// <summary>
    /// The comparison is an exact, case-sensitive match on the name, so of several labels with the
    /// same name the first one read is returned.
    /// </summary>
    public Label FindLabelByName(string name) {
        LabelNameFilter filter = new LabelNameFilter();
        filter.Name = name;
        return GetFirstLabel(filter.Matches);
    }
    
    public Label GetLabelByKey(string key) {
        LabelKeyFilter filter = new LabelKeyFilter();
        filter.Key = key;
        return GetFirstLabel(filter.Matches);
    }
    
    /// <summary>
    /// The label is attached only when it is Detached, so an entity the context already tracks is
    /// just saved; EntityAdded fires only after SaveChanges returns.
    /// </summary>
    public void Add(Label item) {
        if (item.EntityState == EntityState.Detached) {
            _context.GetLabels().AddObject(item);
        }
        Save();
        OnEntityAdded(item.GetType(), item.Key, item);
    }
    
    /// <summary>
    /// The entity is marked Modified so its scalar values are written, and its current values are
    /// copied onto the tracked entry with the same key before saving.
    /// </summary>
    public void Update(Label item) {
        _context.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
        _context.GetLabels().ApplyCurrentValues(item);
        Save();
        OnEntityChanged(item.GetType(), item.Key, item);
    }
    
    /// <summary>
    /// The source is detached first, so the save does not persist it in its own right; only the
    /// name is copied onto item.
    /// </summary>
    public void UpdateFrom(Label item, Label source) {
        _context.ObjectStateManager.ChangeObjectState(source, EntityState.Detached);
        item.Name = source.Name;
        Save();
        OnEntityChanged(item.GetType(), item.Key, item);
    }
    
    /// <summary>
    /// EntityRemoving fires before DeleteObject, so handlers can still read the entity, and it
    /// fires even if the save later fails.
    /// </summary>
    public void Delete(Label item) {
        OnEntityRemoving(item.GetType(), item.Key, item);
        _context.GetLabels().DeleteObject(item);
        Save();
    }
    
    public IEnumerable<License> GetAllLicenses() {
        return _context.License;
    }
    
    public IEnumerable<License> GetAllLicenses(Func<License, bool> pred) {
        return _context.License.AsEnumerable().Where(pred);
    }
    
    public License GetFirstLicense(Func<License, bool> pred) {
        return _context.License.AsEnumerable().FirstOrDefault(pred);
    }
    
    public License GetLicenseByKey(string key) {
        LicenseKeyFilter filter = new LicenseKeyFilter();
        filter.Key = key;
        return GetFirstLicense(filter.Matches);
    }
    
    /// <summary>
    /// This follows the same attach, save and notify order as the label overload.
    /// </summary>
    public void Add(License item) {
        if (item.EntityState == EntityState.Detached) {
            _context.License.AddObject(item);
        }
        Save();
        OnEntityAdded(item.GetType(), item.Key, item);
    }
    
    public void Update(License item) {
        _context.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
        _context.License.ApplyCurrentValues(item);
        Save();
        OnEntityChanged(item.GetType(), item.Key, item);
    }
    
    /// <summary>
    /// The name and text are copied after source is detached, as for labels.
    /// </summary>
    public void UpdateFrom(License item, License source) {
        _context.ObjectStateManager.ChangeObjectState(source, EntityState.Detached);
        item.Name = source.Name;
        item.Text = source.Text;
        Save();
        OnEntityChanged(item.GetType(), item.Key, item);
    }
    
    public void Delete(License item) {
        OnEntityRemoving(item.GetType(), item.Key, item);
        _context.License.DeleteObject(item);
        Save();
    }
    
    public IEnumerable<SidebarItem> GetAllSidebarItems() {
        return _context.GetSidebarItems();
    }
    
    public IEnumerable<SidebarItem> GetAllSidebarItems(Func<SidebarItem, bool> pred) {
        return _context.GetSidebarItems().AsEnumerable().Where(pred);
    }
    
    public SidebarItem GetFirstSidebarItem(Func<SidebarItem, bool> pred) {
        return _context.GetSidebarItems().AsEnumerable().FirstOrDefault(pred);
    }
    
    public SidebarItem GetSidebarItemByKey(string key) {
        SidebarKeyFilter filter = new SidebarKeyFilter();
        filter.Key = key;
        return GetFirstSidebarItem(filter.Matches);
    }
    
    /// <summary>
    /// Sidebar items follow the same Detached check and add-after-save event as the other entity
    /// types.
    /// </summary>
    public void Add(SidebarItem item) {
        if (item.EntityState == EntityState.Detached) {
            _context.GetSidebarItems().AddObject(item);
        }
        Save();
        OnEntityAdded(item.GetType(), item.Key, item);
    }
    
    public void Update(SidebarItem item) {
        _context.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
        _context.GetSidebarItems().ApplyCurrentValues(item);
        Save();
        OnEntityChanged(item.GetType(), item.Key, item);
    }
    
    /// <summary>
    /// The parent comes from the caller, not from source, and Index is copied unchanged, with no
    /// reindexing of siblings.
    /// </summary>
    public void UpdateFrom(SidebarItem item, SidebarItem source, SidebarItem parent) {
        _context.ObjectStateManager.ChangeObjectState(source, EntityState.Detached);
        item.Name = source.Name;
        item.IsExpanded = source.IsExpanded;
        item.SmartGroupFilter = source.SmartGroupFilter;
        item.Index = source.Index;
        item.Parent = parent;
        Save();
        OnEntityChanged(item.GetType(), item.Key, item);
    }
    
    public void Delete(SidebarItem item) {
        OnEntityRemoving(item.GetType(), item.Key, item);
        _context.GetSidebarItems().DeleteObject(item);
        Save();
    }
    
    public IEnumerable<Highlight> GetAllHighlights() {
        return _context.Highlights;
    }
    
    public IEnumerable<Highlight> GetAllHighlights(Func<Highlight, bool> pred) {
        return _context.Highlights.AsEnumerable().Where(pred);
    }
    
    public Highlight GetFirstHighlight(Func<Highlight, bool> pred) {
        return _context.Highlights.AsEnumerable().FirstOrDefault(pred);
    }
    
    public Highlight GetHighlightByKey(string key) {
        HighlightKeyFilter filter = new HighlightKeyFilter();
        filter.Key = key;
        return GetFirstHighlight(filter.Matches);
    }
    
    /// <summary>
    /// A highlight flagged IsDefault is preferred, otherwise the first row is used; when no
    /// highlights exist, First throws.
    /// </summary>
    public Highlight GetDefaultHighlight() {
        Highlight highlight = GetFirstHighlight(h => h.IsDefault);
        return highlight ?? _context.Highlights.First();
    }
    
    public void Add(Highlight item) {
        if (item.EntityState == EntityState.Detached) {
            _context.Highlights.AddObject(item);
        }
        Save();
        OnEntityAdded(item.GetType(), item.Key, item);
    }
    
    public void Update(Highlight item) {
        _context.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
        _context.Highlights.ApplyCurrentValues(item);
        Save();
        OnEntityChanged(item.GetType(), item.Key, item);
    }
    
    public void UpdateFrom(Highlight item, Highlight source) {
        _context.ObjectStateManager.ChangeObjectState(source, EntityState.Detached);
        item.Name = source.Name;
        item.IsHidden = source.IsHidden;
        item.IsDefault = source.IsDefault;
        item.Config = source.Config;
        // When source is the default, the flag is cleared on every other highlight, so exactly one
        // default remains after the save; saving a non-default leaves the others untouched.
        if (source.IsDefault) {
            List<Highlight> others = _context.Highlights.Where(h => h.Key != item.Key).ToList();
            foreach (Highlight other in others) {
                other.IsDefault = false;
            }
        }
        Save();
        OnEntityChanged(item.GetType(), item.Key, item);
    }
    
    public void Delete(Highlight item) {
        OnEntityRemoving(item.GetType(), item.Key, item);
        _context.Highlights.DeleteObject(item);
        Save();
    }
    
    /// <summary>
    /// Four Include paths, named by string resources, make related entities load together with each
    /// snippet.
    /// </summary>
    private ObjectQuery<Snippet> GetSnippetQuery() {
        return _context.GetSnippets()
            .Include(StringResources.GetString(-1183898240))
            .Include(StringResources.GetString(-1183898548))
            .Include(StringResources.GetString(-1183898458))
            .Include(StringResources.GetString(-1183898189));
    }
    
    public IEnumerable<Snippet> GetAllSnippets() {
        return GetSnippetQuery();
    }
    
    public IEnumerable<Snippet> GetAllSnippets(Func<Snippet, bool> pred) {
        return GetSnippetQuery().AsEnumerable().Where(pred);
    }
    
    /// <summary>
    /// Unlike GetAllSnippets, this reads the bare snippet set without the Include paths.
    /// </summary>
    public Snippet GetFirstSnippet(Func<Snippet, bool> pred) {
        return _context.GetSnippets().AsEnumerable().FirstOrDefault(pred);
    }
    
    public Snippet GetSnippetByKey(string key) {
        SnippetKeyFilter filter = new SnippetKeyFilter();
        filter.Key = key;
        return GetFirstSnippet(filter.Matches);
    }
    
    public void Add(Snippet item) {
        if (item.EntityState == EntityState.Detached) {
            _context.GetSnippets().AddObject(item);
        }
        Save();
        OnEntityAdded(item.GetType(), item.Key, item);
    }
    
    public void Update(Snippet item) {
        // DateModified is stamped with local time before the shared save path runs.
        item.DateModified = DateTime.Now;
        UpdateWithoutStamp(item);
    }
    
    /// <summary>
    /// This saves changes to the snippet and raises the changed event; the modification time is
    /// left as it is.
    /// </summary>
    public void UpdateWithoutStamp(Snippet item) {
        _context.ObjectStateManager.ChangeObjectState(item, EntityState.Modified);
        _context.GetSnippets().ApplyCurrentValues(item);
        Save();
        OnEntityChanged(item.GetType(), item.Key, item);
    }
    
    /// <summary>
    /// Scalar fields are copied from source, while the highlight, license, groups and labels are
    /// taken from the caller, and both collections are synced in place rather than replaced.
    /// </summary>
    public void UpdateFrom(Snippet item, Snippet source, Highlight highlight, License license, List<SidebarItem> groups, List<Label> labels) {
        _context.ObjectStateManager.ChangeObjectState(source, EntityState.Detached);
        item.Name = source.Name;
        item.Comment = source.Comment;
        item.Author = source.Author;
        item.SourceCode = source.SourceCode;
        item.DateAdded = source.DateAdded;
        item.DateModified = source.DateModified;
        item.DateLastUsed = source.DateLastUsed;
        item.DateRemoved = source.DateRemoved;
        item.ExpanderTrigger = source.ExpanderTrigger;
        item.ExportFileName = source.ExportFileName;
        item.IsLocked = source.IsLocked;
        item.IsStarred = source.IsStarred;
        item.RelatedUrl = source.RelatedUrl;
        item.Highlight = highlight;
        item.License = license;
        item.CopyWithLicense = source.CopyWithLicense;
        // Two passes make item.Groups match groups: for item {A, B} and groups {B, C}, the first
        // pass adds C, giving {A, B, C}, and the second removes A, giving {B, C}.
        foreach (SidebarItem group in groups) {
            if (!item.Groups.Contains(group)) {
                item.Groups.Add(group);
            }
        }
        // ToList takes a snapshot, because removing from the collection while enumerating it
        // directly would throw.
        foreach (SidebarItem group in item.Groups.ToList()) {
            if (!groups.Contains(group)) {
                item.Groups.Remove(group);
            }
        }
        // Labels are synced with the same add-then-remove passes as groups.
        foreach (Label label in labels) {
            if (!item.Labels.Contains(label)) {
                item.Labels.Add(label);
            }
        }
        foreach (Label label in item.Labels.ToList()) {
            if (!labels.Contains(label)) {
                item.Labels.Remove(label);
            }
        }
        Save();
        OnEntityChanged(item.GetType(), item.Key, item);
    }
    
    public void Delete(Snippet item) {
        OnEntityRemoving(item.GetType(), item.Key, item);
        _context.GetSnippets().DeleteObject(item);
        Save();
    }
    
    /// <summary>
    /// SaveChanges commits every pending change in the shared context, not only the entity the
    /// caller passed.
    /// </summary>
    private void Save() {
        _context.SaveChanges();
    }
    
    /// <summary>
    /// Each overload attaches to the event that matches its handler type, and adding the same
    /// handler twice makes it run twice.
    /// </summary>
    public void Subscribe(EntityAddedHandler handler) {
        EntityAdded += handler;
    }
    
    public void Unsubscribe(EntityAddedHandler handler) {
        EntityAdded -= handler;
    }
    
    public void Subscribe(EntityRemovingHandler handler) {
        EntityRemoving += handler;
    }
    
    public void Unsubscribe(EntityRemovingHandler handler) {
        EntityRemoving -= handler;
    }
    
    public void Subscribe(EntityChangedHandler handler) {
        EntityChanged += handler;
    }
    
    public void Unsubscribe(EntityChangedHandler handler) {
        EntityChanged -= handler;
    }
    
    /// <summary>
    /// This raiser is public, unlike the other two, so callers outside the store can announce an
    /// addition; each raiser does nothing when no handler is attached.
    /// </summary>
    public void OnEntityAdded(Type changedType, string key, object entity) {
        if (EntityAdded != null) {
            EntityAdded(changedType, key, entity);
        }
    }
    
    private void OnEntityRemoving(Type changedType, string key, object entity) {
        if (EntityRemoving != null) {
            EntityRemoving(changedType, key, entity);
        }
    }
    
    private void OnEntityChanged(Type changedType, string key, object entity) {
        if (EntityChanged != null) {
            EntityChanged(changedType, key, entity);
        }
    }
    
    /// <summary>
    /// The statement runs on its own connection outside the object context, with second filling {0}
    /// and first filling {1} of the resource template; the using blocks dispose the command and the
    /// connection.
    /// </summary>
    public void RunRawStatement(string first, string second) {
        using (SQLiteConnection connection = new SQLiteConnection(_connectionString)) {
            connection.Open();
            using (SQLiteCommand command = new SQLiteCommand(string.Format(StringResources.GetString(-1183898194), second, first), connection)) {
                command.ExecuteNonQuery();
            }
        }
    }
    
    private sealed partial class LabelNameFilter {
        /// <summary>
        /// The filters hold the value to compare and pass Matches as the predicate for the GetFirst
        /// lookups.
        /// </summary>
        public string Name;
        
        public bool Matches(Label x) {
            // String equality is ordinal and case-sensitive, so a null Name matches only labels
            // whose name is null.
            return x.Name == Name;
        }
    }
    
    private sealed partial class SnippetKeyFilter {
        /// <summary>
        /// Each key filter compares with == in the same way, with one class per entity type because
        /// each Matches takes a different parameter type.
        /// </summary>
        public string Key;
        
        public bool Matches(Snippet x) {
            return x.Key == Key;
        }
    }
    
    private sealed partial class LicenseKeyFilter {
        public string Key;
        
        public bool Matches(License x) {
            return x.Key == Key;
        }
    }
    
    private sealed partial class LabelKeyFilter {
        public string Key;
        
        public bool Matches(Label x) {
            return x.Key == Key;
        }
    }
    
    private sealed partial class SidebarKeyFilter {
        public string Key;
        
        public bool Matches(SidebarItem x) {
            return x.Key == Key;
        }
    }
    
    private sealed partial class HighlightKeyFilter {
        public string Key;
        
        public bool Matches(Highlight x) {
            return x.Key == Key;
        }
    }
}
