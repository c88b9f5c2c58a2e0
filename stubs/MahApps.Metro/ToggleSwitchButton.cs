// Stand-in for the MahApps.Metro package, which no registry here serves: a plain WPF toggle button.
using System.Windows.Controls.Primitives;

namespace MahApps.Metro.Controls
{
    public class ToggleSwitchButton : ToggleButton
    {
    }
}
