-- Creates the tables of a new, empty database (Model.ssdl describes the same tables).
-- The creation flag is not written here: DatabaseBootstrapper sets it once the highlights are imported.
CREATE TABLE "Metas" ("Key" nvarchar PRIMARY KEY NOT NULL, "Value" ntext);
CREATE TABLE "Highlights" ("Key" nvarchar PRIMARY KEY NOT NULL, "Name" nvarchar, "Config" ntext, "IsDefault" bit NOT NULL, "IsHidden" bit NOT NULL);
CREATE TABLE "License" ("Key" nvarchar PRIMARY KEY NOT NULL, "Name" nvarchar, "Text" ntext);
CREATE TABLE "Labels" ("Key" nvarchar PRIMARY KEY NOT NULL, "Name" nvarchar);
CREATE TABLE "SidebarItems" ("Key" nvarchar PRIMARY KEY NOT NULL, "Name" nvarchar, "Type" int NOT NULL, "SmartGroupFilter" ntext,
    "IsExpanded" bit NOT NULL, "Index" integer NOT NULL,
    "ParentKey" nvarchar NULL REFERENCES "SidebarItems" ("Key") ON DELETE SET NULL);
CREATE TABLE "Snippets" ("Key" nvarchar PRIMARY KEY NOT NULL, "Name" nvarchar, "Comment" ntext, "Author" nvarchar, "SourceCode" ntext,
    "DateAdded" datetime NOT NULL, "DateModified" datetime NOT NULL, "DateLastUsed" datetime, "DateRemoved" datetime,
    "ExpanderTrigger" nvarchar, "ExportFileName" nvarchar, "IsLocked" bit NOT NULL, "IsStarred" bit NOT NULL,
    "RelatedUrl" nvarchar, "CopyWithLicense" bit NOT NULL,
    "HighlightKey" nvarchar NULL REFERENCES "Highlights" ("Key") ON DELETE SET NULL,
    "LicenseKey" nvarchar NULL REFERENCES "License" ("Key") ON DELETE SET NULL);
CREATE TABLE "SnippetGroups" ("SnippetKey" nvarchar NOT NULL REFERENCES "Snippets" ("Key") ON DELETE CASCADE,
    "SidebarItemKey" nvarchar NOT NULL REFERENCES "SidebarItems" ("Key") ON DELETE CASCADE,
    PRIMARY KEY ("SnippetKey", "SidebarItemKey"));
CREATE TABLE "SnippetLabels" ("SnippetKey" nvarchar NOT NULL REFERENCES "Snippets" ("Key") ON DELETE CASCADE,
    "LabelKey" nvarchar NOT NULL REFERENCES "Labels" ("Key") ON DELETE CASCADE,
    PRIMARY KEY ("SnippetKey", "LabelKey"));
CREATE TABLE "SyncQueues" ("ID" integer PRIMARY KEY AUTOINCREMENT, "Timestamp" datetime NOT NULL, "ObjectKey" nvarchar NOT NULL,
    "ObjectType" int NOT NULL, "Action" int NOT NULL, "Data" ntext);
