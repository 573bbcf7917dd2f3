// Stand-in for the host program's dnViewBase library.
namespace dnViewBase.Enums
{
    /// <summary>
    /// How a window arranges its views.
    /// </summary>
    public enum ViewTypeCode
    {
        SingeView
    }

    /// <summary>
    /// The size a window takes.
    /// </summary>
    public enum LayoutSizeCode
    {
        Max
    }
}
