/*
 * Static helpers for HTML output. One formats a colour as a hex RGB string. The other strips
 * script, object and base tags and inline "on..." attributes from markup through a fixed sequence
 * of regular-expression replacements.
 */
namespace Quaratia.Legacy.Version3_1
{
	using System;
	using System.Drawing;
	using System.Text.RegularExpressions;


	internal class HtmlFunctions
	{
		private HtmlFunctions()
		{

		}

		public static string GetHexRgbValue(Color color)
		{
			// Alpha is ignored; for example, R 255, G 128, B 0 gives "#FF8000".
			return string.Format("#{0:X2}{1:X2}{2:X2}",
				color.R, color.G, color.B);
		}

		public static string CleanHtml(string html)
		{
			string final;

			// Whole script and object blocks are removed before the lone opening tags, so a
			// block's content goes with it when it has a closing tag.
			Regex reg = new Regex(@"<script[^>]*>.*?</script>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			final = reg.Replace(html, "");

			reg = new Regex(@"<object[^>]*>.*?</object>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			final = reg.Replace(final, "");

			reg = new Regex(@"<object[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			final = reg.Replace(final, "");

			reg = new Regex(@"<script[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			final = reg.Replace(final, "");

			// $1 puts back the character matched just before "on", so only the attribute is
			// dropped; quoted values are handled here and unquoted ones next.
			reg = new Regex(@"([^a-z])on[a-z_0-9]+=[""'][^""]+[""']", RegexOptions.IgnoreCase);
			final = reg.Replace(final, @"$1");

			reg = new Regex(@"([^a-z])on[a-z_0-9]+=[^ ]+", RegexOptions.IgnoreCase);
			final = reg.Replace(final, @"$1");

			// Removing the base tag keeps frame references pointing at the parent page.
			reg = new Regex(@"<base[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			final = reg.Replace(final, @"");

			return final;
		}
	}
}
