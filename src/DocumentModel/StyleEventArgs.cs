/*
 * Carries a Style, fixed at construction, for passing along with an event.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class StyleEventArgs
	{
		private Style _Style;

		public StyleEventArgs(Style s)
		{
			_Style = s;
		}

		public Style Style
		{
			get{return _Style;}
		}
	}
}
