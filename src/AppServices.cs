using AppLimit.NetSparkle;
using Snippets.Base;

/// <summary>
/// The program's shared services: the one store and the updater.
/// </summary>
internal static class AppServices
{
    private static Sparkle s_Updater;

    public static SnippetStore GetStorage()
    {
        return SnippetStore.GetInstance();
    }

    public static Sparkle GetUpdater()
    {
        if (s_Updater == null) {
            s_Updater = new Sparkle(ServerPath.SnippetsMeHomePage + "appcast.xml");
        }
        return s_Updater;
    }
}
