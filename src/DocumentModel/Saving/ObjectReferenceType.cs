/*
 * Marks an object reference held during saving as either strong or weak.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving
{
    internal enum ObjectReferenceType
    {
        Strong,
        Weak
    }
}
