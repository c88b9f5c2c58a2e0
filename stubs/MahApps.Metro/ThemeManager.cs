// Stand-in for the MahApps.Metro package, which no registry here serves. A theme or an accent is a
// resource dictionary merged into the application's resources: the accent holds "AccentColor", the
// theme holds "Theme".
using System;
using System.Windows;

namespace MahApps.Metro
{
    public class AppTheme
    {
        public AppTheme(ResourceDictionary resources)
        {
            Resources = resources;
        }

        public ResourceDictionary Resources { get; private set; }
    }

    public class Accent
    {
        public Accent(ResourceDictionary resources)
        {
            Resources = resources;
        }

        public ResourceDictionary Resources { get; private set; }
    }

    public static class ThemeManager
    {
        /// <summary>
        /// Returns the theme and the accent merged last into the application's resources; null where
        /// neither is found.
        /// </summary>
        public static Tuple<AppTheme, Accent> DetectAppStyle(Application app)
        {
            AppTheme theme = null;
            Accent accent = null;
            foreach (ResourceDictionary dictionary in app.Resources.MergedDictionaries)
            {
                if (dictionary.Contains("Theme"))
                {
                    theme = new AppTheme(dictionary);
                }
                if (dictionary.Contains("AccentColor"))
                {
                    accent = new Accent(dictionary);
                }
            }
            return theme == null && accent == null ? null : Tuple.Create(theme, accent);
        }
    }
}
