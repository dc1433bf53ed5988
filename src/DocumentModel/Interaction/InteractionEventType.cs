/*
 * Names the user interaction events: click, mouse over, mouse out and select.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Interaction
{
    internal enum InteractionEventType
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnSelect,
    }
}
