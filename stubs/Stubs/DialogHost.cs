// Stand-in for MaterialDesignThemes.Wpf's DialogHost, which no registry here serves: a grid that
// lays a dialog layer over its children, shows one dialog's content at a time and closes it.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    public class DialogClosingEventArgs : RoutedEventArgs
    {
        public DialogClosingEventArgs(object content)
        {
            Content = content;
        }

        public object Content { get; }
    }

    public class DialogHost : Grid
    {
        private static readonly Dictionary<object, DialogHost> Hosts = new Dictionary<object, DialogHost>();

        /// <summary>
        /// Closes the open dialog of the host that holds the element it runs on, or of the hosts
        /// in that element's window.
        /// </summary>
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand();

        private readonly Grid layer = new Grid { Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)), Visibility = Visibility.Collapsed };
        private readonly ContentPresenter dialog = new ContentPresenter();
        private DialogClosingEventHandler closing;

        static DialogHost()
        {
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(CloseDialogCommand,
                (s, e) => Hosts.Values.Where(h => Window.GetWindow(h) == s).ToList().ForEach(h => h.CloseDialog())));
        }

        public DialogHost()
        {
            layer.Children.Add(new Border { Background = Brushes.White, Padding = new Thickness(16), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Child = dialog });
            SetZIndex(layer, int.MaxValue);
            Children.Add(layer);
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) => { CloseDialog(); e.Handled = true; }));
            Loaded += (s, e) => Hosts[Identifier] = this;
        }

        public object Identifier { get; set; }

        /// <summary>
        /// Shows content in the host named identifier; closingHandler runs when it closes.
        /// </summary>
        public static void Show(object content, object identifier, DialogClosingEventHandler closingHandler)
        {
            var host = Hosts[identifier];
            host.closing = closingHandler;
            host.dialog.Content = content;
            host.layer.Visibility = Visibility.Visible;
        }

        private void CloseDialog()
        {
            if (layer.Visibility != Visibility.Visible)
            {
                return;
            }
            var content = dialog.Content;
            layer.Visibility = Visibility.Collapsed;
            dialog.Content = null;
            closing?.Invoke(this, new DialogClosingEventArgs(content));
        }
    }
}
