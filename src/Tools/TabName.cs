namespace fenrarel.Tools
{
    /// <summary>
    /// Index of each tab in Landing's Children; ProfileTab names no tab.
    /// </summary>
    public enum TabName
    {
        HomeTab = 0,
        TagTab = 2,
        FavouriteTab = 3,
        AboutTab = 4,
        ProfileTab = 5
    }
}
