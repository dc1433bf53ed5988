/*
 * Carries a single page, fixed at construction, for page added and removed notifications.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class PageEventArgs
	{
		private Page _Page;

		public PageEventArgs(Page p)
		{
			_Page = p;
		}

		public Page Page
		{ get { return _Page; } }
	}
}
