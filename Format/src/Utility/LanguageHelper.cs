using System;
using System.Globalization;
using System.Windows;

namespace FormatFactory.Utility
{
    /// <summary>
    /// The texts of the user's language: Resource/Language/zh-cn.xaml for Chinese, en.xaml for
    /// any other language. Views read them as DynamicResource, code through GetValue.
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// "zh-cn" when the user's interface language is Chinese, else "en".
        /// </summary>
        public static string Getlanguage
        {
            get
            {
                return CultureInfo.CurrentUICulture.Name.StartsWith("zh", StringComparison.OrdinalIgnoreCase) ? "zh-cn" : "en";
            }
        }

        public static void LoadLanguage()
        {
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/Format;component/src/Resource/Language/" + Getlanguage + ".xaml")
            });
        }

        public static string GetValue(string key)
        {
            return Application.Current.TryFindResource(key) as string ?? key;
        }
    }
}
