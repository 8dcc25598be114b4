// Replacement for ModernUI.WPF (FirstFloor.ModernUI), which the registry does not serve: only the
// window, dialog, frame, link and navigation members that Allania BodyCam Sync calls, with a plain
// look of its own (Themes/Generic.xaml).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Navigation;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Presentation")]
[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Windows.Controls")]
[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Windows.Navigation")]

namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>
    /// A title link: its text and the source it navigates to.
    /// </summary>
    public class Link : DependencyObject
    {
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName", typeof(string), typeof(Link));
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(Link));

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }

    public class LinkCollection : ObservableCollection<Link>
    {
    }
}

namespace FirstFloor.ModernUI.Windows.Navigation
{
    public static class LinkCommands
    {
        public static RoutedUICommand NavigateLink { get; } = new RoutedUICommand("Navigate link", "NavigateLink", typeof(LinkCommands));
    }

    public static class NavigationHelper
    {
        /// <summary>
        /// Reads a link parameter, a Uri or its text, into the Uri, the text before any '#' as
        /// source and the text after it as fragment.
        /// </summary>
        public static bool TryParseUriWithParameters(object value, out Uri uri, out string source, out string fragment)
        {
            uri = value as Uri;
            var text = uri?.OriginalString ?? value as string;
            source = fragment = null;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            var hash = text.IndexOf('#');
            source = hash < 0 ? text : text.Substring(0, hash);
            fragment = hash < 0 ? null : text.Substring(hash + 1);
            return uri != null || Uri.TryCreate(text, UriKind.RelativeOrAbsolute, out uri);
        }
    }

    public interface ILinkNavigator
    {
        void Navigate(Uri uri, FrameworkElement source, string parameter);
    }

    /// <summary>
    /// Opens absolute links in the system's handler; any other link is sent as NavigateLink to
    /// the element that asked for it.
    /// </summary>
    public class DefaultLinkNavigator : ILinkNavigator
    {
        public void Navigate(Uri uri, FrameworkElement source, string parameter)
        {
            if (uri.IsAbsoluteUri && uri.Scheme != "pack")
            {
                Process.Start(uri.AbsoluteUri);
            }
            else if (source != null)
            {
                LinkCommands.NavigateLink.Execute(uri, source);
            }
        }
    }
}

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// The frame that holds a window's content; title links are sent to it.
    /// </summary>
    public class ModernFrame : ContentControl
    {
    }

    /// <summary>
    /// A window with title links above its content. Its template holds a ModernFrame named
    /// ContentFrame; a title link raises LinkCommands.NavigateLink with its source on that frame.
    /// </summary>
    public class ModernWindow : Window
    {
        public static readonly DependencyProperty TitleLinksProperty = DependencyProperty.Register("TitleLinks", typeof(LinkCollection), typeof(ModernWindow));

        static ModernWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernWindow), new FrameworkPropertyMetadata(typeof(ModernWindow)));
        }

        public ModernWindow()
        {
            TitleLinks = new LinkCollection();
            LinkNavigator = new DefaultLinkNavigator();
            CommandBindings.Add(new CommandBinding(LinkCommands.NavigateLink, OnTitleLink));
        }

        public LinkCollection TitleLinks
        {
            get { return (LinkCollection)GetValue(TitleLinksProperty); }
            set { SetValue(TitleLinksProperty, value); }
        }

        public ILinkNavigator LinkNavigator { get; set; }

        /// <summary>
        /// A title link's command comes up from its button; it is sent on to the content frame.
        /// </summary>
        private void OnTitleLink(object sender, ExecutedRoutedEventArgs e)
        {
            var frame = Template?.FindName("ContentFrame", this) as ModernFrame;
            if (frame != null && e.OriginalSource != frame)
            {
                LinkCommands.NavigateLink.Execute(e.Parameter, frame);
            }
        }
    }

    /// <summary>
    /// A dialog window showing its content above a row of buttons.
    /// </summary>
    public class ModernDialog : Window
    {
        public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register("Buttons", typeof(IEnumerable<Button>), typeof(ModernDialog));

        static ModernDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernDialog), new FrameworkPropertyMetadata(typeof(ModernDialog)));
        }

        public ModernDialog()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            OkButton = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(4) };
            OkButton.Click += (s, e) => { DialogResult = true; };
            Buttons = new[] { OkButton };
        }

        public Button OkButton { get; private set; }

        public IEnumerable<Button> Buttons
        {
            get { return (IEnumerable<Button>)GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }
    }
}
