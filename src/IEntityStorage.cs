using System;
using System.Collections.Generic;

using Snippets.Storage;

/// <summary>
/// Subscribe and Unsubscribe also act on entities, not just on events; the sidebar view models use
/// Unsubscribe(item) to save an item.
/// </summary>
internal interface IEntityStorage
{
  ISettingsAccessor Settings { get; }
  IUiDispatcher SyncQueue { get; }
  void Subscribe(EntityAddedHandler handler);
  void Unsubscribe(EntityAddedHandler handler);
  void Subscribe(EntityRemovingHandler handler);
  void Unsubscribe(EntityRemovingHandler handler);
  void Subscribe(EntityChangedHandler handler);
  void Unsubscribe(EntityChangedHandler handler);
  Label Unsubscribe(string key);
  void Subscribe(Label label);
  void Unsubscribe(Label label);
  void Subscribe(Label first, Label second);
  void Delete(Label label);
  void Subscribe(License license);
  void Unsubscribe(License license);
  void Subscribe(License first, License second);
  void Delete(License license);
  void Subscribe(Highlight highlight);
  void Unsubscribe(Highlight highlight);
  void Subscribe(Highlight first, Highlight second);
  void Delete(Highlight highlight);
  void Subscribe(SidebarItem item);
  void Unsubscribe(SidebarItem item);
  void Subscribe(SidebarItem first, SidebarItem second, SidebarItem third);
  void Delete(SidebarItem item);
  void Subscribe(Snippet snippet);
  void Unsubscribe(Snippet snippet);
  void Delete(Snippet snippet);
  void Subscribe(Snippet first, Snippet second, Highlight highlight, License license, List<SidebarItem> sidebarItems, List<Label> labels);
  void Duplicate(Snippet snippet);
  void Subscribe(string first, string second);
  void Unsubscribe();
  void Subscribe(Type entityType, string entityKey, object entity);
}

internal delegate void EntityChangedHandler(Type entityType, string entityKey, object entity);

internal delegate void EntityAddedHandler(Type entityType, string entityKey, object entity);

/// <summary>
/// Fired before removal, so the entity passed is still readable inside the handler.
/// </summary>
internal delegate void EntityRemovingHandler(Type entityType, string entityKey, object entity);
