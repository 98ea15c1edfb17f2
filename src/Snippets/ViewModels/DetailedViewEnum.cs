/*
 * Detailed view modes: code only, or parameters either viewed or edited.
 */
namespace Snippets.ViewModels {
    public enum DetailedViewEnum {
        OnlyCode,
        ViewParameters,
        EditParameters
    }
}
