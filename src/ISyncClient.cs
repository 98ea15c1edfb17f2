using System;
using System.Collections.Generic;
using Snippets.Storage;

/// <summary>
/// Client side of syncing with the online service; deletes and field edits each carry the timestamp
/// of the local change.
/// </summary>
internal interface ISyncClient
{
    Credential GetUpdateInfo(Uri uri);
    Credential FetchAccessToken(Uri uri, Credential credential, string scope);
    void ApplyPendingChanges(IModelHolder modelHolder);
    void DeleteLabel(LabelContract label, DateTime timestamp);
    void SaveSnippetFieldEdits(string id, FieldEditActionContainer edits, DateTime timestamp);
    void MarkDeleted(string id, DateTime timestamp);
    void DeleteSnippet(SnippetContract snippet, DateTime timestamp);
    void SaveLabelFieldEdits(string id, FieldEditActionContainer edits, DateTime timestamp);
    void DeleteLabelByName(string name, DateTime timestamp);
    void DeleteSidebarItem(SidebarItemContract sidebarItem, DateTime timestamp);
    void SaveFolderFieldEdits(string id, FieldEditActionContainer edits, DateTime timestamp);
    void DeleteFolderByName(string name, DateTime timestamp);
    void SaveSidebarFieldEdits(string id, FieldEditActionContainer edits, DateTime timestamp);
    /// <summary>
    /// A null revision is passed through as is; the out offset is nullable, so callers must handle
    /// a missing server time.
    /// </summary>
    List<ChangeSetContract> GetChangeSets(int? revision, out TimeSpan? serverTimeOffset);
}
