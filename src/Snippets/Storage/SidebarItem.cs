/*
 * Maps one row of the library tree as an EntityObject. The scalar setters report each change to
 * the change tracker, while Parent, Children and Snippets go through the entity's
 * RelationshipManager under the relationships declared for the assembly. Parent and Children are
 * the two ends of SidebarItem_Parent, so setting an item's Parent also places it in that parent's
 * Children. ParentToSetKey is a plain property that the store neither tracks nor saves.
 */
using System.Data.Entity.Core.Objects.DataClasses;

namespace Snippets.Storage {
    /// <summary>
    /// A folder, group or smart group of the library tree; a null Parent puts it at the root.
    /// </summary>
    [EdmEntityType(NamespaceName = "SnippetsModel", Name = "SidebarItem")]
    public class SidebarItem : EntityObject {
        private string _Key;
        private string _Name;
        private SidebarItemTypeEnum _Type;
        private string _SmartGroupFilter;
        private bool _IsExpanded;
        private long _Index;

        public SidebarItem() {
            // Written to the field, so a new item reports no change. A contract's ConstructEntity
            // then overwrites it through Key.
            _Key = ShortGuid.NewShortId();
        }

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        public string Key {
            get { return _Key; }
            set { ReportPropertyChanging("Key"); _Key = value; ReportPropertyChanged("Key"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string Name {
            get { return _Name; }
            set { ReportPropertyChanging("Name"); _Name = value; ReportPropertyChanged("Name"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public SidebarItemTypeEnum Type {
            get { return _Type; }
            set { ReportPropertyChanging("Type"); _Type = value; ReportPropertyChanged("Type"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string SmartGroupFilter {
            get { return _SmartGroupFilter; }
            set { ReportPropertyChanging("SmartGroupFilter"); _SmartGroupFilter = value; ReportPropertyChanged("SmartGroupFilter"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public bool IsExpanded {
            get { return _IsExpanded; }
            set { ReportPropertyChanging("IsExpanded"); _IsExpanded = value; ReportPropertyChanged("IsExpanded"); }
        }

        /// <summary>
        /// Position among siblings. SidebarIndexHelper keeps each level numbered 0, 1, 2 and hands
        /// out the sibling count as the next index, and SidebarSortHelper orders items by depth,
        /// then by this value.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public long Index {
            get { return _Index; }
            set { ReportPropertyChanging("Index"); _Index = value; ReportPropertyChanged("Index"); }
        }

        /// <summary>
        /// The key of a parent that is still to be set, for items built outside the store; it is
        /// not stored.
        /// </summary>
        public string ParentToSetKey { get; set; }

        [EdmRelationshipNavigationProperty("SnippetsModel", "SidebarItem_Parent", "Parent")]
        public SidebarItem Parent {
            // Reading gives the related item, or null for a root item. Writing null detaches the
            // item from its parent.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<SidebarItem>("SnippetsModel.SidebarItem_Parent", "Parent").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<SidebarItem>("SnippetsModel.SidebarItem_Parent", "Parent").Value = value; }
        }

        [EdmRelationshipNavigationProperty("SnippetsModel", "SidebarItem_Parent", "Children")]
        public EntityCollection<SidebarItem> Children {
            // This is the relationship's own collection, so adding or removing items here changes
            // their Parent as well.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<SidebarItem>("SnippetsModel.SidebarItem_Parent", "Children"); }
        }

        [EdmRelationshipNavigationProperty("SnippetsModel", "Snippet_Groups", "Snippets")]
        public EntityCollection<Snippet> Snippets {
            // The snippets that carry this item as a group, at the Snippets end of the
            // many-to-many Snippet_Groups relationship.
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Snippet>("SnippetsModel.Snippet_Groups", "Snippets"); }
        }
    }
}
