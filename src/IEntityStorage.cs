/*
 * Defines the storage contract that the view models rely on. It exposes settings and a sync queue,
 * plus add, update, copy and delete for labels, licenses, highlights, sidebar items and snippets.
 * Three event kinds report each entity's type, key and object to subscribers.
 */
using System;
using System.Collections.Generic;

using Snippets.Storage;

/// <summary>
/// Subscribe and Unsubscribe attach and detach the entity event handlers; Add, Update and Delete
/// store the entities, and UpdateFrom copies a detached source's values onto a stored entity.
/// </summary>
internal interface IEntityStorage
{
  ISettingsAccessor Settings { get; }
  ISyncQueue SyncQueue { get; }
  /// <summary>
  /// The view models unsubscribe by passing a new delegate over the same method, so Unsubscribe
  /// must match handlers by delegate equality rather than by reference.
  /// </summary>
  void Subscribe(EntityAddedHandler handler);
  void Unsubscribe(EntityAddedHandler handler);
  void Subscribe(EntityRemovingHandler handler);
  void Unsubscribe(EntityRemovingHandler handler);
  void Subscribe(EntityChangedHandler handler);
  void Unsubscribe(EntityChangedHandler handler);
  Label GetLabelByKey(string key);
  void Add(Label label);
  void Update(Label label);
  void UpdateFrom(Label first, Label second);
  void Delete(Label label);
  void Add(License license);
  void Update(License license);
  void UpdateFrom(License first, License second);
  void Delete(License license);
  void Add(Highlight highlight);
  void Update(Highlight highlight);
  void UpdateFrom(Highlight first, Highlight second);
  void Delete(Highlight highlight);
  void Add(SidebarItem item);
  void Update(SidebarItem item);
  void UpdateFrom(SidebarItem first, SidebarItem second, SidebarItem third);
  void Delete(SidebarItem item);
  void Add(Snippet snippet);
  void Update(Snippet snippet);
  void UpdateWithoutStamp(Snippet snippet);
  /// <summary>
  /// Unlike the other UpdateFrom overloads, the snippet one also receives a highlight, a license,
  /// and lists of sidebar items and labels.
  /// </summary>
  void UpdateFrom(Snippet first, Snippet second, Highlight highlight, License license, List<SidebarItem> sidebarItems, List<Label> labels);
  void Delete(Snippet snippet);
  void RunRawStatement(string first, string second);
  void ResetContext();
  void OnEntityAdded(Type entityType, string entityKey, object entity);
}

/// <summary>
/// All three handler delegates share one signature, so subscribers test entityType and cast entity
/// themselves, as the sidebar view models do.
/// </summary>
internal delegate void EntityChangedHandler(Type entityType, string entityKey, object entity);

internal delegate void EntityAddedHandler(Type entityType, string entityKey, object entity);

internal delegate void EntityRemovingHandler(Type entityType, string entityKey, object entity);
