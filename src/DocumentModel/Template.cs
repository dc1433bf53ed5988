/*
 * A page fragment of the template kind that can place itself in another design document's template
 * library. AddTemplateToDocument looks up an existing library element by fragment identifier and
 * either adds a renamed copy, overwrites the found template while keeping its name, or returns the
 * found template unchanged.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	#region Document

	internal class Template : PageFragment
	{
		public Template(PersistableDocument doc) : 
			base(false, doc){}

		public Template(PersistableDocument doc, Guid id) : 
			base(doc, id){}

		protected override PageFragmentType FragmentType
		{
			get
			{
				return PageFragmentType.Template;
			}
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:Master";
			}
		}
		
		public Template AddTemplateToDocument(DesignDocument newDesignDoc, bool overwrite)
		{
			Quaratia.Legacy.Version3_1.Libraries.TemplateLibraryElement tle = newDesignDoc.GetTemplateLibraryElement(this.PageFragmentIdentifier);

			// No element with this identifier yet: a copy is added under a name unused in the
			// target library.
			if(tle == null)
			{
				Quaratia.Legacy.Version3_1.Libraries.TemplateLibraryElement newTLE = new Quaratia.Legacy.Version3_1.Libraries.TemplateLibraryElement(newDesignDoc);

				Template etem =  (Template)this.Copy(newDesignDoc);

				// make sure we don't have any conflicting template names
				if(newDesignDoc.TemplateLibrary.HasLibraryElement(etem.Name))
				{
					// The name gains a " {0}" pattern, which the library fills in to make it
					// unique.
					etem.Name = newDesignDoc.TemplateLibrary.GetUniqueUnusedName(etem.Name + " {0}");
				}

				newTLE.ContainedTemplate = etem;
				newDesignDoc.TemplateLibrary.AddElement(newTLE);
				// Set after the template's possible rename, so the element and its template share
				// the same name.
				newTLE.Name = newTLE.ContainedTemplate.Name;
				return etem;
			}
			else
			{
				if(overwrite)
				{
					string name = tle.ContainedTemplate.Name;
					// Copies content over the existing template but restores its former name.
					tle.ContainedTemplate.CopyFrom(this);
					tle.ContainedTemplate.Name = name;
					return tle.ContainedTemplate;
				}
				else
				{
					return tle.ContainedTemplate;
				}
			}
		}

	}

	#endregion
}
