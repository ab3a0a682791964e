/*
 * Shortens text to fit a pixel width according to the given flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObveRix.Utilities
{
	internal sealed class StringHelper
	{

		public static string CompactString(string value, int width, Font font, TextFormatFlags flags)
		{
			// ModifyString rewrites this copy in place and ends shortened text with '\0', so the
			// caller's string stays intact.
			string result = string.Copy(value);
			TextRenderer.MeasureText(result, font, new Size(width, 0), flags | TextFormatFlags.ModifyString);
			if (result.IndexOf('\0') == -1)
			{
				return result;
			}
			else
			{
				return result.Substring(0, result.IndexOf('\0'));
			}
		}

	}
}
