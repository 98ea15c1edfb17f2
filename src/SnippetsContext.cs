using System.Windows;
using System.Data.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using Snippets.Storage;
using Snippets.ViewModels;

/// <summary>
/// Entity Framework object context over the stored entity sets; every constructor binds to the
/// container named "ek".
/// </summary>
public sealed class SnippetsContext : ObjectContext
{
    #region Constructors

    /// <summary>
    /// Initializes a new SnippetsContext object using the named connection string of the application configuration file.
    /// </summary>
    public SnippetsContext() : base("name=ek", "ek")
    {
        // With lazy loading on, navigation properties load on first access instead of needing
        // explicit includes.
        this.ContextOptions.LazyLoadingEnabled = true;
    }

    /// <summary>
    /// Initialize a new SnippetsContext object.
    /// </summary>
    public SnippetsContext(string connectionString) : base(connectionString, "ek")
    {
        this.ContextOptions.LazyLoadingEnabled = true;
    }

    /// <summary>
    /// Initialize a new SnippetsContext object.
    /// </summary>
    public SnippetsContext(EntityConnection connection) : base(connection, "ek")
    {
        this.ContextOptions.LazyLoadingEnabled = true;
    }

    #endregion

    #region ObjectSet Properties

    /// <summary>
    /// Each set is created on first request and then cached in its field, so later calls return the
    /// same ObjectSet instance.
    /// </summary>
    public ObjectSet<Label> GetLabels()
    {
        if ((_Labels == null)) {
            _Labels = base.CreateObjectSet<Label>("Labels");
        }
        return _Labels;
    }
    private ObjectSet<Label> _Labels;

    /// <summary>
    /// Unlike the Get methods, License and Highlight are exposed as properties; both follow the
    /// same create-once caching.
    /// </summary>
    public ObjectSet<License> License {
        get {
            if ((_License == null)) {
                _License = base.CreateObjectSet<License>("License");
            }
            return _License;
        }
    }
    private ObjectSet<License> _License;

    public ObjectSet<SidebarItem> GetSidebarItems()
    {
        if ((_SidebarItems == null)) {
            _SidebarItems = base.CreateObjectSet<SidebarItem>("SidebarItems");
        }
        return _SidebarItems;
    }
    private ObjectSet<SidebarItem> _SidebarItems;

    public ObjectSet<Snippet> GetSnippets()
    {
        if ((_Snippets == null)) {
            _Snippets = base.CreateObjectSet<Snippet>("Snippets");
        }
        return _Snippets;
    }
    private ObjectSet<Snippet> _Snippets;

    internal ObjectSet<Meta> GetMetas()
    {
        if ((_Metas == null)) {
            _Metas = base.CreateObjectSet<Meta>("Metas");
        }
        return _Metas;
    }
    private ObjectSet<Meta> _Metas;

    internal ObjectSet<SyncQueue> GetSyncQueues()
    {
        if ((_SyncQueues == null)) {
            _SyncQueues = base.CreateObjectSet<SyncQueue>("SyncQueues");
        }
        return _SyncQueues;
    }
    private ObjectSet<SyncQueue> _SyncQueues;

    public ObjectSet<Highlight> Highlights {
        get {
            if ((_Highlights == null)) {
                _Highlights = base.CreateObjectSet<Highlight>("Highlights");
            }
            return _Highlights;
        }
    }
    private ObjectSet<Highlight> _Highlights;

    #endregion

    #region AddTo Methods

    /// <summary>
    /// Adds a new object to the Labels EntitySet.
    /// </summary>
    public void AddLabel(Label label)
    {
        // The set name passed here must match the entity set name used when creating the
        // ObjectSet, otherwise the object is attached to a different set.
        base.AddObject("Labels", label);
    }

    /// <summary>
    /// Adds a new object to the License EntitySet.
    /// </summary>
    public void AddLicense(License license)
    {
        // The License entity set is singular, unlike the other sets, so this string must stay
        // "License".
        base.AddObject("License", license);
    }

    /// <summary>
    /// Adds a new object to the SidebarItems EntitySet.
    /// </summary>
    public void AddSidebarItem(SidebarItem sidebarItem)
    {
        base.AddObject("SidebarItems", sidebarItem);
    }

    /// <summary>
    /// Adds a new object to the Snippets EntitySet.
    /// </summary>
    public void AddSnippet(Snippet snippet)
    {
        base.AddObject("Snippets", snippet);
    }

    /// <summary>
    /// Adds a new object to the Metas EntitySet.
    /// </summary>
    internal void AddMeta(Meta metaData)
    {
        // Meta and SyncQueue access is internal, which limits these sets to code within this
        // assembly.
        base.AddObject("Metas", metaData);
    }

    /// <summary>
    /// Adds a new object to the SyncQueues EntitySet.
    /// </summary>
    internal void AddSyncQueue(SyncQueue sq)
    {
        base.AddObject("SyncQueues", sq);
    }

    /// <summary>
    /// Adds a new object to the Highlights EntitySet.
    /// </summary>
    public void AddHighlight(Highlight highlight)
    {
        base.AddObject("Highlights", highlight);
    }

    #endregion

}
