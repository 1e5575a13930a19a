// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
namespace HandyControl.Themes
{
    /// <summary>Placeholder: DalraVan imports this namespace; the theme itself is Themes/Theme.xaml.</summary>
    internal static class ThemeResources
    {
    }
}
