using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using FirstFloor.ModernUI.Windows.Controls;

namespace Allania.BodyCam.Sync.Control
{
    /// <summary>
    /// A message with its image, shown over its owner as soon as it is constructed.
    /// </summary>
    public class MessageDialog : ModernDialog
    {
        public MessageDialog(string message, string title, Uri image, Window owner)
        {
            Title = title;
            if (owner != null && owner.IsLoaded)
            {
                Owner = owner;
            }
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new Image { Source = new BitmapImage(image), Width = 32, Height = 32, Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Top });
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 360, VerticalAlignment = VerticalAlignment.Center });
            Content = panel;
            ShowDialog();
        }
    }
}
