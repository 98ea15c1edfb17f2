/*
 * Two layouts for showing snippets: a table or a list.
 */
namespace Snippets.ViewModels {
    public enum SnippetsViewEnum {
        Table,List
    }
}
