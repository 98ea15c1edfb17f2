/*
 * Yields text lazily from clipboard or drag-and-drop data: each dropped file is read whole,
 * otherwise Unicode text is preferred over plain text, and a null object yields nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

static class ClipboardReader {
	internal static bool ContainsFileData(IDataObject dataObject) {
		return dataObject.GetDataPresent(DataFormats.FileDrop);
	}

	internal static IEnumerable<string> GetTexts(IDataObject dataObject) {
		if (dataObject == null)
			yield break;

		// Files take priority over every text format, so if all file reads fail, no text is
		// returned at all.
		if (dataObject.GetDataPresent(DataFormats.FileDrop)) {
			string[] files = dataObject.GetData(DataFormats.FileDrop) as string[];
			if (files == null || files.Length == 0)
				yield break;

			foreach (string file in files) {
				string text;
				try {
					text = File.ReadAllText(file);
				}
				catch (Exception e) {
					// An unreadable file is logged and skipped, so fewer strings than paths may
					// come back.
					Logger.Log(StringResources.GetString(-1183897062), new object[] { e });
					continue;
				}
				yield return text;
			}
			yield break;
		}

		if (dataObject.GetDataPresent(DataFormats.UnicodeText)) {
			yield return dataObject.GetData(DataFormats.UnicodeText).ToString();
			yield break;
		}

		if (dataObject.GetDataPresent(DataFormats.Text))
			yield return dataObject.GetData(DataFormats.Text).ToString();
	}
}
