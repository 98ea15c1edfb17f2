/*
 * Holds the service's home page address as a compile-time constant.
 */
namespace Snippets.Base {
public static class ServerPath {
	public const string SnippetsMeHomePage = "http://homepage.example/";
}
}
