using System.IO;
using System.Text;
using Snippets.Storage;

namespace Snippets {
	/// <summary>
	/// Writes a snippet's code to a file.
	/// </summary>
	internal static class SnippetExporter {
		public static void ExportSnippet(Snippet snippet, string file) {
			File.WriteAllText(file, snippet.SourceCode ?? string.Empty, Encoding.UTF8);
		}
	}
}
