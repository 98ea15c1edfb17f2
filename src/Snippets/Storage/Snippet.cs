/*
 * Maps one snippet row for Entity Framework's object context, as an EntityObject whose scalar
 * properties and relationships are described by the Edm attributes. Each scalar setter wraps its
 * field write in ReportPropertyChanging and ReportPropertyChanged, which is how the context learns
 * of an edit to an attached snippet. Highlight and License are single references, and Groups and
 * Labels are collections; all four are read through the relationship manager and not through
 * fields. IsInTrash is derived from DateRemoved, and the sidebar views use it to leave trashed
 * snippets out.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;

namespace Snippets.Storage {
    /// <summary>
    /// A stored snippet with its groups, labels, highlight and licence.
    /// </summary>
    [EdmEntityType(NamespaceName = "SnippetsModel", Name = "Snippet")]
    public class Snippet : EntityObject {
        /// <summary>
        /// Each field backs one mapped property. Code outside the constructor should write through
        /// the property, because a direct field write sends no change report.
        /// </summary>
        private string _Key;
        private string _Name;
        private string _Comment;
        private string _Author;
        private string _SourceCode;
        private DateTime _DateAdded;
        private DateTime _DateModified;
        /// <summary>
        /// The two nullable dates may hold no value, unlike DateAdded and DateModified.
        /// </summary>
        private DateTime? _DateLastUsed;
        private DateTime? _DateRemoved;
        private string _ExpanderTrigger;
        private string _ExportFileName;
        private bool _IsLocked;
        private bool _IsStarred;
        private string _RelatedUrl;
        private bool _CopyWithLicense;

        public Snippet() {
            // A new snippet gets its Key here, before it reaches a context, because Key is the
            // entity key and may not be null. The constructor writes the field, so no change is
            // reported for it.
            _Key = ShortGuid.NewShortId();
        }

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        public string Key {
            get { return _Key; }
            // The order matters: Changing is reported before the write so the old value can be
            // recorded, and Changed after it so the property counts as modified. Every scalar
            // setter below follows the same pattern.
            set { ReportPropertyChanging("Key"); _Key = value; ReportPropertyChanged("Key"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string Name {
            get { return _Name; }
            set { ReportPropertyChanging("Name"); _Name = value; ReportPropertyChanged("Name"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string Comment {
            get { return _Comment; }
            set { ReportPropertyChanging("Comment"); _Comment = value; ReportPropertyChanged("Comment"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string Author {
            get { return _Author; }
            set { ReportPropertyChanging("Author"); _Author = value; ReportPropertyChanged("Author"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string SourceCode {
            get { return _SourceCode; }
            set { ReportPropertyChanging("SourceCode"); _SourceCode = value; ReportPropertyChanged("SourceCode"); }
        }

        /// <summary>
        /// DateAdded and DateModified are not nullable, so until they are set they hold
        /// DateTime.MinValue rather than null.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public DateTime DateAdded {
            get { return _DateAdded; }
            set { ReportPropertyChanging("DateAdded"); _DateAdded = value; ReportPropertyChanged("DateAdded"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public DateTime DateModified {
            get { return _DateModified; }
            set { ReportPropertyChanging("DateModified"); _DateModified = value; ReportPropertyChanged("DateModified"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public DateTime? DateLastUsed {
            get { return _DateLastUsed; }
            set { ReportPropertyChanging("DateLastUsed"); _DateLastUsed = value; ReportPropertyChanged("DateLastUsed"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public DateTime? DateRemoved {
            get { return _DateRemoved; }
            set { ReportPropertyChanging("DateRemoved"); _DateRemoved = value; ReportPropertyChanged("DateRemoved"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string ExpanderTrigger {
            get { return _ExpanderTrigger; }
            set { ReportPropertyChanging("ExpanderTrigger"); _ExpanderTrigger = value; ReportPropertyChanged("ExpanderTrigger"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string ExportFileName {
            get { return _ExportFileName; }
            set { ReportPropertyChanging("ExportFileName"); _ExportFileName = value; ReportPropertyChanged("ExportFileName"); }
        }

        /// <summary>
        /// The three flags are plain bools and start as false on a new snippet.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public bool IsLocked {
            get { return _IsLocked; }
            set { ReportPropertyChanging("IsLocked"); _IsLocked = value; ReportPropertyChanged("IsLocked"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public bool IsStarred {
            get { return _IsStarred; }
            set { ReportPropertyChanging("IsStarred"); _IsStarred = value; ReportPropertyChanged("IsStarred"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string RelatedUrl {
            get { return _RelatedUrl; }
            set { ReportPropertyChanging("RelatedUrl"); _RelatedUrl = value; ReportPropertyChanged("RelatedUrl"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public bool CopyWithLicense {
            get { return _CopyWithLicense; }
            set { ReportPropertyChanging("CopyWithLicense"); _CopyWithLicense = value; ReportPropertyChanged("CopyWithLicense"); }
        }

        /// <summary>
        /// A snippet is in the trash while its removal date is set; this is not stored.
        /// </summary>
        public bool IsInTrash {
            // Setting DateRemoved to any time makes this true, and setting it back to null makes
            // it false again. Favorites, groups and highlights all filter on !IsInTrash.
            get { return DateRemoved != null; }
        }

        [EdmRelationshipNavigationProperty("SnippetsModel", "Snippet_Highlight", "Highlight")]
        public Highlight Highlight {
            // This reads and writes the Value of the related reference, so it is null when no
            // highlight is related. Assigning a value replaces the relationship instead of copying
            // data into this snippet.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Highlight>("SnippetsModel.Snippet_Highlight", "Highlight").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Highlight>("SnippetsModel.Snippet_Highlight", "Highlight").Value = value; }
        }

        [EdmRelationshipNavigationProperty("SnippetsModel", "Snippet_License", "License")]
        public License License {
            // License works like Highlight: a single related reference that may be null.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<License>("SnippetsModel.Snippet_License", "License").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<License>("SnippetsModel.Snippet_License", "License").Value = value; }
        }

        [EdmRelationshipNavigationProperty("SnippetsModel", "Snippet_Groups", "Groups")]
        public EntityCollection<SidebarItem> Groups {
            // There is no setter, because callers edit the live relationship collection itself.
            // AddToGroup in the drag-and-drop code calls snippet.Groups.Add and then saves the
            // snippet.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<SidebarItem>("SnippetsModel.Snippet_Groups", "Groups"); }
        }

        [EdmRelationshipNavigationProperty("SnippetsModel", "Snippet_Labels", "Labels")]
        public EntityCollection<Label> Labels {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Label>("SnippetsModel.Snippet_Labels", "Labels"); }
        }
    }
}
