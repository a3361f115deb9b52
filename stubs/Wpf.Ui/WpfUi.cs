// Stand-in for the WPF-UI library (not served by NuGet here): only the members that pelsara App
// calls, under the XAML namespace its files use. Backdrops are a renderer's work and are only
// recorded; the theme dictionary supplies the application background brush.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui.Controls")]
[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui.Markup")]

namespace Wpf.Ui.Abstractions.Controls
{
    public interface INavigableView<out T>
    {
        T ViewModel { get; }
    }
}

namespace Wpf.Ui.Controls
{
    public enum WindowBackdropType
    {
        None,
        Mica
    }

    public class FluentWindow : Window
    {
        public static readonly DependencyProperty WindowBackdropTypeProperty = DependencyProperty.Register(
            nameof(WindowBackdropType), typeof(WindowBackdropType), typeof(FluentWindow),
            new PropertyMetadata(WindowBackdropType.None));

        public WindowBackdropType WindowBackdropType
        {
            get => (WindowBackdropType)GetValue(WindowBackdropTypeProperty);
            set => SetValue(WindowBackdropTypeProperty, value);
        }
    }

    public class TitleBar : ContentControl
    {
    }
}

namespace Wpf.Ui.Markup
{
    public enum ApplicationTheme
    {
        Light,
        Dark
    }

    public class ThemesDictionary : ResourceDictionary
    {
        private ApplicationTheme _theme;

        public ThemesDictionary()
        {
            Theme = ApplicationTheme.Light;
        }

        public ApplicationTheme Theme
        {
            get => _theme;
            set
            {
                _theme = value;
                this["ApplicationBackgroundBrush"] = new SolidColorBrush(value == ApplicationTheme.Dark
                    ? Color.FromRgb(0x20, 0x20, 0x20)
                    : Color.FromRgb(0xFA, 0xFA, 0xFA));
            }
        }
    }

    public class ControlsDictionary : ResourceDictionary
    {
    }
}
