/*
 * Carries the control whose input was rejected and the message to show for it.
 */
using System.Windows.Forms;

namespace DTM.UI
{
    public class InvalidInputInControlEventArgs
    {
        public Control control;
        public string Message;
        public InvalidInputInControlEventArgs(Control ctrl, string msg)
        {
            control = ctrl;
            Message = msg;
        }
    }
}
