/*
 * Carries the state of one HTML rendering pass. It holds a shared StringBuilder that objects
 * append markup to, the current object and its enclosing reference, resource-path settings, and a
 * table of short element ids. CurrentScriptObjectId creates an id the first time a (reference,
 * object) pair asks for one, and returns that same id afterwards. GetScriptObjectId only looks ids
 * up, so an id must be assigned before anyone looks it up. Callers must set CurrentObject, and
 * ContainingReference where it applies, before reading CurrentScriptObjectId.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor
{
	using System;
	using System.Text;
	using System.Collections;
	using System.Security.Permissions;
	using System.Security.Policy;

	using Quaratia.Legacy.Version3_1.DocumentModel.Objects;

	internal class HtmlRenderingContext
	{
		/// <summary>
		/// Next number used for a generated id. It only grows, so ids within one context never
		/// repeat.
		/// </summary>
		int _IdCounter = 0;
		ReferenceDiagramObject _ContainingReference;
		DiagramObject _CurrentObject;
		StringBuilder _Html = new StringBuilder(4000);

		/// <summary>
		/// Maps a GetKey string to the id generated for it.
		/// </summary>
		Hashtable _IdTable = new Hashtable();

		string _ResourcesPath;
		string _FullResourcePath = "";
		bool _RichTextAsImage;

		public HtmlRenderingContext()
		{

		}

		public ReferenceDiagramObject ContainingReference
		{
			get
			{
				return _ContainingReference;
			}
			set
			{
				_ContainingReference = value;
			}
		}
		public DiagramObject CurrentObject
		{
			get
			{
				return _CurrentObject;
			}
			set
			{
				_CurrentObject = value;
			}
		}

		public StringBuilder Html
		{
			get
			{
				return _Html;
			}
		}
		public string CurrentScriptObjectId
		{
			get
			{
				// GetKey reads _CurrentObject.UniqueIdentifier, so a null CurrentObject throws
				// here.
				string key = GetKey(_ContainingReference, _CurrentObject);

				if(_IdTable.Contains(key))
				{
					return _IdTable[key] as string;
				}
				else
				{
					// The first new key gets "u0", the next "u1", and so on.
					string htmlKey = string.Format("u{0}", _IdCounter++);
					_IdTable[key] = htmlKey;
					return htmlKey;
				}
			}
		}

		/// <summary>
		/// The key is the child's identifier alone, or "reference:child" inside a reference. This
		/// gives the same object placed under two references two separate ids.
		/// </summary>
		private string GetKey(DiagramObject containingReference, DiagramObject child)
		{
			string key = null;
			if(containingReference == null)
			{
				key = string.Format(
					"{0}",
					child.UniqueIdentifier.ToString());
			}
			else
			{
				key = string.Format(
					"{0}:{1}",
					containingReference.UniqueIdentifier.ToString(),
					child.UniqueIdentifier.ToString());
			}
			return key;
		}
		public string GetScriptObjectId(
			ReferenceDiagramObject containingReference,
			DiagramObject child)
		{
			string key = GetKey(containingReference, child);
			// Returns null when no id has been generated for this pair yet.
			return _IdTable[key] as string;
		}

		public string ResourcePath
		{
			get
			{
				return _ResourcesPath;
			}
			set
			{
				_ResourcesPath = value;
			}
		}
		public string FullResourcePath
		{
			get
			{
				return _FullResourcePath;
			}
			set
			{
				_FullResourcePath = value;
			}
		}
		public bool RichTextAsImage
		{
			get
			{
				return _RichTextAsImage;
			}
			set
			{
				_RichTextAsImage = value;
			}
		}
	}
}
