using DalraVan.Modules.Tutorial.Classes;

namespace DalraVan.Modules.Core.UserControls;

public partial class BoxTopModel : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
{
  private string _title;

  public string title {
    get { return _title; }
    set {
      // Raises PropertyChanged only when the value actually differs, so setting the same title
      // sends no notification.
      if (_title != value) {
        _title = value;
        OnPropertyChanged(nameof(title));
      }
    }
  }


  // Tutorial host element (the UserControl is embedded in a host that owns the tutorial steps).
  protected System.Windows.FrameworkElement host;
}
