/*
 * Constant region names, each equal to its field name. Markup and code that place views into
 * regions can share one spelling instead of repeating literals, and a typo becomes a compile error
 * rather than an unmatched region name.
 */
namespace Ralvirix.UiShared
{
    public static class RegionNames
    {
        public const string SplashRegion = "SplashRegion";
        public const string ToolBarRegion = "ToolBarRegion";
        public const string SideNavigation = "SideNavigation";
        public const string ContentRegion = "ContentRegion";
        public const string EditRegion = "EditRegion";
        public const string ToolsRegion = "ToolsRegion";
        public const string ToolsOverlayBottomRegion = "ToolsOverlayBottomRegion";
        public const string DialogueContentRegion = "DialogueContentRegion";
        public const string CommandProcessorRegion = "CommandProcessorRegion";
        public const string FilesConfiguratorRegion = "FilesConfiguratorRegion";
        public const string FilesMinimumRegion = "FilesMinimumRegion";
    }
}
