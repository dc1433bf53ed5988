/*
 * Declares event handler delegates. Each takes a sender and its own event-argument type. All but
 * one live in the document model namespace.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal delegate void NodeEventHandler(object sender, NodeEventArgs e);

	internal delegate void PageEventHandler(object sender, PageEventArgs e);

	internal delegate void PageChangedEventHandler(object sender, PageChangedEventArgs e);
	internal delegate void OrderChangedEventHandler(object sender, OrderChangedEventArgs e);
	internal delegate void AnnotationEventHandler(object sender, AnnotationEventArgs e);

	internal delegate void MeasurementUnitsChangedEventHandler(object sender, MeasurementUnitsChangedEventArgs e);


}

namespace Quaratia.Legacy.Version3_1.Collections
{
	/// <summary>
	/// Declared in the collections namespace rather than the document model one, so code that uses
	/// it needs that namespace in scope.
	/// </summary>
	internal delegate void CollectionChangedEventHandler(object sender, CollectionChangedEventArgs e);
}
