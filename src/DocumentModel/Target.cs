using System;
using Quaratia.Legacy.Version3_1.DocumentModel.Interaction;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class Target : PersistableObject
	{
		/// <summary>
		/// Raised when Hyperlink or Text is set.
		/// </summary>
		public event EventHandler TargetUpdated;
		private void OnTargetUpdated(EventArgs e)
		{
			if ( TargetUpdated != null )
			{
				TargetUpdated(this, e);
			}
		}

		/// <summary>
		/// Raised only by the Text setter, just before TargetUpdated.
		/// </summary>
		public event EventHandler TextChanged;
		protected void OnTextChanged(EventArgs e)
		{
			if ( TextChanged != null )
			{
				TextChanged(this, e);
			}
		}

		/// <summary>
		/// These initial values match the defaults LoadObjectData applies when the popup entries
		/// are missing.
		/// </summary>
		private string _Hyperlink = "";
		private string _Text = "";
		/// <summary>
		/// Read through TextIsPageName, which also reports true whenever _Text is empty.
		/// </summary>
		private bool _TextIsPageName = true;
		private bool _NewWindow = false;
		private bool _PopupShowStatus = true;
		private bool _PopupShowToolbar = true;
		private bool _PopupShowLocation = true;
		private bool _PopupShowMenubar = true;
		private bool _PopupShowDirectories = true;
		private bool _PopupIsResizable = true;
		private bool _PopupShowScrollbars = true;
		private float _PopupHeight = 500f;
		private float _PopupWidth = 500f;
		private float _PopupLeft = 100f;
		private float _PopupTop = 100f;
		private bool _PopupCenterWindow = true;
		private bool _RedirectMainWindow = false;
		private bool _CloseWindow = false;

		public Target(PersistableDocument doc) : base(doc) {}
		public Target(PersistableDocument doc, System.Guid id) : base(doc, id) {}

		public Target Copy(PersistableDocument newDoc)
		{
			// Every field is copied unchanged, so a page link keeps the same Guid text in the new
			// document.
			Target newTarget = CopyToDocument(newDoc) as Target;

			//URL Properties
			newTarget._Hyperlink = _Hyperlink;
			newTarget._Text = _Text;
			newTarget._TextIsPageName = _TextIsPageName;
			newTarget._NewWindow = _NewWindow;

			//Popup properites
			newTarget._PopupCenterWindow = _PopupCenterWindow;
			newTarget._PopupHeight = _PopupHeight;
			newTarget._PopupIsResizable = _PopupIsResizable;
			newTarget._PopupLeft = _PopupLeft;
			newTarget._PopupShowDirectories = _PopupShowDirectories;
			newTarget._PopupShowLocation = _PopupShowLocation;
			newTarget._PopupShowMenubar = _PopupShowMenubar;
			newTarget._PopupShowScrollbars = _PopupShowScrollbars;
			newTarget._PopupShowStatus = _PopupShowStatus;
			newTarget._PopupShowToolbar = _PopupShowToolbar;
			newTarget._PopupTop = _PopupTop;
			newTarget._PopupWidth = _PopupWidth;

			//Window properties
			newTarget._CloseWindow = _CloseWindow;
			newTarget._RedirectMainWindow = _RedirectMainWindow;

			return newTarget;
		}


		#region Properties

		public override void CommitObjectData()
		{
			AssociatedContext.SaveEntry("target", _Hyperlink);
			AssociatedContext.SaveEntry("text", _Text);
			// Bools are saved as "True" or "False". The popup floats go into Scalars unconverted,
			// and LoadObjectData casts them straight back to float.
			AssociatedContext.SaveEntry("text-is-pagename", new Scalar(this.TextIsPageName.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("new-window",new Scalar(_NewWindow.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("popup-showstatus", new Scalar(_PopupShowStatus.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("popup-showtoolbar", new Scalar(_PopupShowToolbar.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("popup-showlocation", new Scalar(_PopupShowLocation.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("popup-showmenubar", new Scalar(_PopupShowMenubar.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("popup-showdirectories", new Scalar(_PopupShowDirectories.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("popup-isresizable", new Scalar(_PopupIsResizable.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("popup-showscrollbars", new Scalar(_PopupShowScrollbars.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("popup-centerwindow", new Scalar(_PopupCenterWindow.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("popup-height", new Scalar(_PopupHeight, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("popup-width", new Scalar(_PopupWidth, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("popup-left", new Scalar(_PopupLeft, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("popup-top", new Scalar(_PopupTop, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("close-window", new Scalar(_CloseWindow.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("redirect-main-window", new Scalar(_RedirectMainWindow.ToString(), AssociatedContext.DocumentContext));

			AssociatedContext.SaveEntry("target-is-page", new Scalar(TargetIsPage.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("target-page", new ObjectReference(TargetPage, AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData()
		{
			// When the document loads with reset ids, a page link's Guid is looked up in
			// NewIdTable and replaced by the new id found there. A non-page URL, or a page id
			// missing from the table, is kept as written.
			if(AssociatedContext.DocumentContext.ResetIds)
			{
				string url = ((Scalar)(AssociatedContext.GetEntry("target"))).Value.ToString();
				System.Guid uid = GetPageId(url);
				if(uid != System.Guid.Empty)
				{
					object newID = AssociatedContext.DocumentContext.NewIdTable[uid];
					string newLink = (newID != null) ? "page://" + newID.ToString() : url;
					_Hyperlink = newLink;
				}
				else
				{
					_Hyperlink = url;
				}
			
			}
			else
			{
				_Hyperlink = ((Scalar)(AssociatedContext.GetEntry("target"))).Value.ToString();
			}
			
			_Text = ((Scalar)(AssociatedContext.GetEntry("text"))).Value.ToString();
			// Only the exact string "False" gives false. Any other stored value, such as "True" or
			// "false", gives true.
			if(AssociatedContext.GetEntry("text-is-pagename") != null)
			{
				this._TextIsPageName =
					(((Scalar)(AssociatedContext.GetEntry("text-is-pagename"))).Value.Equals("False")) ? false : true;
			}

			if(AssociatedContext.GetEntry("new-window") != null)
			{
				_NewWindow =
					(((Scalar)(AssociatedContext.GetEntry("new-window"))).Value.Equals("False")) ? false : true;
			}
			else
			{
				_NewWindow = false; //Zero-value of a boolean.
			}
			

			// The popup-showstatus entry stands for the whole popup group. When it exists, the
			// other popup entries are read without a null check, except close-window. When it is
			// missing, all popup values and _CloseWindow fall back to their defaults.
			if(AssociatedContext.GetEntry("popup-showstatus") != null)
			{
				_PopupShowStatus =
					(((Scalar)(AssociatedContext.GetEntry("popup-showstatus"))).Value.Equals("False")) ? false : true;
				_PopupShowToolbar =
					(((Scalar)(AssociatedContext.GetEntry("popup-showtoolbar"))).Value.Equals("False")) ? false : true;
				_PopupShowLocation =
					(((Scalar)(AssociatedContext.GetEntry("popup-showlocation"))).Value.Equals("False")) ? false : true;				
				_PopupShowMenubar =
					(((Scalar)(AssociatedContext.GetEntry("popup-showmenubar"))).Value.Equals("False")) ? false : true;
				_PopupShowDirectories =
					(((Scalar)(AssociatedContext.GetEntry("popup-showdirectories"))).Value.Equals("False")) ? false : true;
				_PopupIsResizable =
					(((Scalar)(AssociatedContext.GetEntry("popup-isresizable"))).Value.Equals("False")) ? false : true;
				_PopupShowScrollbars =
					(((Scalar)(AssociatedContext.GetEntry("popup-showscrollbars"))).Value.Equals("False")) ? false : true;
				_PopupCenterWindow =
					(((Scalar)(AssociatedContext.GetEntry("popup-centerwindow"))).Value.Equals("False")) ? false : true;
				// These casts expect each Scalar to hold a float, which is how CommitObjectData
				// writes them.
				_PopupWidth = (float)((Scalar)AssociatedContext.GetEntry("popup-width")).Value;
				_PopupHeight = (float)((Scalar)AssociatedContext.GetEntry("popup-height")).Value;
				_PopupLeft = (float)((Scalar)AssociatedContext.GetEntry("popup-left")).Value;
				_PopupTop = (float)((Scalar)AssociatedContext.GetEntry("popup-top")).Value;
			
				// close-window is checked on its own, so data with popup entries but no
				// close-window entry loads with false.
				if(AssociatedContext.GetEntry("close-window") != null)
				{
					_CloseWindow =
						(((Scalar)(AssociatedContext.GetEntry("close-window"))).Value.Equals("False")) ? false : true;
				}
				else
				{
					_CloseWindow = false; //Zero-value of a boolean.
				}
			}
			else
			{
				_PopupShowStatus = true;
				_PopupShowToolbar = true;
				_PopupShowLocation = true;				
				_PopupShowMenubar = true;
				_PopupShowDirectories = true;
				_PopupIsResizable = true;
				_PopupShowScrollbars = true;
				_PopupHeight = 500f;
				_PopupWidth = 500f;
				_PopupLeft = 100f;
				_PopupTop = 100f;
				_PopupCenterWindow = true;
				_CloseWindow = false;
			}

			if(AssociatedContext.GetEntry("redirect-main-window") != null)
			{
				_RedirectMainWindow =
					(((Scalar)(AssociatedContext.GetEntry("redirect-main-window"))).Value.Equals("False")) ? false : true;
			}
			else
			{
				_RedirectMainWindow = false; //Zero-value of a boolean.
			}
			
			// Defers UniqueIDtoFragmentID until the whole document has loaded, when the linked
			// page can be looked up. The handler unsubscribes itself, so it runs once per load.
			ContainingDocument.FinishedLoading += new EventHandler(ContainingDocument_FinishedLoading);
		}

		/// <summary>
		/// Name of the type as stored in the document file
		/// </summary>
		public override string TypeName { get { return "Quaratia:Target"; } }

		/// <summary>
		/// The url
		/// </summary>
		public string Hyperlink
		{
			get { return _Hyperlink; }
			set { _Hyperlink = value; OnTargetUpdated(System.EventArgs.Empty); }
		}

		/// <summary>
		/// True if the url currently points to a page
		/// </summary>
		public bool TargetIsPage
		{
			get
			{
				if(this.Hyperlink.IndexOf("page://") != -1)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Returns the page id encoded in the specified link or Guid.Empty if there is none
		/// </summary>
		/// <param name="link">the link to scan</param>
		/// <returns>the page id</returns>
		public static System.Guid GetPageId(string link)
		{
			if(link.Length > 7 && link.Substring(0, 7).Equals("page://"))
			{
				string uid = link.Substring(7, link.Length-7);
				return new System.Guid(uid);
			}
			else
			{
				return System.Guid.Empty;
			}
		}


		/// <summary>
		/// (Obsolete) Gets the target page based on it's Unique ID
		/// </summary>
		/// <returns>the page or null if no page was found</returns>
		public Page TargetPageFromUniqueID
		{
			get
			{
				// Unlike TargetPage, this throws for a non-page link. It looks the Guid up as an
				// object id, not as a fragment identifier.
				if(!TargetIsPage)
					throw new Exception("Target is not a page.");

				Guid pageId = GetPageId(_Hyperlink);
				return (Page)PersistableObject.GetObject(this.ContainingDocument, pageId);
			}
		}

		public Page TargetPage
		{
			get
			{
				if(!TargetIsPage)
					return null;			
			
				Guid pageId = GetPageId(_Hyperlink);
				// The Guid is first read as a page fragment identifier. When no page matches, the
				// link may still hold a unique id, so it is converted in place and the lookup
				// repeated. Reading this property can therefore change Hyperlink, and that change
				// raises no TargetUpdated.
				Page page = ((DesignDocument)ContainingDocument).Sitemap.GetPageByPageFragmentIdentifier(pageId);
				if(page == null) //Going to do a reconcile
				{
					UniqueIDtoFragmentID();
					pageId = GetPageId(_Hyperlink);
					page = ((DesignDocument)ContainingDocument).Sitemap.GetPageByPageFragmentIdentifier(pageId);
				}
				return page;
			}
		}

		
		

		public string GetPageName()
		{
			Page targetPage = this.TargetPage;
			// The page must also still exist by name in the sitemap. Otherwise "#" is returned,
			// which the properties below treat as "no page".
			if(targetPage != null && ((DesignDocument)ContainingDocument).Sitemap.PageExists(targetPage.Name))
				return targetPage.Name;
			else
				return "#";
		}

		/// <summary>
		/// How the url should be displayed in the ui
		/// </summary>
		public string HyperlinkDisplay
		{
			get
			{
				// A close-window link that doesn't redirect the main window shows "Close Window",
				// whatever its URL.
				if(this.CloseWindow && !this.RedirectMainWindow)
				{
					return "Close Window";
				}

				if(TargetIsPage)
				{
					string pageName = GetPageName();
					// A found page is shown as its name plus ".html", so a page named Home shows
					// Home.html. A missing page shows "#".
					if(pageName != "#")
						return pageName + ".html";
					else
						return pageName;
				}
				else
				{
					return Hyperlink;
				}
			}
		}

		public bool TextIsPageName
		{
			// An empty stored text always counts as page-name text, so a page link with no text
			// shows the page name.
			get { return (_TextIsPageName || _Text.Length == 0); }
			set { _TextIsPageName = value; }
		}

		/// <summary>
		/// The text
		/// </summary>
		public string Text
		{
			get 
			{
				// This follows the same close-window rule as HyperlinkDisplay. For a page link
				// that uses the page name, the result is "#" when the page is missing.
				if(this.CloseWindow && !this.RedirectMainWindow)
				{
					return "Close Window";
				}
				if(TargetIsPage && TextIsPageName)
				{
					return GetPageName();
				}
				else
				{
					return _Text;
				}
			}
			// Stores the raw text, so the getter may still return the page name or "Close Window"
			// in its place.
			set { _Text = value; OnTextChanged(System.EventArgs.Empty); OnTargetUpdated(System.EventArgs.Empty); }
		}


		/// <summary>
		/// This setter and the window and popup setters below only store the value and raise no
		/// event.
		/// </summary>
		public bool NewWindow
		{
			get { return _NewWindow; }
			set { _NewWindow = value; }
		}

		public bool RedirectMainWindow
		{
			get { return _RedirectMainWindow;}
			set { _RedirectMainWindow = value; }
		}

		public bool CloseWindow
		{
			get { return _CloseWindow; }
			set { _CloseWindow = value; }
		}

		public bool PopupCenterWindow
		{
			get { return _PopupCenterWindow;}
			set { _PopupCenterWindow = value; }
		}
		
		public bool PopupShowStatus
		{
			get { return _PopupShowStatus;}
			set { _PopupShowStatus = value; }
		}
		
		public bool PopupShowToolbar
		{
			get { return _PopupShowToolbar;}
			set { _PopupShowToolbar = value; }
		}
		
		public bool PopupShowLocation
		{
			get { return _PopupShowLocation;}
			set { _PopupShowLocation = value; }
		}
		
		public bool PopupShowMenubar
		{
			get { return _PopupShowMenubar;}
			set { _PopupShowMenubar = value; }
		}
		
		public bool PopupShowDirectories
		{
			get { return _PopupShowDirectories;}
			set { _PopupShowDirectories = value; }
		}
		
		public bool PopupIsResizable
		{
			get { return _PopupIsResizable;}
			set { _PopupIsResizable = value; }
		}
		
		public bool PopupShowScrollbars
		{
			get { return _PopupShowScrollbars;}
			set { _PopupShowScrollbars = value; }
		}
		
		public float PopupHeight
		{
			get { return _PopupHeight;}
			set { _PopupHeight = value; }
		}
		
		public float PopupWidth
		{
			get { return _PopupWidth;}
			set { _PopupWidth = value; }
		}

		public float PopupLeft
		{
			get { return _PopupLeft; }
			set { _PopupLeft = value; }
		}

		public float PopupTop
		{
			get { return _PopupTop; }
			set { _PopupTop = value; }
		}
		#endregion

        private void ContainingDocument_FinishedLoading(object sender, EventArgs e)
        {
            // The handler is removed before converting, so it is already detached even if the
            // conversion throws.
            ContainingDocument.FinishedLoading -= new EventHandler(ContainingDocument_FinishedLoading);
            
            UniqueIDtoFragmentID(); //Convert the Target object's Hypelink to use the new PageFragmentIdentifier
        }

		private void UniqueIDtoFragmentID()
		{
			if(this.TargetIsPage && TargetPageFromUniqueID != null)
				_Hyperlink = "page://" + TargetPageFromUniqueID.PageFragmentIdentifier;
		}
	}
}
