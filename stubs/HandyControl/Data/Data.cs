// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System.Windows;

namespace HandyControl.Data
{
    /// <summary>Event data carrying one value (search text, page number, colour).</summary>
    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(T info)
        {
            Info = info;
        }

        public T Info { get; }
    }

    /// <summary>Where InfoElement.Title sits beside its control.</summary>
    public enum TitlePlacementType
    {
        Left,
        Top
    }

    /// <summary>How Notification.Show brings its window in.</summary>
    public enum ShowAnimation
    {
        VerticalMove
    }
}
