/*
 * Turns the small HTML subset used in text fields into WPF inline XAML, or strips it: a single
 * leading break can be cut, and break, bold, italic and underline tags are renamed to their XAML
 * elements.
 */
using System.Text.RegularExpressions;

namespace Peltezo.Naturdata.Client.Helpers
{
	public class HtmlHelper
	{
		public static string RemoveHeadBreakLineHtml(string value)
		{
			if (value == null)
			{
				return string.Empty;
			}

			if (value.IndexOf("<br/>") == 0)
			{
				return value.Substring("<br/>".Length);
			}

			if (value.IndexOf("<br />") == 0)
			{
				return value.Substring("<br />".Length);
			}

			return value;
		}

		public static string ConvertToXaml(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}

			// Matching is exact and case-sensitive, so tags with attributes or capitals such as
			// <B> pass through unchanged.
			return value.Replace("<br/>", "<LineBreak/>").Replace("<br />", "<LineBreak/>")
				.Replace("<b>", "<Bold>").Replace("</b>", "</Bold>")
				.Replace("<i>", "<Italic>").Replace("</i>", "</Italic>")
				.Replace("<u>", "<Underline>").Replace("</u>", "</Underline>");
		}
	}

	public static class HtmlRemoval
	{
		/// <summary>
		/// Strips HTML tags using a static, compiled RegEx
		/// </summary>
		public static string StripTagsRegexCompiled(string source)
		{
			return HtmlRegex.Replace(source, string.Empty);
		}

		/// <summary>
		/// The lazy pattern removes each tag separately, so "&lt;b&gt;Ugle&lt;/b&gt;" becomes
		/// "Ugle"; a tag split across lines is not matched because . skips newlines.
		/// </summary>
		private static readonly Regex HtmlRegex = new Regex("<.*?>", RegexOptions.Compiled);
	}
}
