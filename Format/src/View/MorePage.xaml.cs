/*
 * Handles the buttons of a secondary page. The back button returns the main view to its main page.
 * Link buttons open a target made by joining their Tag and Content, with _cn replaced by _en for
 * localized links when the language is not zh-cn.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Format.View
{
    public partial class MorePage : Page
    {
        public MorePage()
        {
            InitializeComponent(); 
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            App.Locator.Main.CurrentPage = Format.Utility.PageNavigateHelper.MainPage;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button click = sender as Button;
            System.Diagnostics.Process.Start(string.Format("{0}{1}", click.Tag, click.Content));
        }

        private void LocalizedLink_Click(object sender, RoutedEventArgs e)
        {
            Button click = sender as Button;
            string url = string.Format("{0}{1}", click.Tag, click.Content);
            if (FormatFactory.Utility.LanguageHelper.Getlanguage.ToLower() != "zh-cn")
            {
                // The language check ignores case, and every occurrence of _cn is replaced:
                // page_cn.html becomes page_en.html.
                url = url.Replace("_cn", "_en");
            }
            System.Diagnostics.Process.Start(url);
        }
    }
}
