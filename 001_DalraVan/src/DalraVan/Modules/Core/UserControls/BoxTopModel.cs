/*
 * Renders a title bar whose title raises PropertyChanged and whose help and close buttons act on
 * the surrounding UI. Once loaded, it walks up the visual tree to a host element that has tutorial
 * steps and shows the help button only if it finds one.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using HandyControl.Interactivity;
using DalraVan.Modules.Tutorial.Classes;
using System.Text.Json;
using DalraVan.Modules.Core.Classes;

namespace DalraVan.Modules.Core.UserControls;

public partial class BoxTopModel : UserControl
{
  public BoxTopModel()
  {
    InitializeComponent();
    Loaded += box_loaded;
  }

  void box_loaded(object sender, RoutedEventArgs e)
  {
    // The lookup waits for Loaded because the control has no visual parents when its constructor
    // runs.
    host = findHost();
    btn_help_form.Visibility = TutorialManager.hasSteps(host) ? Visibility.Visible : Visibility.Collapsed;
  }

  protected FrameworkElement findHost()
  {
    DependencyObject current = this;
    // Checks at most 60 ancestors and skips the control itself. Meeting a HandyControl Dialog
    // first returns null, so a box inside a dialog does not use a host outside it.
    for (int i = 0; current != null && i++ < 60; current = VisualTreeHelper.GetParent(current))
    {
      if (current is HandyControl.Controls.Dialog) return null;
      if (current is FrameworkElement fe && !ReferenceEquals(fe, this) && TutorialManager.hasSteps(fe)) return fe;
    }
    return null;
  }

  private void btn_help_form_click(object sender, RoutedEventArgs e)
  {
    // Searches again if nothing was found at load time.
    if (host == null) host = findHost();
    if (host != null) TutorialManager.startFor(host);
  }

  public event PropertyChangedEventHandler PropertyChanged;

  protected virtual void OnPropertyChanged(string propertyName)
  {
    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
  }

  private void Button_Click(object sender, RoutedEventArgs e)
  {
  }

  public System.Action callbackClose = null;



  private void btn_close(object sender, RoutedEventArgs e)
  {

    // The callback runs before the Close command, while the control is still open.
    if (callbackClose != null)
    {
      callbackClose();
    }

    ControlCommands.Close.Execute(this, this);
  }
}
