// Stand-in for Caliburn.Micro's WPF part (Caliburn.Micro.Platform): BootstrapperBase.
// Written from NorvoZa's callers; not the real library's code.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Starts the framework: a subclass's constructor calls <see cref="Initialize"/>, which runs
    /// <see cref="Configure"/>, routes <see cref="IoC"/> to the subclass's container methods and
    /// hooks the application's Startup and DispatcherUnhandledException events.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private bool isInitialized;

        protected BootstrapperBase(bool useApplication = true)
        {
        }

        public void Initialize()
        {
            if (isInitialized)
                return;
            isInitialized = true;

            var application = Application.Current;
            PlatformProvider.Current = new WpfPlatformProvider(application.Dispatcher);
            AssemblySource.AddIfMissing(GetType().Assembly);

            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;

            application.Startup += OnStartup;
            application.DispatcherUnhandledException += OnUnhandledException;

            Configure();
        }

        protected virtual void Configure()
        {
        }

        protected abstract object GetInstance(Type service, string key);

        protected abstract IEnumerable<object> GetAllInstances(Type service);

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Shows the view model of type T, created through <see cref="IoC"/>, in a window by the
        /// registered <see cref="IWindowManager"/>.
        /// </summary>
        protected Task DisplayRootViewFor<T>()
        {
            return IoC.Get<IWindowManager>().ShowWindowAsync(IoC.GetInstance(typeof(T), null));
        }
    }
}
