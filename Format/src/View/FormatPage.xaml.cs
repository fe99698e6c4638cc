/*
 * Page code-behind whose only work is building its XAML-declared content through
 * InitializeComponent, with no handlers or state of its own.
 */
using FactoryService.Util;
using Format.Utility;
using Format.ViewModel;
using Format.Controls;
using System.Windows;
using System.Windows.Controls;
using FactoryService;
using System.Windows.Threading;
using FactoryControl;
using System.Windows.Media.Animation;
using FormatFactory.Utility;

namespace Format.View
{
    public partial class FormatPage : Page
    {
        public FormatPage()
        {
            InitializeComponent();
        }
    }
}
