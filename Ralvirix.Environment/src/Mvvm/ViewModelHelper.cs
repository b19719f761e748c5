/*
 * Lets a view forward a dependency-property model value into a view model that implements
 * IExposesModel.
 */
using System.Windows;
using prirotra.Wpf;
using Prism.Ioc;

namespace Ralvirix.Environment.Mvvm
{
    public static class ViewModelHelper
    {
        // usually reads from the View (FrameworkElement), not the container!
        public static ViewModelT ViewModel<ViewModelT>(FrameworkElement pOfView) where ViewModelT : class
        {
            return pOfView?.DataContext as ViewModelT;
        }

        /// <summary>
        /// Shaped as a PropertyChangedCallback. It does nothing without a matching view model, and
        /// a new value of another type arrives as null.
        /// </summary>
        public static void OnModelChanged<ModelT>(DependencyObject d, DependencyPropertyChangedEventArgs e) where ModelT : class
        {
            var viewModel = ViewModel<IExposesModel<ModelT>>(d as FrameworkElement);
            if(viewModel == null)
                return;
            viewModel.Model = e.NewValue as ModelT;
        }
    }
}
