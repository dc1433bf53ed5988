/*
 * Enumerations of document options: grid style, diagram units, data field types, page fragment
 * kinds, master modes, footnote placement and edit modes.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Members take the implicit values 0, 1, 2 in declaration order, so inserting or reordering
	/// one shifts the numbers of those after it.
	/// </summary>
	internal enum GridStyle
	{
		Dots,
		Lines,
		None
	}
	internal enum DiagramUnits
	{
		Inches,
		Pixels,
		Centimeters
	}
	internal enum DocumentDataType
	{
		Text, 
		Number, 
		Date, 
		SelectList,
		Hyperlink,
        Workflow
	}
	
	internal enum PageFragmentType
	{
		Reference,
		Page,
		Template
	}

	internal enum MasterMode
	{
		Normal,
		Background,
		CustomWidget
	}

	internal enum FootnoteLocation
	{
		InsideCorner,
		OnCorner
	}

	internal enum EditMode
	{
		InPlace,
		ModalDialog,
		ModlessDialog,
		DiagramEditor
	}
}
