/*
 * A library entry that wraps a Template and keeps its name in step with the template's name.
 * Dragging the entry offers the template as data keyed by the Template type. Saving adds a blank
 * flag and a reference to the template after the base entries, and loading reads them back in the
 * same order.
 */
using System;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel;

namespace Quaratia.Legacy.Version3_1.Libraries {
	internal class TemplateLibraryElement : LibraryElement {
		private Template _ContainedTemplate;
		private bool _IsBlank;

		public TemplateLibraryElement(PersistableDocument doc) : base(doc) {
		}

		public TemplateLibraryElement(PersistableDocument doc, Guid id) : base(doc, id) {
		}

		public override IDataObject DropData {
			get {
				DataObject obj = new DataObject();
				obj.SetData(typeof(Template), ContainedTemplate);
				return obj;
			}
		}
		
		/// <summary>
		/// Assigning a template copies its name onto the element. Assigning null clears the
		/// template but keeps the current name.
		/// </summary>
		public Template ContainedTemplate {
			get { return _ContainedTemplate; }
			set { 
				_ContainedTemplate = value;
				if (_ContainedTemplate != null) {
					base.Name = _ContainedTemplate.Name;
				}
			}
		}

		public bool IsBlank {
			get { return _IsBlank; }
			set { _IsBlank = value; }
		}

		public override string TypeName {
			get { return "Quaratia:TemplateLibraryElement";   }
		}

		/// <summary>
		/// An unchanged name is ignored. Otherwise the contained template is renamed before the
		/// element is.
		/// </summary>
		public override string Name {
			get {
				return base.Name;
			}
			set {
				if(!base.Name.Equals(value)) {
					if(_ContainedTemplate != null) {
						_ContainedTemplate.Name = value;
					}
					base.Name = value;
				}
			}
		}

		public override void CommitObjectData() {
			base.CommitObjectData ();
			AssociatedContext.SaveEntry("is-blank", new Scalar(_IsBlank.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("contained-template", new ObjectReference(_ContainedTemplate, AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData() {
			base.LoadObjectData ();
			// Any text other than exactly "False" loads as blank.
			_IsBlank = ((Scalar) AssociatedContext.GetEntry("is-blank")).Value.Equals("False") ? false : true;
			// A null template was saved as Guid.Empty, so ReferredObject returns null for it here.
			_ContainedTemplate = (Template) ((ObjectReference) AssociatedContext.GetEntry("contained-template")).ReferredObject;
		}
	}
}
