/*
 * Checks that each ActivityLogger helper puts one row in the store's sync queue, in call order,
 * with the type, state, key and payload that upload code reads. The test drains the queue with
 * GetNextChange and Acknowledge and compares the rows as text. It then opens each payload: field
 * edits carry a single FieldEditAction, a new item carries its contract, and deletions carry
 * nothing.
 */
using System;
using System.Collections.Generic;
using Snippets.Storage;
using Xunit;

[Collection("store")]
public class ActivityLoggerTests
{
    private readonly StoreFixture _fixture;

    public ActivityLoggerTests(StoreFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// Unwraps a field-edit payload. Assert.IsType fails the test when the payload is not a
    /// FieldEditActionContainer, and Assert.Single fails it unless there is exactly one action.
    /// </summary>
    private static FieldEditAction SingleEdit(PendingChange change)
    {
        return Assert.Single(Assert.IsType<FieldEditActionContainer>(change.ItemData).Actions);
    }

    [Fact]
    public void EachLoggedChangeBecomesTheRowItsUploadBranchTakes()
    {
        IEntityStorage storage = _fixture.Store;
        SidebarItem folder = new SidebarItem { Name = "Work", Type = SidebarItemTypeEnum.Folder, Index = 2 };
        DateTime modified = new DateTime(2020, 5, 6, 7, 8, 9);
        ActivityLogger.LogChange(storage, "s1", "Labels", new[] { "l1", "l2" }, modified);
        ActivityLogger.LogChange(storage, folder);
        ActivityLogger.LogSidebarItemChange(storage, folder.Key, "Name", "Home");
        ActivityLogger.LogDeletion(storage, folder.Key);
        ActivityLogger.LogHighlightChange(storage, "h1", "IsHidden", true);
        ActivityLogger.LogSnippetDeletion(storage, "s1");

        List<PendingChange> rows = new List<PendingChange>();
        // Acknowledge deletes each row after it is read, so the loop ends when the queue is empty
        // and no rows are left for later tests on the shared store.
        for (PendingChange change = storage.SyncQueue.GetNextChange(); change != null; change = storage.SyncQueue.GetNextChange()) {
            rows.Add(change);
            change.Acknowledge();
        }
        Assert.Equal(new[] {
            "Snippet Edited s1", "SidebarItem New " + folder.Key, "SidebarItem Edited " + folder.Key,
            "SidebarItem Deleted " + folder.Key, "SSG Edited h1", "Snippet Deleted s1"
        }, rows.ConvertAll(c => c.ItemType + " " + c.ItemState + " " + c.ItemKey));

        FieldEditAction edit = SingleEdit(rows[0]);
        Assert.Equal("Labels", edit.Field);
        Assert.Equal(new[] { "l1", "l2" }, (string[])edit.Value);
        Assert.Equal(modified, edit.Date);

        SidebarItemContract created = Assert.IsType<SidebarItemContract>(rows[1].ItemData);
        Assert.Equal(folder.Key, created.Key);
        Assert.Equal("Work", created.Name);
        Assert.Equal(SidebarItemTypeEnum.Folder, created.Type);
        Assert.Equal(2, created.Index);

        Assert.Equal("Home", SingleEdit(rows[2]).Value);
        // Deletion rows carry only type, state and key, with no payload.
        Assert.Null(rows[3].ItemData);
        Assert.Equal(true, SingleEdit(rows[4]).Value);
        Assert.Null(rows[5].ItemData);
    }
}
