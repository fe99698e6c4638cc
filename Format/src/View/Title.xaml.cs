/*
 * Turns the title bar's close, hide and maximize clicks and a double click on the bar into plain
 * events, so the owning window decides what each does. Each event is raised only when something
 * has subscribed, so with no subscriber a click does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Format.View
{
    /// <summary>
    /// The main window's title bar; the window acts on its events.
    /// </summary>
    public partial class Title : UserControl
    {
        public event Action CloseEvent;
        public event Action HideEvent;
        public event Action MaxEvent;
        public event Action DoubleClickEvent;

        public Title()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            CloseEvent?.Invoke();
        }

        private void Hide_Click(object sender, RoutedEventArgs e)
        {
            HideEvent?.Invoke();
        }

        private void Max_Click(object sender, RoutedEventArgs e)
        {
            MaxEvent?.Invoke();
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DoubleClickEvent?.Invoke();
        }
    }
}
