namespace Snippets.Storage {
	/// <summary>
	/// Инварианты, помещаемые в БД
	/// </summary>
	[System.Data.Entity.Core.Objects.DataClasses.EdmEnumType(NamespaceName = "SnippetsModel")]
	public enum SidebarItemTypeEnum  {
		/// <summary>
		/// Для типа "папка"
		/// </summary>
		Folder,
		/// <summary>
		/// Для типа "группа"
		/// </summary>
		Group,
		/// <summary>
		/// Для типа "умная группа"
		/// </summary>
		SmartGroup,
	}
}
