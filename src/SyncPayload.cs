/*
 * Holds fifteen array slots for one sync exchange: five arrays of objects (snippets, sidebar
 * items, labels, highlights, licenses), five matching arrays of removed objects, and five string
 * arrays of snippet ids, removed snippet ids and label, highlight and license names. Each slot is
 * reached only through its own get/set pair, which stores and returns the array reference without
 * copying or checking it. The constructor fills every slot with an empty array, so a slot that is
 * never set reads as a zero-length array rather than null.
 */
using System;
using Snippets.Storage;

internal sealed class SyncPayload
{
    /// <summary>
    /// One array per entity type; a slot changes only when its setter is called.
    /// </summary>
    private Snippet[]     m_Snippets;
    private SidebarItem[] m_SidebarItems;
    private Label[]       m_Labels;
    private Highlight[]   m_Highlights;
    private License[]     m_Licenses;

    /// <summary>
    /// The same five types as above, held separately for removed objects; nothing in this class
    /// links an entry here to one in the arrays above.
    /// </summary>
    private Snippet[]     m_RemovedSnippets;
    private SidebarItem[] m_RemovedSidebarItems;
    private Label[]       m_RemovedLabels;
    private Highlight[]   m_RemovedHighlights;
    private License[]     m_RemovedLicenses;

    /// <summary>
    /// String keys instead of whole objects: snippets are listed by id and the other types by name,
    /// and only snippets have a removed list of keys.
    /// </summary>
    private String[] m_SnippetIds;
    private String[] m_RemovedSnippetIds;
    private String[] m_LabelNames;
    private String[] m_HighlightNames;
    private String[] m_LicenseNames;

    /// <summary>
    /// Every slot starts as a new zero-length array, so callers can loop over it or read Length
    /// without a null check until a setter stores null.
    /// </summary>
    public SyncPayload()
    {
        this.SetSnippets(new Snippet[0]);
        this.SetSidebarItems(new SidebarItem[0]);
        this.SetLabels(new Label[0]);
        this.SetHighlights(new Highlight[0]);
        this.SetLicenses(new License[0]);

        this.SetRemovedSnippets(new Snippet[0]);
        this.SetRemovedSidebarItems(new SidebarItem[0]);
        this.SetRemovedLabels(new Label[0]);
        this.SetRemovedHighlights(new Highlight[0]);
        this.SetRemovedLicenses(new License[0]);

        this.SetSnippetIds(new String[0]);
        this.SetRemovedSnippetIds(new String[0]);
        this.SetLabelNames(new String[0]);
        this.SetHighlightNames(new String[0]);
        this.SetLicenseNames(new String[0]);
    }

    #region Items

    /// <summary>
    /// Returns the stored array itself, so writing to one of its elements changes what later
    /// callers of this getter see.
    /// </summary>
    public Snippet[] GetSnippets()
    {
        return m_Snippets;
    }

    /// <summary>
    /// Stores the reference as given; null is accepted and is then returned by the getter.
    /// </summary>
    public void SetSnippets(Snippet[] value)
    {
        m_Snippets = value;
    }

    public SidebarItem[] GetSidebarItems()
    {
        return m_SidebarItems;
    }

    public void SetSidebarItems(SidebarItem[] value)
    {
        m_SidebarItems = value;
    }

    public Label[] GetLabels()
    {
        return m_Labels;
    }

    public void SetLabels(Label[] value)
    {
        m_Labels = value;
    }

    public Highlight[] GetHighlights()
    {
        return m_Highlights;
    }

    public void SetHighlights(Highlight[] value)
    {
        m_Highlights = value;
    }

    public License[] GetLicenses()
    {
        return m_Licenses;
    }

    public void SetLicenses(License[] value)
    {
        m_Licenses = value;
    }

    #endregion

    #region Removed items

    /// <summary>
    /// Works like the getters above: the live array is returned, not a copy.
    /// </summary>
    public Snippet[] GetRemovedSnippets()
    {
        return m_RemovedSnippets;
    }

    public void SetRemovedSnippets(Snippet[] value)
    {
        m_RemovedSnippets = value;
    }

    public SidebarItem[] GetRemovedSidebarItems()
    {
        return m_RemovedSidebarItems;
    }

    public void SetRemovedSidebarItems(SidebarItem[] value)
    {
        m_RemovedSidebarItems = value;
    }

    public Label[] GetRemovedLabels()
    {
        return m_RemovedLabels;
    }

    public void SetRemovedLabels(Label[] value)
    {
        m_RemovedLabels = value;
    }

    public Highlight[] GetRemovedHighlights()
    {
        return m_RemovedHighlights;
    }

    public void SetRemovedHighlights(Highlight[] value)
    {
        m_RemovedHighlights = value;
    }

    public License[] GetRemovedLicenses()
    {
        return m_RemovedLicenses;
    }

    public void SetRemovedLicenses(License[] value)
    {
        m_RemovedLicenses = value;
    }

    #endregion

    #region Ids and names

    /// <summary>
    /// Same pattern for the key arrays: the caller gets the array the payload holds.
    /// </summary>
    public String[] GetSnippetIds()
    {
        return m_SnippetIds;
    }

    /// <summary>
    /// Replaces the whole array; no merge with the previous contents takes place.
    /// </summary>
    public void SetSnippetIds(String[] value)
    {
        m_SnippetIds = value;
    }

    public String[] GetRemovedSnippetIds()
    {
        return m_RemovedSnippetIds;
    }

    public void SetRemovedSnippetIds(String[] value)
    {
        m_RemovedSnippetIds = value;
    }

    public String[] GetLabelNames()
    {
        return m_LabelNames;
    }

    public void SetLabelNames(String[] value)
    {
        m_LabelNames = value;
    }

    public String[] GetHighlightNames()
    {
        return m_HighlightNames;
    }

    public void SetHighlightNames(String[] value)
    {
        m_HighlightNames = value;
    }

    public String[] GetLicenseNames()
    {
        return m_LicenseNames;
    }

    public void SetLicenseNames(String[] value)
    {
        m_LicenseNames = value;
    }

    #endregion
}
