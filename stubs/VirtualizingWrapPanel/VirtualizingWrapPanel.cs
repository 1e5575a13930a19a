// Stand-in for the unserved VirtualizingWrapPanel library: only the members DalraVan calls.
using System.Windows.Controls;

namespace WpfToolkit.Controls
{
    /// <summary>
    /// Lays the items out left to right, starting a new row when the next one does not fit in the
    /// width: WPF's WrapPanel, with every item realized.
    /// </summary>
    public class VirtualizingWrapPanel : WrapPanel
    {
    }
}
