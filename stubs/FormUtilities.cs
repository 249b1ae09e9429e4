// Stand-in for Valmebex.Utilities, the form helpers SamRange calls.
using System;
using System.Windows.Forms;

namespace Valmebex.Utilities
{
    public static class FormUtilities
    {
        /// <summary>
        /// Adds the handler to the named event of the control and of every control beneath it.
        /// </summary>
        public static void RecursiveEventAssign(Control control, string eventName, Delegate handler)
        {
            control.GetType().GetEvent(eventName).AddEventHandler(control, handler);
            foreach (Control child in control.Controls)
            {
                RecursiveEventAssign(child, eventName, handler);
            }
        }
    }
}
