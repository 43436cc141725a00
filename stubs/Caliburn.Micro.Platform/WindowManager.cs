// Stand-in for Caliburn.Micro's WPF part (Caliburn.Micro.Platform): IWindowManager and
// WindowManager. Written from NorvoZa's callers; not the real library's code.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models in windows.
    /// </summary>
    public interface IWindowManager
    {
        /// <summary>
        /// Shows the model's view in a window (a view that is not a Window is wrapped in one),
        /// after activating the model.
        /// </summary>
        Task ShowWindowAsync(object rootModel);
    }

    public class WindowManager : IWindowManager
    {
        public async Task ShowWindowAsync(object rootModel)
        {
            var view = ViewLocator.LocateForModel(rootModel);
            var window = view as Window;
            if (window == null)
            {
                window = new Window
                {
                    Content = view,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };
            }

            ViewModelBinder.Bind(rootModel, view);
            if (rootModel is IHaveDisplayName && string.IsNullOrEmpty(window.Title)
                && BindingOperations.GetBindingBase(window, Window.TitleProperty) == null)
            {
                window.SetBinding(Window.TitleProperty, new Binding(nameof(IHaveDisplayName.DisplayName)) { Source = rootModel, Mode = BindingMode.OneWay });
            }

            if (rootModel is IActivate activate)
                await activate.ActivateAsync();
            if (rootModel is IDeactivate deactivate)
                window.Closed += async (s, e) => await deactivate.DeactivateAsync(true);

            window.Show();
        }
    }
}
