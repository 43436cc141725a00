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
using System.Windows.Data;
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
            return (UIElement)IoC.GetInstance(viewType, null);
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
    /// Binds a view to its model: DataContext, the target of its action messages,
    /// <see cref="IViewAware.AttachView"/>, every ContentControl of the view named after a property
    /// of the model, which shows that property's value through the value's own view and follows
    /// PropertyChanged, and the naming conventions of the other named elements.
    /// </summary>
    internal static class ViewModelBinder
    {
        private static readonly ConditionalWeakTable<FrameworkElement, object> Bound =
            new ConditionalWeakTable<FrameworkElement, object>();

        public static void Bind(object model, UIElement view)
        {
            if (view is FrameworkElement element)
            {
                element.DataContext = model;
                element.SetValue(Message.TargetProperty, model);
                // A view shown again is bound again to the same model: its hosts and conventions stand.
                if (!Bound.TryGetValue(element, out _))
                {
                    Bound.Add(element, model);
                    BindNamedHosts(model, element);
                    ApplyConventions(model.GetType(), element);
                }
            }
            if (model is IViewAware aware)
                aware.AttachView(view);
        }

        /// <summary>
        /// A button named after a public method without parameters calls it on Click. An element
        /// named after a property, unless that property of the element is bound already: TextBox →
        /// Text (two-way, on every change), TextBlock → Text, ToggleButton → IsChecked, Image →
        /// Source, ItemsControl → ItemsSource; any other element but a host named after a bool
        /// property → Visibility.
        /// </summary>
        private static void ApplyConventions(Type modelType, FrameworkElement view)
        {
            foreach (var method in modelType.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!method.IsSpecialName && method.GetParameters().Length == 0 && view.FindName(method.Name) is ButtonBase button)
                    Message.Hook(button, "Click", method.Name, null);
            }
            foreach (var property in modelType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || !(view.FindName(property.Name) is FrameworkElement element))
                    continue;
                var target = element is TextBox ? TextBox.TextProperty
                    : element is TextBlock ? TextBlock.TextProperty
                    : element is ToggleButton ? ToggleButton.IsCheckedProperty
                    : element is Image ? Image.SourceProperty
                    : element is ItemsControl ? ItemsControl.ItemsSourceProperty
                    : element is ContentControl host && IsPlainHost(host) ? null
                    : property.PropertyType == typeof(bool) ? UIElement.VisibilityProperty
                    : null;
                if (target == null || BindingOperations.GetBindingBase(element, target) != null)
                    continue;
                var twoWay = target == TextBox.TextProperty || target == ToggleButton.IsCheckedProperty;
                element.SetBinding(target, new Binding(property.Name)
                {
                    Mode = twoWay ? BindingMode.TwoWay : BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = target == UIElement.VisibilityProperty ? new BooleanToVisibilityConverter() : null,
                });
            }
        }

        private static void BindNamedHosts(object model, FrameworkElement view)
        {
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

            new NamedHosts(model, hosts).UpdateAll();
        }

        private static bool IsPlainHost(ContentControl host)
        {
            return !(host is Window) && !(host is UserControl) && !(host is ButtonBase) && !(host is Label);
        }

        internal static void ShowIn(ContentControl host, object value)
        {
            if (value == null)
            {
                host.Content = null;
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
            private readonly object model;
            private readonly Dictionary<string, KeyValuePair<ContentControl, PropertyInfo>> hosts;

            public NamedHosts(object model, Dictionary<string, KeyValuePair<ContentControl, PropertyInfo>> hosts)
            {
                this.model = model;
                this.hosts = hosts;
                if (model is INotifyPropertyChanged notifying)
                    notifying.PropertyChanged += OnPropertyChanged;
            }

            public void UpdateAll()
            {
                foreach (var name in hosts.Keys.ToList())
                    Update(name);
            }

            private void Update(string name)
            {
                var pair = hosts[name];
                ShowIn(pair.Key, pair.Value.GetValue(model));
            }

            private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (string.IsNullOrEmpty(e.PropertyName))
                    UpdateAll();
                else if (hosts.ContainsKey(e.PropertyName))
                    Update(e.PropertyName);
            }
        }
    }
}
