namespace Snippets.ViewModels.Commands
{
    /// <summary>
    /// Перечислим варианты взаимодействия при перетаскивании элемента SidebarItemVM
    /// </summary>
    internal enum SidebarItemDroppingTypeEnum
    {
        /// <summary>
        /// No drop allowed at this position.
        /// </summary>
        None,
        /// <summary>
        /// над элементом отображен границы-линии (слово "НАД" - потому что лейаут списочного)
        /// </summary>
        InsertBefore,
        /// <summary>
        /// под элементом отображена границы-линии (слово "ПОД" - потому что лейаут списочного)
        /// </summary>
        InsertAfter,
        /// <summary>
        /// над элементом отображена пунктирная обводка (признак папка)
        /// принимается любой SidebarItemVM
        /// </summary>
        PutInto,
    }
}
