namespace Snippets.Storage {
	/// <summary>
	/// Инварианты, помещаемые в БД
	/// </summary>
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
