// Stand-in for Caliburn.Micro's WPF part (Caliburn.Micro.Platform): IWindowManager and
// WindowManager. Written from NorvoZa's callers; not the real library's code.
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models in windows.
    /// </summary>
    public interface IWindowManager
    {
        /// <summary>
        /// Shows the model's view, a Window, after activating the model.
        /// </summary>
        Task ShowWindowAsync(object rootModel);
    }

    public class WindowManager : IWindowManager
    {
        public async Task ShowWindowAsync(object rootModel)
        {
            var window = (Window)ViewLocator.LocateForModel(rootModel);
            ViewModelBinder.Bind(rootModel, window);

            if (rootModel is IActivate activate)
                await activate.ActivateAsync();
            if (rootModel is IDeactivate deactivate)
                window.Closed += async (s, e) => await deactivate.DeactivateAsync(true);

            window.Show();
        }
    }
}
