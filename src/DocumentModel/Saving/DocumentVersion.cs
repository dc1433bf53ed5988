/*
 * Names the two document versions the saving code distinguishes.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving
{
    internal enum DocumentVersion
    {
        Ubiquity2,
        Ubiquity3,
    }
}
