// Stand-in for Caliburn.Micro's WPF part (Caliburn.Micro.Platform): finding the view of a view
// model by name and binding the two. Written from NorvoZa's callers; not the real library's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Caliburn.Micro
{
    /// <summary>
    /// X.ViewModels.NameViewModel is shown by X.Views.NameView, a type looked up in
    /// <see cref="AssemblySource.Instance"/> and created through <see cref="IoC"/>.
    /// </summary>
    internal static class ViewLocator
    {
        public static UIElement LocateForModel(object model)
        {
            // A view that this model showed before and that is no longer placed anywhere is shown
            // again, with whatever state its code-behind keeps.
            if (model is IViewAware aware && aware.GetView() is UIElement cached && !(cached is Window)
                && VisualTreeHelper.GetParent(cached) == null && LogicalTreeHelper.GetParent(cached) == null)
                return cached;
            return LocateForModelType(model.GetType());
        }

        private static UIElement LocateForModelType(Type modelType)
        {
            var viewName = ViewNameFor(modelType.FullName);
            var viewType = AssemblySource.Instance.Concat(new[] { modelType.Assembly })
                .Select(a => a.GetType(viewName, false))
                .FirstOrDefault(t => t != null);
            if (viewType == null)
                return new TextBlock { Text = "Cannot find view for " + modelType.FullName + "." };

            object view;
            try
            {
                view = IoC.GetInstance(viewType, null);
            }
            catch (Exception)
            {
                view = null;
            }
            return (view ?? Activator.CreateInstance(viewType)) as UIElement;
        }

        internal static string ViewNameFor(string modelName)
        {
            var name = modelName.Replace(".ViewModels.", ".Views.");
            if (name.EndsWith("ViewModel", StringComparison.Ordinal))
                name = name.Substring(0, name.Length - "Model".Length);
            return name;
        }
    }

    /// <summary>
    /// Binds a view to its model: DataContext, <see cref="IViewAware.AttachView"/>, and every
    /// ContentControl of the view named after a property of the model, which shows that property's
    /// value through the value's own view and follows PropertyChanged.
    /// </summary>
    internal static class ViewModelBinder
    {
        private static readonly ConditionalWeakTable<FrameworkElement, NamedHosts> Bound =
            new ConditionalWeakTable<FrameworkElement, NamedHosts>();

        public static void Bind(object model, UIElement view)
        {
            if (view is FrameworkElement element)
            {
                element.DataContext = model;
                BindNamedHosts(model, element);
            }
            if (model is IViewAware aware)
                aware.AttachView(view);
        }

        private static void BindNamedHosts(object model, FrameworkElement view)
        {
            if (Bound.TryGetValue(view, out var previous))
            {
                if (ReferenceEquals(previous.Model, model))
                    return;
                previous.Detach();
                Bound.Remove(view);
            }

            var hosts = new Dictionary<string, KeyValuePair<ContentControl, PropertyInfo>>();
            foreach (var property in model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || hosts.ContainsKey(property.Name))
                    continue;
                if (view.FindName(property.Name) is ContentControl host && IsPlainHost(host))
                    hosts[property.Name] = new KeyValuePair<ContentControl, PropertyInfo>(host, property);
            }
            if (hosts.Count == 0)
                return;

            var bound = new NamedHosts(model, view, hosts);
            Bound.Add(view, bound);
            bound.UpdateAll();
        }

        private static bool IsPlainHost(ContentControl host)
        {
            return !(host is Window) && !(host is UserControl) && !(host is ButtonBase) && !(host is Label);
        }

        internal static void ShowIn(ContentControl host, object value)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value is UIElement)
            {
                host.Content = value;
                return;
            }
            if (host.Content is FrameworkElement current && ReferenceEquals(current.DataContext, value))
                return;
            host.Content = null;
            var view = ViewLocator.LocateForModel(value);
            Bind(value, view);
            host.Content = view;
        }

        private sealed class NamedHosts
        {
            private readonly FrameworkElement view;
            private readonly Dictionary<string, KeyValuePair<ContentControl, PropertyInfo>> hosts;
            private readonly PropertyChangedEventHandler handler;

            public NamedHosts(object model, FrameworkElement view, Dictionary<string, KeyValuePair<ContentControl, PropertyInfo>> hosts)
            {
                Model = model;
                this.view = view;
                this.hosts = hosts;
                if (model is INotifyPropertyChanged notifying)
                {
                    handler = OnPropertyChanged;
                    notifying.PropertyChanged += handler;
                }
            }

            public object Model { get; }

            public void Detach()
            {
                if (handler != null && Model is INotifyPropertyChanged notifying)
                    notifying.PropertyChanged -= handler;
            }

            public void UpdateAll()
            {
                foreach (var name in hosts.Keys.ToList())
                    Update(name);
            }

            private void Update(string name)
            {
                var pair = hosts[name];
                ShowIn(pair.Key, pair.Value.GetValue(Model));
            }

            private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                Action update;
                if (string.IsNullOrEmpty(e.PropertyName))
                    update = UpdateAll;
                else if (hosts.ContainsKey(e.PropertyName))
                    update = () => Update(e.PropertyName);
                else
                    return;

                if (view.Dispatcher.CheckAccess())
                    update();
                else
                    view.Dispatcher.BeginInvoke(update);
            }
        }
    }
}
