/*
 * A view model whose model object a view can replace through ViewModelHelper.
 */
namespace Ralvirix.Environment.Mvvm
{
    public interface IExposesModel<T>
    {
        T Model { get; set; }
    }
}
