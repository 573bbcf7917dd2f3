// Stand-in for the host program's dnView library.
using System.Collections.Generic;
using System.Linq;
using dnView.Views;

namespace dnView
{
    /// <summary>
    /// The open windows, the newest on top. A window leaves the stack when it closes.
    /// </summary>
    public static class ViewStack
    {
        private static readonly List<WindowView> _windows = new List<WindowView>();

        public static WindowView Top => _windows.LastOrDefault();

        public static void Add(WindowView window)
        {
            _windows.Add(window);
            window.Closed += (sender, e) => _windows.Remove(window);
        }
    }
}
