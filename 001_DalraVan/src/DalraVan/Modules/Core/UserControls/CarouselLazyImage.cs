/*
 * Shows one image at a time from a bound collection, tracked by _currentIndex. It reads each
 * item's image URL by reflection, from the property named by ThumbMemberPath or DisplayMemberPath,
 * or from ToString. Each of these reloads the current item through TryLoadCurrentImageAsync:
 * setting ItemsSource or a member path, a change to an observable collection, Loaded, or a mouse
 * down. That method updates the counter and loads a thumbnail through ImageCacheManager. Clicking
 * the image opens a maximized black modal window with the full image, where arrow keys move the
 * same index.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;
using DalraVan.Modules.Core.Classes;
using System.Collections.Specialized;

namespace DalraVan.Modules.Core.UserControls;

public partial class CarouselLazyImage : UserControl
{
  /// <summary>
  /// This zero-based position is shared by the inline view and the full-screen window, so moving in
  /// either changes what the other shows next.
  /// </summary>
  private int _currentIndex = 0;

  public CarouselLazyImage()
  {
    InitializeComponent();
    this.Loaded += UserControl_Loaded;
  }
  // ✅ Dependency Property - آرایه تصاویر
  public static readonly DependencyProperty ItemsSourceProperty =
      DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(CarouselLazyImage),
          new PropertyMetadata(null, OnItemsSourceChanged));

  public IEnumerable ItemsSource {
    get => (IEnumerable)GetValue(ItemsSourceProperty);
    set => SetValue(ItemsSourceProperty, value);
  }

  private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    var control = (CarouselLazyImage)d;
    // The subscription moves from the old collection to the new one, so only the bound collection
    // triggers reloads. A source without INotifyCollectionChanged gets no live updates.
    if (e.OldValue is INotifyCollectionChanged oldCollection) oldCollection.CollectionChanged -= control.CollectionChanged;
    if (e.NewValue is INotifyCollectionChanged newCollection) newCollection.CollectionChanged += control.CollectionChanged;
    // A new source always starts again at the first item.
    control._currentIndex = 0;
    control.TryLoadCurrentImageAsync();
  }

  private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
    TryLoadCurrentImageAsync();
}

  // Dependency Property
  public static readonly DependencyProperty DisplayMemberPathProperty =
      DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(CarouselLazyImage),
          new PropertyMetadata(null, OnDisplayMemberPathChanged));

  public string DisplayMemberPath {
    get => (string)GetValue(DisplayMemberPathProperty);
    set => SetValue(DisplayMemberPathProperty, value);
  }

  // Dependency Property
  public static readonly DependencyProperty ThumbMemberPathProperty =
      DependencyProperty.Register("ThumbMemberPath", typeof(string), typeof(CarouselLazyImage),
          new PropertyMetadata(null, OnThumbMemberPathChanged));

  public string ThumbMemberPath {
    get => (string)GetValue(ThumbMemberPathProperty);
    set => SetValue(ThumbMemberPathProperty, value);
  }



  private static void OnThumbMemberPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    var control = (CarouselLazyImage)d;
    control.TryLoadCurrentImageAsync();
  }

  private void UserControl_Loaded(object sender, RoutedEventArgs e)
  {
    TryLoadCurrentImageAsync();
  }

  private static void OnDisplayMemberPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    var control = (CarouselLazyImage)d;
    control.TryLoadCurrentImageAsync();
  }

  /// <summary>
  /// گرفتن آیتم بر اساس ایندکس در ItemsSource
  /// </summary>
  private object GetItemAtIndex(int index)
  {
    // IEnumerable has no indexer, so the loop walks the items from the start. An index past the
    // end returns null; for example, index 3 on three items.
    if (ItemsSource == null) return null;
    int i = 0;
    foreach (var item in ItemsSource)
    {
      if (i == index) return item;
      i++;
    }
    return null;
  }

  /// <summary>
  /// گرفتن URL تصویر از آیتم با DisplayMemberPath
  /// </summary>
  private string GetImageUrl(object item, string memberPath)
  {
    if (item == null) return null;
    if (!string.IsNullOrEmpty(memberPath))
    {
      // Looks up a public property by its exact name. A missing property or a null value gives
      // null, while a null or empty path falls back to the item's ToString.
      var prop = item.GetType().GetProperty(memberPath);
      return prop?.GetValue(item)?.ToString();
    }
    return item.ToString();
  }

  /// <summary>
  /// بارگذاری تصویر بندانگشتی برای عنصر CurrentImageItem
  /// </summary>
  private async Task TryLoadCurrentImageAsync()
  {

    // Nothing is shown until a source is bound.
    if (ItemsSource == null || _currentIndex < 0) return;

    // The text shows the total first and then the 1-based position, so five items at index 1 give
    // "5/2".
    label_count.Text = ItemsSource.Cast<object>().Count().ToString() + "/" + (_currentIndex + 1).ToString();

    var item = GetItemAtIndex(_currentIndex);
    if (item == null) return;

    // The fallback applies only when the thumbnail lookup gives null. An empty string is kept and
    // then skipped by the IsNullOrEmpty check below, so no image loads.
    string thumbUrl = GetImageUrl(item, ThumbMemberPath) ?? GetImageUrl(item, DisplayMemberPath); // فرضاً بندانگشتی

    if (!string.IsNullOrEmpty(thumbUrl))
    {
      // Removing the handler before adding it leaves exactly one click handler, however often this
      // method runs.
      RealImage.MouseLeftButtonUp -= RealImage_Click;
      RealImage.MouseLeftButtonUp += RealImage_Click;

      // The thumbnail is requested with a decode width of 600, unlike the full-screen load.
      LoadImageToControlAsync(RealImage, thumbUrl, 600);
    }
  }

  private async void RealImage_Click(object sender, MouseButtonEventArgs e)
  {
    // The click opens whichever item is current at that moment, using DisplayMemberPath rather
    // than the thumbnail path.
    var item = GetItemAtIndex(_currentIndex);
    if (item == null) return;

    string mainUrl = GetImageUrl(item, DisplayMemberPath);
    if (string.IsNullOrEmpty(mainUrl)) return;

    await ShowFullScreenImageAsync(mainUrl);
  }

  private async Task ShowFullScreenImageAsync(string url)
  {
    var window = new Window()
    {
      WindowStyle = WindowStyle.None,
      WindowState = WindowState.Maximized,
      Background = Brushes.Black,
      Content = new Image()
      {
        Stretch = Stretch.Uniform,
        HorizontalAlignment = HorizontalAlignment.Center,
        VerticalAlignment = VerticalAlignment.Center
      }
    };

    Image imageControl = (Image)window.Content;

    // بارگذاری تصویر اولیه
    await LoadImageAsync(imageControl, url);

    // هندل کلیدهای جهت
    window.KeyDown += async (s, e) =>
    {
      // The inline thumbnail and counter are not redrawn from inside this handler; they follow the
      // new index on the next TryLoadCurrentImageAsync call.
      if (e.Key == Key.Left)
      {
        // Left stops at the first item and does not wrap.
        if (_currentIndex > 0)
        {
          _currentIndex--;
          var item = GetItemAtIndex(_currentIndex);
          if (item != null)
          {
            string newUrl = GetImageUrl(item, DisplayMemberPath);
            if (!string.IsNullOrEmpty(newUrl))
            {
              await LoadImageAsync(imageControl, newUrl);
            }
          }
        }
      }
      else if (e.Key == Key.Right)
      {
        // The items are counted again on each key press, so the bound matches the collection's
        // current size.
        int count = 0;
        foreach (var _ in ItemsSource) count++;

        if (_currentIndex < count - 1)
        {
          _currentIndex++;
          var item = GetItemAtIndex(_currentIndex);
          if (item != null)
          {
            string newUrl = GetImageUrl(item, DisplayMemberPath);
            if (!string.IsNullOrEmpty(newUrl))
            {
              await LoadImageAsync(imageControl, newUrl);
            }
          }
        }
      }
      else if (e.Key == Key.Escape)
      {
        window.Close();
      }
    };

    // بستن لایتباکس با کلیک چپ
    window.MouseLeftButtonUp += (s, e) => window.Close();

    // The window takes focus when activated so that its KeyDown handler receives the arrow and
    // Escape keys.
    window.Focusable = true;
    window.Activated += (s, e) => window.Focus();

    // ShowDialog blocks until the window closes, so the awaiting click handler completes only
    // after the window is dismissed.
    window.ShowDialog();
  }


  private async Task LoadImageToControlAsync(Image targetImage, string url, int decodeWidth) {
    try{

      var bitmap = await ImageCacheManager.GetOrDownloadImageAsync(url, decodeWidth);
      if (bitmap != null) {
        CoreHelper.ui(() => targetImage.Source = bitmap);
      }
    }catch (Exception ex){
      // On an exception, the carousel advances and loads the next item, so a failing entry is
      // passed over. Repeated failures keep advancing until GetItemAtIndex returns null past the
      // end.
      _currentIndex++;
      TryLoadCurrentImageAsync();
    }
  }

  /// <summary>
  /// بارگذاری تصویر لینک‌شده با کش استفاده می‌شود
  /// </summary>
  private async Task LoadImageAsync(Image img, string url)
  {
    // No decode width is passed, so the full-screen image is requested without the thumbnail's 600
    // width.
    var bitmap = await ImageCacheManager.GetOrDownloadImageAsync(url);
    if (bitmap == null) return;

    // Source is assigned on the application dispatcher after the awaited download.
    await Application.Current.Dispatcher.InvokeAsync(() =>
    {
      img.Source = bitmap;
    });
  }

  private void Prev_Click(object sender, RoutedEventArgs e)
  {
    // Prev stops at index 0.
    if (_currentIndex > 0)
    {
      _currentIndex--;
      TryLoadCurrentImageAsync();
    }
  }

  private void Next_Click(object sender, RoutedEventArgs e)
  {
    if (ItemsSource == null) return;
    int count = 0;
    foreach (var _ in ItemsSource) count++;

    // Next stops at the last item, for example index 2 of three.
    if (_currentIndex < count - 1)
    {
      _currentIndex++;
      TryLoadCurrentImageAsync();
    }
  }

  private void RootGrid_MouseEnter(object sender, MouseEventArgs e)
  {
    // The navigation buttons are visible only while the pointer is over the grid.
    PrevButton.Opacity = 1;
    NextButton.Opacity = 1;
  }
  private void RootGrid_MouseLeave(object sender, MouseEventArgs e)
  {
    PrevButton.Opacity = 0;
    NextButton.Opacity = 0;
  }
  private void RootGrid_MouseDown(object sender, MouseButtonEventArgs e)
  {
    // A mouse down reloads the current item, which also retries one whose load did nothing.
    TryLoadCurrentImageAsync();
  }

}
