// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System.Windows;
using HandyControl.Data;

namespace HandyControl.Controls
{
    /// <summary>Attached title, placeholder and "required" mark that the theme's templates show.</summary>
    public static class InfoElement
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.RegisterAttached(
            "Title", typeof(string), typeof(InfoElement), new PropertyMetadata(null));

        public static void SetTitle(DependencyObject element, string value) => element.SetValue(TitleProperty, value);

        public static string GetTitle(DependencyObject element) => (string)element.GetValue(TitleProperty);

        /// <summary>
        /// Registered with plain metadata, so a placement set on a panel does not reach the
        /// controls inside it in this stub, unlike HandyControl, where TitlePlacement is inherited
        /// down the element tree.
        /// </summary>
        public static readonly DependencyProperty TitlePlacementProperty = DependencyProperty.RegisterAttached(
            "TitlePlacement", typeof(TitlePlacementType), typeof(InfoElement), new PropertyMetadata(TitlePlacementType.Top));

        public static void SetTitlePlacement(DependencyObject element, TitlePlacementType value) => element.SetValue(TitlePlacementProperty, value);

        public static TitlePlacementType GetTitlePlacement(DependencyObject element) => (TitlePlacementType)element.GetValue(TitlePlacementProperty);

        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.RegisterAttached(
            "Placeholder", typeof(string), typeof(InfoElement), new PropertyMetadata(null));

        public static void SetPlaceholder(DependencyObject element, string value) => element.SetValue(PlaceholderProperty, value);

        public static string GetPlaceholder(DependencyObject element) => (string)element.GetValue(PlaceholderProperty);

        public static readonly DependencyProperty NecessaryProperty = DependencyProperty.RegisterAttached(
            "Necessary", typeof(bool), typeof(InfoElement), new PropertyMetadata(false));

        public static void SetNecessary(DependencyObject element, bool value) => element.SetValue(NecessaryProperty, value);

        public static bool GetNecessary(DependencyObject element) => (bool)element.GetValue(NecessaryProperty);
    }
}
