// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using HandyControl.Data;

namespace HandyControl.Controls
{
    /// <summary>Shows content in a small borderless window that moves up into the bottom right of the
    /// screen, above the ones already open, and stays until ControlCommands.CloseWindow closes it
    /// (DalraVan shows only VerticalMove notifications that stay open).</summary>
    public static class Notification
    {
        private static readonly List<Window> Open = new List<Window>();

        public static void Show(object content, ShowAnimation showAnimation, bool staysOpen)
        {
            var window = new Window
            {
                Content = content,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                Topmost = true,
                ShowInTaskbar = false,
                ShowActivated = false
            };
            var area = SystemParameters.WorkArea;
            var below = Open.Sum(w => w.ActualHeight + 10);
            window.Closed += (s, e) => Open.Remove(window);
            window.Left = area.Right;
            window.Top = area.Bottom;
            window.Show();
            Open.Add(window);

            window.Left = area.Right - window.ActualWidth - 10;
            var top = area.Bottom - window.ActualHeight - 10 - below;
            window.BeginAnimation(Window.TopProperty, new DoubleAnimation(area.Bottom, top, TimeSpan.FromMilliseconds(300)));
        }
    }
}
