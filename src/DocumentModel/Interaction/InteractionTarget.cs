/*
 * Describes where an interaction leads, either a hyperlink text or a page, selected by
 * TargetIsPage. Commit saves the hyperlink, the page flag and an object reference to _TargetPage,
 * while load restores only the referred page's id into _TargetPagePackageId and leaves _TargetPage
 * unset. Only the Hyperlink setter raises TargetUpdated. GetPageName and GetHyperlinkForPrototype
 * return "", so HyperlinkDisplay is "" for page targets.
 */
using System;
using System.Collections;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Interaction
{
	internal class InteractionTarget : PersistableObject 
	{
		public event EventHandler TargetUpdated;

		private void OnTargetUpdated(EventArgs e) 
		{
			if (TargetUpdated != null) {TargetUpdated(this, e);}
		}

		private string _Hyperlink="";
		private bool _TargetIsPage;
		private Guid _TargetPagePackageId;
		private Page _TargetPage;

		public InteractionTarget(PersistableDocument doc):base(doc) 
		{
		}

		public InteractionTarget(PersistableDocument doc,Guid id):base(doc,id) 
		{
		}


		#region Public Properties
		public Page TargetPage 
		{
			set 
			{
				_TargetPage=value;
			}
		}
		#endregion
		#region PersistableObject Members

		public override void CommitObjectData()
		{
			AssociatedContext.SaveEntry("target",_Hyperlink);

			AssociatedContext.SaveEntry("target-is-page",new Scalar(_TargetIsPage.ToString(),AssociatedContext.DocumentContext));
			// The page is saved as an object reference; loading reads its id into _TargetPagePackageId.
			AssociatedContext.SaveEntry("target-page-id",new ObjectReference(_TargetPage,AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData()
		{
			_Hyperlink = ((Scalar)AssociatedContext.GetEntry("target")).Value.ToString();

			// Any stored value other than exactly "False" loads as true.
			_TargetIsPage = ( ((Scalar)AssociatedContext.GetEntry("target-is-page")).Value.Equals("False")? false:true);

			_TargetPagePackageId = ((ObjectReference)AssociatedContext.GetEntry("target-page-id")).ReferredObjectId;
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:InteractionTarget";
			}
		}
		#endregion

		#region Public Properties
		public string Hyperlink
		{
			get{return _Hyperlink;}
			set
			{
				_Hyperlink=value; OnTargetUpdated(EventArgs.Empty);
			}
		}

		public bool TargetIsPage
		{
			get{return _TargetIsPage;}
			set{_TargetIsPage=value;}
		}

		/// <summary>
		/// The link argument is ignored; this returns the stored page id.
		/// </summary>
		public Guid GetPageId(string link)
		{
			return _TargetPagePackageId;
		}

		public Guid TargetPagePackageId
		{
			get{return _TargetPagePackageId;}
			set{_TargetPagePackageId=value;}
		}

		

		public string GetPageName()
		{
			return "";
		}

		/// <summary>
		/// For a page target this returns GetPageName(), which is ""; otherwise it returns the
		/// hyperlink text.
		/// </summary>
		public string HyperlinkDisplay
		{
			get
			{
				if(_TargetIsPage) 
				{
					return GetPageName();
				}
				else 
				{
                    return Hyperlink;
				}
			}
		}
		#endregion

		#region Methods
		public string GetHyperlinkForPrototype(Hashtable pageIdToUniquePageName)
		{
			return "";
		}
		#endregion
	}
}
