/*
 * Maps each known InteractionEventType to a string name and throws for any other value.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Interaction
{
	internal class InteractionEventTypeFunctions
	{
		private InteractionEventTypeFunctions() {}

		public static string GetString(InteractionEventType iet)
		{
			switch(iet)
			{
				case InteractionEventType.OnClick:
					return "OnClick";
                case InteractionEventType.OnMouseOver:
                    // OnMouseOver is returned as "OnMouseEnter", not as its own enum name.
                    return "OnMouseEnter";
				case InteractionEventType.OnMouseOut:
					return "OnMouseOut";
                case InteractionEventType.OnSelect:
                    return "OnSelect";
				default:
					throw new Exception("Should never get here.");
			}
		}
	}
}
