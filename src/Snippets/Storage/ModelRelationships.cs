using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects.DataClasses;
using Snippets.Storage;

// The entity types below are loaded from their EDM attributes; the relationships of the model
// (Model.csdl) are declared here once for the whole assembly.
[assembly: EdmSchema]
[assembly: EdmRelationship("SnippetsModel", "Snippet_Highlight", "Highlight", RelationshipMultiplicity.ZeroOrOne, typeof(Highlight), "Snippets", RelationshipMultiplicity.Many, typeof(Snippet))]
[assembly: EdmRelationship("SnippetsModel", "Snippet_License", "License", RelationshipMultiplicity.ZeroOrOne, typeof(License), "Snippets", RelationshipMultiplicity.Many, typeof(Snippet))]
[assembly: EdmRelationship("SnippetsModel", "Snippet_Groups", "Snippets", RelationshipMultiplicity.Many, typeof(Snippet), "Groups", RelationshipMultiplicity.Many, typeof(SidebarItem))]
[assembly: EdmRelationship("SnippetsModel", "Snippet_Labels", "Snippets", RelationshipMultiplicity.Many, typeof(Snippet), "Labels", RelationshipMultiplicity.Many, typeof(Label))]
[assembly: EdmRelationship("SnippetsModel", "SidebarItem_Parent", "Parent", RelationshipMultiplicity.ZeroOrOne, typeof(SidebarItem), "Children", RelationshipMultiplicity.Many, typeof(SidebarItem))]
