using System.Collections.Generic;

namespace Snippets.ViewModels
{
    /// <summary>
    /// позволяет СнипетVM, SideGroupVM и списку СниппетVM влиять на view через интерфейс.
    /// </summary>
	public interface IViewFeedback {

        /// <summary>
        /// Pairs with ApplySortings: remember before the list is rebuilt, apply afterwards to
        /// restore the order.
        /// </summary>
        void RememberSortings();

        void ApplySortings();

        void SelectFirstSnippet();
        void FocusCodeEditor();
        void MoveSelectionToNextSnippet();
        void ScrollToSelectedSnippet();

        /// <summary>
        /// прокрутить RibbonTabControl так, чтобы списочный отображался полностью (без горизонтального скрола)
        /// </summary>
        void PrepareSnippetsListShow();

        /// <summary>
        /// прокрутить RibbonTabControl так, чтобы таблица отображалась полностью (без горизонтального скрола)
        /// </summary>
        void PrepareSnippetsTableShow();

        /// <summary>
        /// May yield several snippets when the view allows multi-select.
        /// </summary>
        IEnumerable<SnippetVM> SelectedSnippets();
        /// <summary>
        /// подразумевается, что snippet уже находится в коллекции .Collection
        /// </summary>
        void SelectSnippet(SnippetVM snippet);

        /// <summary>
        /// подразумевается, что snippet уже находится в коллекции .Collection
        /// </summary> 
        void UnSelectSnippet(SnippetVM snippet);

        /// <summary>
        /// подразумевается, что snippet уже находится в коллекции .Collection
        /// </summary> 
        void SelectSnippets(IEnumerable<SnippetVM> snippets);
    }
}
