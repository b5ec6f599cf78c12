/*
 * Declares what a MessageBoxEx helper implements: checking for help, answering help requests, and
 * attaching events to controls.
 */
using System.Windows.Forms;

namespace Elrora.Shared
{
    public interface IMessageBoxHelper
    {
        void HelpRequested(MessageBoxEx messageBoxEx);
        bool CanProvideHelpForMessageBox(MessageBoxEx messageBoxEx);
        void AttachMessageBoxEvents(Control[] controls);
    }

}
