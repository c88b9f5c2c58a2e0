// Stand-in for the MahApps.Metro package, which no registry here serves. An accent is a resource
// dictionary merged into the application's resources that holds "AccentColor".
using System;
using System.Windows;

namespace MahApps.Metro
{
    public class AppTheme
    {
    }

    public class Accent
    {
    }

    public static class ThemeManager
    {
        /// <summary>
        /// Returns the accent found in the application's resources, with no theme; null where no
        /// accent is found.
        /// </summary>
        public static Tuple<AppTheme, Accent> DetectAppStyle(Application app)
        {
            foreach (ResourceDictionary dictionary in app.Resources.MergedDictionaries)
            {
                if (dictionary.Contains("AccentColor"))
                {
                    return Tuple.Create((AppTheme)null, new Accent());
                }
            }
            return null;
        }
    }
}
