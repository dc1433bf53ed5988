/*
 * Holds the settings for one diagram render: an untyped context object, a render type, three
 * masking flags and two mode flags. The masks are fixed at construction and have no setters.
 * ReferenceMode and TemplateMode start false and can be changed at any time through their setters.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.Cryptography;

using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects.EditorDialogs;

namespace Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor {
	internal class DiagramRenderingContext {
		private object _Context;
		private DiagramRenderType _Type;
		private bool _MaskFixedObjects, _MaskReferenceObjects, _MaskHyperlinks, _ReferenceMode, _TemplateMode;
		/// <summary>
		/// Turns on all three masks, so new DiagramRenderingContext(ctx, type) masks fixed objects,
		/// reference objects and hyperlinks.
		/// </summary>
		public DiagramRenderingContext(object context, DiagramRenderType type) : this(context, type, true, true, true) {
		}
		public DiagramRenderingContext(object context, DiagramRenderType type, bool mask,
                                        bool maskRef, bool maskLinks) {
            _Context = context;
			_Type = type;
            _MaskFixedObjects = mask;
            _MaskReferenceObjects = maskRef;
            _MaskHyperlinks = maskLinks;
        }
		public object Context {
			get { return _Context; }
		}
		public DiagramRenderType Type {
			get { return _Type; }
		}
		public bool MaskFixedObjects {
			get { return _MaskFixedObjects; }
		}
        public bool MaskReferenceObjects {
            get { return _MaskReferenceObjects; }
        }
        public bool MaskHyperlinks {
            get { return _MaskHyperlinks; }
        }
        /// <summary>
        /// This flag and TemplateMode are not set by either constructor.
        /// </summary>
        public bool ReferenceMode {
            get { return _ReferenceMode; }
            set { _ReferenceMode = value; }
        }
        public bool TemplateMode {
            get { return _TemplateMode;  }
            set { _TemplateMode = value;  }
        }
	}
}
