/*
 * Builds the text for a line-number gutter beside a TextBox. Each newline-separated line gets its
 * number, and each extra visual row caused by wrapping gets NUMBER_SEPARATOR.
 */
using Snippets;
using System;
using System.Text;
using System.Windows.Controls;

internal sealed class LineNumberGenerator
{
	static readonly string _newline = Environment.NewLine;

	readonly TextBox _txtBox;

	public LineNumberGenerator(TextBox txtBox)
	{
		_txtBox = txtBox;
	}

	public string GetLineNumbersText()
	{
		// WPF reports LineCount as -1 until layout information exists, and
		// GetLineIndexFromCharacterIndex below also depends on that layout.
		if (_txtBox.LineCount <= 0) _txtBox.UpdateLayout(); // dont know why, but this works OK
		string text = _txtBox.Text;
		StringBuilder builder = new StringBuilder();
		int pos = 0;
		int currLine = 1;
		int lastLineIndex = 0;
		builder.Append(currLine);
		while (pos < text.Length)
		{
			pos = text.IndexOf(_newline, pos);
			if (pos == -1)
			{
				AppendEmptyLines(builder, _txtBox.LineCount - 1 - lastLineIndex);
				break;
			}
			else
			{
				int index = _txtBox.GetLineIndexFromCharacterIndex(pos);
				AppendEmptyLines(builder, index - lastLineIndex);
				currLine++;
				AppendLineNumber(builder, currLine);
				lastLineIndex = index + 1;
				pos += _newline.Length;
			}
		}
		return builder.ToString();
	}

	private static void AppendLineNumber(StringBuilder builder, int number)
	{
		builder.Append(_newline);
		builder.Append(number);
	}

	private static void AppendEmptyLines(StringBuilder builder, int count)
	{
		for (int k = 0; k < count; k++)
		{
			builder.Append(_newline);
			builder.Append(DomainConsts.NUMBER_SEPARATOR);
		}
	}
}
