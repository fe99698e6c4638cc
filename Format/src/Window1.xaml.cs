/*
 * Its code only loads the XAML layout and adds no behavior of its own.
 */
using System.Windows;

namespace Format
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }
    }
}
