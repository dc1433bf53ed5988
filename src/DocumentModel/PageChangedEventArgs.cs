/*
 * Carries the page a sitemap node held before a change and the page that replaced it, both fixed
 * at construction.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class PageChangedEventArgs
	{
		private Page _OldPage;
		private Page _NewPage;

		public PageChangedEventArgs(Page oldPage, Page newPage)
		{
			_OldPage = oldPage;
			_NewPage = newPage;
		}

		public Page OldPage
		{ get { return _OldPage; } }

		public Page NewPage
		{ get { return _NewPage; } }
	}
}
