using System;
using System.Collections.Generic;
using Snippets.Storage;

/// <summary>
/// Client side of syncing with the online service; creates, field edits and deletes each carry the
/// timestamp of the local change.
/// </summary>
internal interface ISyncClient
{
    Credential GetRequestToken(Uri uri);
    Credential FetchAccessToken(Uri uri, Credential requestToken, string verifier);
    void SetCredentialProvider(ICredentialProvider credentialProvider);
    void CreateLabel(LabelContract label, DateTime timestamp);
    void UpdateLabel(string id, FieldEditActionContainer edits, DateTime timestamp);
    void DeleteLabel(string id, DateTime timestamp);
    void CreateSnippet(SnippetContract snippet, DateTime timestamp);
    void UpdateSnippet(string id, FieldEditActionContainer edits, DateTime timestamp);
    void DeleteSnippet(string id, DateTime timestamp);
    void CreateSidebarItem(SidebarItemContract sidebarItem, DateTime timestamp);
    void UpdateSidebarItem(string id, FieldEditActionContainer edits, DateTime timestamp);
    void DeleteSidebarItem(string id, DateTime timestamp);
    void UpdateHighlight(string id, FieldEditActionContainer edits, DateTime timestamp);
    /// <summary>
    /// A null revision is passed through as is; the out idle timeout is nullable, so callers must
    /// handle a reply without one.
    /// </summary>
    List<ChangeSetContract> GetChangeSets(int? revision, out TimeSpan? idleTimeout);
}
