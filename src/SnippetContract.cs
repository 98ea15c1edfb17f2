/*
 * Copies a snippet's own scalar fields into a data contract for the online service and the sync
 * queue, and builds a new detached Snippet back from those values. The copying constructor and
 * ConstructEntity handle the same fifteen fields. A field added to one must also be added to the
 * other, and it needs a DataMember attribute to be carried at all.
 */
using System;
using System.Runtime.Serialization;
using Snippets.Storage;

/// <summary>
/// A snippet as the online service and the sync queue carry it; its own fields only, without its
/// groups, labels, highlight and licence.
/// </summary>
[DataContract]
public class SnippetContract
{
    /// <summary>
    /// Leaves every member at its default, to be filled in by a serializer or by hand.
    /// </summary>
    public SnippetContract()
    {
    }

    public SnippetContract(Snippet snippet)
    {
        Key = snippet.Key;
        Name = snippet.Name;
        Comment = snippet.Comment;
        Author = snippet.Author;
        SourceCode = snippet.SourceCode;
        DateAdded = snippet.DateAdded;
        DateModified = snippet.DateModified;
        DateLastUsed = snippet.DateLastUsed;
        DateRemoved = snippet.DateRemoved;
        ExpanderTrigger = snippet.ExpanderTrigger;
        ExportFileName = snippet.ExportFileName;
        IsLocked = snippet.IsLocked;
        IsStarred = snippet.IsStarred;
        RelatedUrl = snippet.RelatedUrl;
        CopyWithLicense = snippet.CopyWithLicense;
    }

    [DataMember] public string Key { get; set; }
    [DataMember] public string Name { get; set; }
    [DataMember] public string Comment { get; set; }
    [DataMember] public string Author { get; set; }
    [DataMember] public string SourceCode { get; set; }
    [DataMember] public DateTime DateAdded { get; set; }
    [DataMember] public DateTime DateModified { get; set; }
    /// <summary>
    /// Unlike the two dates above, these two may be null, and a null is carried unchanged in both
    /// directions.
    /// </summary>
    [DataMember] public DateTime? DateLastUsed { get; set; }
    [DataMember] public DateTime? DateRemoved { get; set; }
    [DataMember] public string ExpanderTrigger { get; set; }
    [DataMember] public string ExportFileName { get; set; }
    [DataMember] public bool IsLocked { get; set; }
    [DataMember] public bool IsStarred { get; set; }
    [DataMember] public string RelatedUrl { get; set; }
    [DataMember] public bool CopyWithLicense { get; set; }

    /// <summary>
    /// Returns a new detached Snippet with the contract's values, its key included. Groups, labels,
    /// highlight and licence are not set here, because the contract does not carry them.
    /// </summary>
    public Snippet ConstructEntity()
    {
        return new Snippet {
            Key = Key, Name = Name, Comment = Comment, Author = Author, SourceCode = SourceCode,
            DateAdded = DateAdded, DateModified = DateModified, DateLastUsed = DateLastUsed, DateRemoved = DateRemoved,
            ExpanderTrigger = ExpanderTrigger, ExportFileName = ExportFileName, IsLocked = IsLocked, IsStarred = IsStarred,
            RelatedUrl = RelatedUrl, CopyWithLicense = CopyWithLicense
        };
    }
}
