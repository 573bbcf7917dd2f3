// Stand-in for the host program's dnViewBase library.
namespace dnViewBase.Interfaces
{
    /// <summary>
    /// A view model that a window shows. Init runs once the window holds it.
    /// </summary>
    public interface IViewModel
    {
        void Init(object parameter);
    }
}
