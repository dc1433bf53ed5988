/*
 * Applies a set of style property changes to a diagram object as an edit that can be undone. The
 * constructor clones the requested values and snapshots all twelve style properties the object
 * currently has. Commit writes the new values and RollBack writes the snapshot. Each then calls
 * the base, so the rectangles are measured and the events are raised afterwards. Only keys present
 * in a table are touched, and a property is assigned only when its value differs from the current
 * one.
 */
using System;
using System.Collections;
using System.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Edit
{
	internal class DiagramObjectStyleEdit : DiagramObjectEdit
	{
		/// <summary>
		/// A shallow clone of the caller's table, so adding or removing keys in the caller's table
		/// later does not change what Commit applies.
		/// </summary>
		private Hashtable _NewValues;
		private Hashtable _OldValues = new Hashtable();

		// object and new values... should be constant.
		public DiagramObjectStyleEdit(DiagramObject obj, Hashtable newValues) : base(obj)
		{
			_NewValues = (Hashtable)newValues.Clone();
			// The base constructor has already measured the "before" rectangle, so the rectangle
			// and this snapshot describe the same state.
			LoadValuesToTable(_OldValues);
			//old location and rect loaded in base class
		}

		/// <summary>
		/// A missing key leaves that property untouched. A present key must hold exactly the boxed
		/// type unboxed here (FontSize and BorderWidth as float, not double; alignments as
		/// StringAlignment), or the cast throws InvalidCastException.
		/// </summary>
		private void SetValuesFromTable(Hashtable t)
		{
			if (t.Contains("StyleName"))
			{
				string newValue = (string)t["StyleName"];
				// The StyleName value must not be null, because Equals is called on it.
				if (!newValue.Equals(EditedObject.StyleName))
					EditedObject.StyleName = newValue;
			}

			if (t.ContainsKey("Bold"))
			{
				bool newValue = (bool)t["Bold"];
				if (newValue != EditedObject.Bold)
					EditedObject.Bold = newValue;
			}
			if (t.ContainsKey("Italic"))
			{
				bool newValue = (bool)t["Italic"];
				if (newValue != EditedObject.Italic)
					EditedObject.Italic = newValue;
			}
			if (t.ContainsKey("Underline"))
			{
				bool newValue = (bool)t["Underline"];
				if (newValue != EditedObject.Underline)
					EditedObject.Underline = newValue;
			}
			if (t.ContainsKey("FontName"))
			{
				string newValue = (string)t["FontName"];
				if (newValue != EditedObject.FontName)
					EditedObject.FontName = newValue;
			}
			if (t.ContainsKey("FontSize"))
			{
				float newValue = (float)t["FontSize"];
				if (newValue != EditedObject.FontSize)
					EditedObject.FontSize = newValue;
			}
			if (t.ContainsKey("ForeColor"))
			{
				Color newValue = (Color)t["ForeColor"];
				if (newValue != EditedObject.ForeColor)
					EditedObject.ForeColor = newValue;
			}
			if (t.ContainsKey("FillColor"))
			{
				Color newValue = (Color)t["FillColor"];
				if (newValue != EditedObject.FillColor)
					EditedObject.FillColor = newValue;
			}
			if (t.ContainsKey("BorderColor"))
			{
				Color newValue = (Color)t["BorderColor"];
				if (newValue != EditedObject.BorderColor)
					EditedObject.BorderColor = newValue;
			}
			if (t.ContainsKey("BorderWidth"))
			{
				float newValue = (float)t["BorderWidth"];
				if (newValue != EditedObject.BorderWidth)
					EditedObject.BorderWidth = newValue;
			}
			if (t.ContainsKey("VerticalAlignment"))
			{
				StringAlignment newValue = (StringAlignment)t["VerticalAlignment"];
				if (newValue != EditedObject.VerticalAlignment)
					EditedObject.VerticalAlignment = newValue;
			}
			if (t.ContainsKey("HorizontalAlignment"))
			{
				StringAlignment newValue = (StringAlignment)t["HorizontalAlignment"];
				if (newValue != EditedObject.HorizontalAlignment)
					EditedObject.HorizontalAlignment = newValue;
			}
		}

		/// <summary>
		/// Writes all twelve keys, so RollBack restores every property, including those the
		/// new-value table never mentioned.
		/// </summary>
		private void LoadValuesToTable(Hashtable t)
		{
			t["StyleName"] = EditedObject.StyleName;
			t["Bold"] = EditedObject.Bold;
			t["Italic"] = EditedObject.Italic;
			t["Underline"] = EditedObject.Underline;
			t["FontName"] = EditedObject.FontName;
			t["FontSize"] = EditedObject.FontSize;
			t["ForeColor"] = EditedObject.ForeColor;
			t["FillColor"] = EditedObject.FillColor;
			t["VerticalAlignment"] = EditedObject.VerticalAlignment;
			t["HorizontalAlignment"] = EditedObject.HorizontalAlignment;
			t["BorderColor"] = EditedObject.BorderColor;
			t["BorderWidth"] = EditedObject.BorderWidth;
		}

		#region DocumentEdit Members

		public override void Commit()
		{
			// Values are applied before base.Commit, so the "after" rectangle measured there
			// reflects the new style.
			SetValuesFromTable(_NewValues);
			base.Commit();
		}

		public override void RollBack()
		{
			// Restores the snapshot taken at construction, whatever the object's state was at
			// commit time.
			SetValuesFromTable(_OldValues);
			base.RollBack();
		}


		#endregion
	}
}
