using System;
using System.Windows.Forms;

namespace Quaratia.Legacy.Version3_1.Editors
{
	/// <summary>
	/// A panel that exposes a TextEditingCapabilities and a TextEditController property
	/// based on its sub-controls.
	/// </summary>
	internal class ControlledPanel : Panel, IControlledEditor
	{
		private TextEditController _Controller;
		private TextEditCapabilities _Capabilities;

		public event EventHandler CapabilitiesChanged;

		private void OnCapabilitiesChanged(EventArgs e) 
		{
			if(CapabilitiesChanged != null) 
			{
				CapabilitiesChanged(this, e);
			}
		}

		/// <summary>
		/// Recomputes the panel's capabilities as the bitwise AND of every child editor's flags, so
		/// a feature stays available only if all child editors support it. It also pushes the
		/// current controller down to each child, and raises CapabilitiesChanged when the set changes.
		/// </summary>
		private void ResetCapabilities() 
		{
			int ctlCount = 0;
			TextEditCapabilities newCap = TextEditCapabilities.All;
			
			foreach(Control c in this.Controls) 
			{
				IControlledEditor iEditor = c as IControlledEditor;
				if(iEditor != null) 
				{
					ctlCount ++;
					iEditor.Controller = _Controller;
					newCap = newCap & iEditor.Capabilities;
				}
			}

			// empty panel has no capabilities.
			TextEditCapabilities oldCap = _Capabilities;
			_Capabilities = ctlCount == 0 ? TextEditCapabilities.None : newCap;
			if(_Capabilities != oldCap)
				OnCapabilitiesChanged(EventArgs.Empty);
		}

		// ------ Event handlers -------
		
		private void Control_CapabilitiesChanged(object sender, EventArgs e) 
		{
			ResetCapabilities();
		}

		// ------ Method overrides ------

		protected override void OnControlAdded(ControlEventArgs e)
		{
			IControlledEditor iEditor = e.Control as IControlledEditor;

			if(iEditor != null) 
			{
				iEditor.Controller = _Controller;
				// Subscribing lets a child's later capability change update the panel's combined
				// set. The handler is unsubscribed when the child is removed.
				iEditor.CapabilitiesChanged += new EventHandler(Control_CapabilitiesChanged);
				this.ResetCapabilities();
			}

			base.OnControlAdded (e);
		}


		protected override void OnControlRemoved(ControlEventArgs e)
		{
			IControlledEditor iEditor = e.Control as IControlledEditor;

			if(iEditor != null)
			{
				// The child is detached before the recompute, but it is still in Controls at this
				// point, so it may still be counted in the AND.
				iEditor.Controller = null;
				iEditor.CapabilitiesChanged -= new EventHandler(Control_CapabilitiesChanged);
				this.ResetCapabilities();
			}

			base.OnControlRemoved (e);
		}
		

		#region IControlledEditor Members

		public TextEditCapabilities Capabilities
		{
			get
			{
				return _Capabilities;
			}
		}

		public TextEditController Controller
		{
			get
			{
				return _Controller;
			}
			set
			{
				// The field is stored first, so children added while the loop runs already see the
				// new controller through OnControlAdded.
				_Controller = value;

				foreach(Control c in this.Controls) 
				{
					IControlledEditor iEditor = c as IControlledEditor;
					if(iEditor != null) 
						iEditor.Controller = value;
				}

			}
		}

		#endregion
	}
}
