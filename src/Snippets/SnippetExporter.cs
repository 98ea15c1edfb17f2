using System.IO;
using System.Text;
using Snippets.Storage;

namespace Snippets {
	/// <summary>
	/// Writes a snippet's code to a file, byte for byte as UTF-8 without a byte-order mark.
	/// </summary>
	internal static class SnippetExporter {
		public static void ExportSnippet(Snippet snippet, string file) {
			File.WriteAllText(file, snippet.SourceCode ?? string.Empty, new UTF8Encoding(false));
		}
	}
}
