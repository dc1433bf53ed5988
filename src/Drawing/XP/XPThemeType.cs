/*
 * Names the XP visual theme colour schemes, plus Unknown.
 */
namespace Quaratia.Legacy.Version3_1.Drawing.XP
{
    internal enum XPThemeType
    {
        NormalColor, 
        Homestead, 
        Metallic,
        Unknown,
    }
}
