/*
 * Names the available menu grid layouts, valued by declaration order from zero.
 */
namespace Bravatec.Xamarin.Shell.Menu
{
    public enum MenuLayouts
    {
        TwoGrid,
        ThreeGrid,
        ThreeGridCircle,
        TwoGridSeperator,
        TwoGridButterfly,
        PrilevioLayout,
        ImageGridNoTextLayout

    }
}
