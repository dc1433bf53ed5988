/*
 * Names the three kinds of library: HTML, reference and template.
 */
namespace Quaratia.Legacy.Version3_1.Libraries
{
    internal enum LibraryType
    {
        Html,
        Reference,
        Template,
    }
}
