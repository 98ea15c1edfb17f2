/*
 * Offers either to import a bundled demo database or to skip it. Both successful paths set the
 * setting that suppresses this window and then close it. The demo path deserializes a JSON
 * resource into a DemoDatabase and imports labels, then sidebar items, then snippets. That order
 * matters because snippets look up labels and groups by name, and sidebar items look up their
 * parent by name. Each import skips any entry whose name already exists in storage. A failure is
 * logged and leaves the window open with the setting unchanged.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using HighlightEntity = Snippets.Storage.Highlight;
using LabelEntity = Snippets.Storage.Label;
using SidebarItemDTO = Snippets.Storage.Demo_Database.SidebarItem;
using SidebarItemEntity = Snippets.Storage.SidebarItem;
using SnippetDTO = Snippets.Storage.Demo_Database.Snippet;
using SnippetEntity = Snippets.Storage.Snippet;

namespace Snippets.View
{
	public sealed partial class StartUpWindow
	{
		public StartUpWindow()
		{
			InitializeComponent();
		}

		private void OnWindowKeyDown( object sender, KeyEventArgs e )
		{
			// Escape closes without setting the suppress flag, so the window can appear again.
			if( e.Key == Key.Escape ) Close();
		}

		private void OnStartButtonClick( object sender, RoutedEventArgs e )
		{
			// IsChecked is nullable, and null is treated as unchecked, which takes the skip path.
			if( DemoDataRadio.IsChecked.GetValueOrDefault() )
			{
				Logger.Log( StringResources.GetString( -1183903403 ) );

				try
				{
					using( var stream = ResourceLoader.GetStreamFromResourceKey( StringResources.GetString( -1183903370 ) ) )
					{
						// Thrown inside the try, so it ends up logged by the catch below.
						if( stream == null )
							throw new InvalidStateException( StringResources.GetString( -1183903458 ) );

						var serializer = new DataContractJsonSerializer( typeof(Snippets.Storage.Demo_Database.DemoDatabase) );
						var database = (Snippets.Storage.Demo_Database.DemoDatabase)serializer.ReadObject( stream );

						foreach( var label in database.Labels )
						{
							ImportLabel( label );
						}

						foreach( var sidebarItem in database.SidebarItems )
						{
							ImportSidebarItem( sidebarItem );
						}

						foreach( var snippet in database.Snippets )
						{
							ImportSnippet( snippet );
						}
					}

					// Reached only after all three loops finish, so any exception before this
					// leaves the setting false.
					AppServices.GetStorage().Settings.Install_SuppressDefaultSnippetsGenerationWindow = true;

					Close();
				}
				catch( Exception ex )
				{
					// Not rethrown; entries added before the failure are not removed here.
					Logger.Log( StringResources.GetString( -1183903429 ), ex );
				}
			}
			else
			{
				AppServices.GetStorage().Settings.Install_SuppressDefaultSnippetsGenerationWindow = true;

				Close();
			}
		}

		/// <summary>
		/// Matches on exact name, so running the import again adds no duplicate labels.
		/// </summary>
		private static void ImportLabel( string name )
		{
			var label = AppServices.GetStorage().GetFirstLabel( ( LabelEntity item ) => item.Name == name );

			if( label == null )
			{
				var created = new LabelEntity();

				created.Name = name;

				label = created;
				AppServices.GetStorage().Add( label );
			}
		}

		private static void ImportSidebarItem( SidebarItemDTO source )
		{
			var item = AppServices.GetStorage().GetFirstSidebarItem( ( SidebarItemEntity existing ) => existing.Name == source.Name );

			if( item == null )
			{
				var created = new SidebarItemEntity();

				created.Name = source.Name;
				created.Index = source.Index;
				created.Type = (Snippets.Storage.SidebarItemTypeEnum)source.ItemType;
				created.IsExpanded = true;

				item = created;

				// The parent is found only if it is already stored, for example listed earlier in
				// SidebarItems; otherwise Parent stays null.
				if( !string.IsNullOrEmpty( source.Parent ) )
				{
					item.Parent = AppServices.GetStorage().GetFirstSidebarItem( ( SidebarItemEntity existing ) => existing.Name == source.Parent );
				}

				AppServices.GetStorage().Add( item );
			}
		}

		private static void ImportSnippet( SnippetDTO source )
		{
			// A snippet whose name already exists is left untouched, including its labels and
			// groups.
			var snippet = AppServices.GetStorage().GetFirstSnippet( ( SnippetEntity existing ) => existing.Name == source.Name );

			if( snippet == null )
			{
				var created = new SnippetEntity();

				created.Name = source.Name;
				created.SourceCode = TextTransform.Apply( source.Code );
				created.Comment = TextTransform.Apply( source.Comment );
				created.RelatedUrl = source.RelatedUrl;
				created.ExpanderTrigger = source.ExpanderTrigger;

				snippet = created;

				// Read once so that DateAdded and DateModified are identical.
				var now = DateTime.Now;

				snippet.DateAdded = now;
				snippet.DateModified = now;

				// If no highlight has that name, the lookup's result is assigned as it is.
				if( !string.IsNullOrEmpty( source.Highlight ) )
				{ snippet.Highlight = AppServices.GetStorage().GetFirstHighlight( ( HighlightEntity existing ) => existing.Name == source.Highlight ); }

				if( source.Labels != null )
				{
					foreach( var labelName in source.Labels )
					{
						// Label names that find nothing are skipped silently.
						var label = AppServices.GetStorage().FindLabelByName( labelName );

						if( label != null )
							snippet.Labels.Add( label );
					}
				}

				// The snippet is passed to storage before its groups are attached. Each group
				// found is saved with Update after it is added. Group names that find no item
				// are skipped.
				AppServices.GetStorage().Add( snippet );

				if( source.Groups != null )
				{
					foreach( var groupName in source.Groups )
					{
						var group = AppServices.GetStorage().GetFirstSidebarItem( ( SidebarItemEntity existing ) => existing.Name == groupName );

						if( group != null )
						{
							snippet.Groups.Add( group );
							AppServices.GetStorage().Update( group );
						}
					}
				}
			}
		}
	}
}
