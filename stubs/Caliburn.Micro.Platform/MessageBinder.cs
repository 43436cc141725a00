// Stand-in for Caliburn.Micro's WPF part (Caliburn.Micro.Platform): MessageBinder.SpecialValues and
// its context type. Written from NorvoZa's callers; not the real library's code.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Named values ("$selectedindex", ...) that an action message may pass to a method, each
    /// computed from the context of the event that fired.
    /// </summary>
    public static class MessageBinder
    {
        public static Dictionary<string, Func<ActionExecutionContext, object>> SpecialValues { get; } =
            new Dictionary<string, Func<ActionExecutionContext, object>>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// What a special value is computed from: the element whose event fired.
    /// </summary>
    public class ActionExecutionContext
    {
        public FrameworkElement Source { get; set; }
    }
}
