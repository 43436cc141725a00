// Stand-in for Caliburn.Micro's WPF part (Caliburn.Micro.Platform): cal:Message.Attach and the
// action messages it hooks. Written from NorvoZa's views; not the real library's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]

namespace Caliburn.Micro
{
    /// <summary>
    /// <c>cal:Message.Attach="[Event E] = [Action M(args)]; ..."</c>. E may be a routed or a plain
    /// CLR event. M is looked up by name and argument count on the model of the nearest enclosing
    /// view that <see cref="ViewModelBinder"/> bound, so an action inside an item template reaches
    /// the page's view model; a returned Task is awaited. Arguments: $dataContext, $eventArgs, the
    /// names in <see cref="MessageBinder.SpecialValues"/>, and 'text' literals.
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        /// <summary>
        /// The model that actions of this element and of everything below it are sent to; set on
        /// each view that <see cref="ViewModelBinder"/> binds and inherited from there.
        /// </summary>
        internal static readonly DependencyProperty TargetProperty =
            DependencyProperty.RegisterAttached("Target", typeof(object), typeof(Message),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        private static readonly Regex LongForm = new Regex(@"^\[\s*Event\s+(\w+)\s*\]\s*=\s*\[\s*Action\s+(\w+)\s*(?:\((.*)\))?\s*\]$", RegexOptions.Singleline);

        public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement element) || string.IsNullOrWhiteSpace(e.NewValue as string))
                return;
            foreach (var text in Split((string)e.NewValue, ';'))
            {
                var message = text.Trim();
                if (message.Length == 0)
                    continue;
                var match = LongForm.Match(message);
                if (!match.Success)
                    throw new FormatException("Cannot parse the action message '" + message + "'.");
                Hook(element, match.Groups[1].Value, match.Groups[2].Value, match.Groups[3].Value);
            }
        }

        internal static void Hook(FrameworkElement element, string eventName, string methodName, string arguments)
        {
            var info = element.GetType().GetEvent(eventName)
                ?? throw new ArgumentException(element.GetType().Name + " has no event " + eventName + ".");
            var action = new ActionMessage(element, methodName,
                Split(arguments ?? "", ',').Select(a => a.Trim()).Where(a => a.Length > 0).ToArray());
            info.AddEventHandler(element, Delegate.CreateDelegate(info.EventHandlerType, action, typeof(ActionMessage).GetMethod(nameof(ActionMessage.Fire))));
        }

        /// <summary>
        /// Splits on the separator where it is outside quotes and parentheses.
        /// </summary>
        private static IEnumerable<string> Split(string text, char separator)
        {
            var part = new StringBuilder();
            char quote = '\0';
            int depth = 0;
            foreach (var c in text)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'')
                    quote = c;
                else if (c == '(' || c == '[')
                    depth++;
                else if (c == ')' || c == ']')
                    depth--;
                else if (c == separator && depth == 0)
                {
                    yield return part.ToString();
                    part.Clear();
                    continue;
                }
                part.Append(c);
            }
            yield return part.ToString();
        }

        private sealed class ActionMessage
        {
            private readonly FrameworkElement source;
            private readonly string methodName;
            private readonly string[] arguments;

            public ActionMessage(FrameworkElement source, string methodName, string[] arguments)
            {
                this.source = source;
                this.methodName = methodName;
                this.arguments = arguments;
            }

            public async void Fire(object sender, object eventArgs)
            {
                var target = source.GetValue(TargetProperty);
                var method = target?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == arguments.Length);
                if (method == null)
                    return;

                var context = new ActionExecutionContext { Source = source };
                var values = arguments.Select(a => Evaluate(a, context, eventArgs)).ToArray();

                object result;
                try
                {
                    result = method.Invoke(target, values);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
                if (result is Task task)
                    await task;
            }

            private static object Evaluate(string argument, ActionExecutionContext context, object eventArgs)
            {
                if (argument.StartsWith("$", StringComparison.Ordinal))
                {
                    switch (argument.ToLowerInvariant())
                    {
                        case "$datacontext": return context.Source.DataContext;
                        case "$eventargs": return eventArgs;
                    }
                    return MessageBinder.SpecialValues.TryGetValue(argument, out var special) ? special(context) : null;
                }
                if (argument.Length >= 2 && argument[0] == '\'' && argument[argument.Length - 1] == '\'')
                    return argument.Substring(1, argument.Length - 2);
                return argument;
            }
        }
    }
}
