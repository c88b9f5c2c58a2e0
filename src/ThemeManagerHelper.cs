namespace BosonCustomerGUI
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Builds the application's accent from one colour.
    /// </summary>
    public static class ThemeManagerHelper
    {
        /// <summary>
        /// Makes the accent colour and brush resources from the given colour and, when
        /// changeImmediately is true, merges them into the application's resources.
        /// </summary>
        public static void CreateAppStyleBy(Color color, bool changeImmediately)
        {
            ResourceDictionary accent = new ResourceDictionary();
            accent["AccentColor"] = color;
            accent["AccentColorBrush"] = new SolidColorBrush(color);
            if (changeImmediately)
            {
                Application.Current.Resources.MergedDictionaries.Add(accent);
            }
        }
    }
}
