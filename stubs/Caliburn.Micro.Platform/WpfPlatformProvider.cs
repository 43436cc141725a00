// Stand-in for Caliburn.Micro's WPF part (Caliburn.Micro.Platform): the WPF platform provider that
// Caliburn.Micro.Core uses to reach the UI thread and to learn when a view is loaded (no view is
// closed through it). Written from NorvoZa's callers; not the real library's code.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Runs work on the dispatcher's thread, directly when already there, and defers handlers until
    /// a view first loads or lays out.
    /// </summary>
    internal sealed class WpfPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher dispatcher;

        public WpfPlatformProvider(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public bool InDesignMode => false;

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(Action action)
        {
            dispatcher.BeginInvoke(action);
        }

        public Task OnUIThreadAsync(Func<Task> action)
        {
            if (dispatcher.CheckAccess())
                return action();
            return dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public void OnUIThread(Action action)
        {
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        public object GetFirstNonGeneratedView(object view)
        {
            return view;
        }

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element) || element.IsLoaded)
            {
                handler(view);
                return;
            }
            RoutedEventHandler onLoaded = null;
            onLoaded = (s, e) =>
            {
                element.Loaded -= onLoaded;
                handler(element);
            };
            element.Loaded += onLoaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element))
            {
                handler(view);
                return;
            }
            EventHandler onLayout = null;
            onLayout = (s, e) =>
            {
                element.LayoutUpdated -= onLayout;
                handler(element);
            };
            element.LayoutUpdated += onLayout;
        }

        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            // Closes nothing in this stub, unlike Caliburn.Micro, which closes the view's window
            // or sets its dialog result.
            return cancellationToken => Task.CompletedTask;
        }
    }
}
