/*
 * Declares the kinds of text editor, and a set of text-editing capabilities whose flags combine
 * bitwise.
 */
using System;

namespace Quaratia.Legacy.Version3_1
{
	internal enum EditorType
	{
		None,
		Html,
        ElementWorkflow
	}

	[Flags]
	internal enum TextEditCapabilities
	{
		FontFamily = 1,
		FontSize = 2,
		Bold = 4,
		Italic = 8,
		Underline = 16,
		BulletedList = 32,
		NumberedList = 64,
		FontColor = 128,
		FillColor = 256,
		HorizontalAlignLeft = 512,
		HorizontalAlignCenter = 1024,
		HorizontalAlignRight = 2048,
		VerticalAlignTop = 4096,
		VerticalAlignMiddle = 8192,
		VerticalAlignBottom = 16384,
		/// <summary>
		/// Combines three flags: 512 | 1024 | 2048 = 3584.
		/// </summary>
		AllHorizontalAlign = (HorizontalAlignLeft | HorizontalAlignCenter | HorizontalAlignRight),
		AllVerticalAlign = (VerticalAlignTop | VerticalAlignMiddle | VerticalAlignBottom),
		BorderColor = 32768,
		BorderWidth = 65536,
		StyleName = 131072,
		/// <summary>
		/// 0xFFFFF sets the low 20 bits, covering every flag up to 131072 plus two higher bits no
		/// flag uses.
		/// </summary>
		All = 0xFFFFF,
		None = 0
			
	};

}
