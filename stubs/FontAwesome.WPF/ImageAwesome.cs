// Stand-in for FontAwesome.WPF (package not served here): the ImageAwesome icon control, under the
// XML namespace the screens map with xmlns:fa. It keeps the Icon that was set and draws nothing.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    /// <summary>
    /// The icons the screens show: toggle switches and expand carets.
    /// </summary>
    public enum FontAwesomeIcon
    {
        ToggleOn,
        ToggleOff,
        CaretRight,
        CaretDown,
    }

    /// <summary>
    /// Icon control. Icon is a dependency property so that XAML can set it.
    /// </summary>
    public class ImageAwesome : FrameworkElement
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(FontAwesomeIcon), typeof(ImageAwesome));

        public FontAwesomeIcon Icon
        {
            get { return (FontAwesomeIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
    }
}
