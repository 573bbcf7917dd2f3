// Stand-in for the host program's dnView library.
using dnViewBase.Enums;

namespace dnView.ViewModels
{
    /// <summary>
    /// The window settings of a view model. WindowView uses Title and IsStatusBarVisible; the
    /// others are only stored.
    /// </summary>
    public class WindowOptions
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public bool IsHeaderVisible { get; set; }

        public bool IsFooterVisible { get; set; }

        public bool IsStatusBarVisible { get; set; }

        public bool IsRightContentVisible { get; set; }

        public ViewTypeCode ViewType { get; set; }

        public LayoutSizeCode LayoutSize { get; set; }

        public bool IsModeIconVisible { get; set; }
    }
}
