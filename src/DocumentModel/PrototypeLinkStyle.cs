/*
 * Internal choice of when link targets are shown: always, only when there are several, or never.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    internal enum PrototypeLinkStyle
    {
        AlwaysDisplayTargets,
        DisplayMultipleTargetsOnly,
        NeverDisplayTargets,
    }
}
