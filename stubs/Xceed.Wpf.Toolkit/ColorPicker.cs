// Stand-in for the colour picker of the WPF toolkit (assembly Xceed.Wpf.Toolkit), which cannot be
// had here. It holds only the members the program calls: a drop-down of the named colours, the
// two-way bindable SelectedColor and the SelectedColorChanged event raised when the user picks one.
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorPropertyChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));

        private readonly ObservableCollection<Color> colors = new ObservableCollection<Color>(
            typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static).Select(p => (Color)p.GetValue(null)).Distinct());
        private bool picking;

        public ColorPicker()
        {
            ItemsSource = colors;
            FrameworkElementFactory swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(Shape.FillProperty, new System.Windows.Data.Binding { Converter = new BrushOfColor() });
            swatch.SetValue(WidthProperty, 16.0);
            swatch.SetValue(HeightProperty, 12.0);
            swatch.SetValue(Shape.StrokeProperty, Brushes.Gray);
            ItemTemplate = new DataTemplate { VisualTree = swatch };
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = (ColorPicker)d;
            Color? c = (Color?)e.NewValue;
            if (cp.picking)
                return;
            // A colour that is not a named one is added, so the box still shows it.
            if (c.HasValue && !cp.colors.Contains(c.Value))
                cp.colors.Add(c.Value);
            cp.picking = true;
            cp.SelectedItem = c;
            cp.picking = false;
        }

        /// <summary>
        /// A colour picked from the list becomes SelectedColor, and only then is SelectedColorChanged
        /// raised, so setting the colour from a binding raises nothing.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (picking)
                return;
            Color? old = SelectedColor;
            picking = true;
            SelectedColor = SelectedItem as Color?;
            picking = false;
            RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>(old, SelectedColor, SelectedColorChangedEvent));
        }

        private class BrushOfColor : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return new SolidColorBrush((Color)value);
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
