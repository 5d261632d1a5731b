/*
 * Button that takes over the Tab key. PreProcessMessage catches a Tab key-down before normal
 * dialog navigation, raises OnFocusLost to subscribers and reports the key as handled, so the
 * owner decides where focus goes next. All other messages take the default path.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SDKOCPrintGUI.Controls.Additional_Controls
{
    /// <summary>
    /// Summary description for ctrlFocusedButton.
    /// </summary>
    [ComVisible(false)]
    public class ctrlFocusedButton : System.Windows.Forms.Button
    {
        private const int WM_KEYDOWN = 0x0100;

        #region Events
        public delegate void delOnFocusLost(object sender);
        #endregion Events

        public ctrlFocusedButton()
        {
        }

        /// <summary>
        /// dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private delOnFocusLost focusLostHandler;

        public event delOnFocusLost OnFocusLost
        {
            // Synchronized accessors lock on the instance while a handler is added or removed.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { focusLostHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { focusLostHandler -= value; }
        }

        /// <summary>
        /// raises focus event
        /// </summary>
        private void raiseFocusEvent()
        {
            if (focusLostHandler != null)
            {
                focusLostHandler(this);
            }
        }

        public override bool PreProcessMessage(ref System.Windows.Forms.Message msg)
        {
            bool bRes = false;
            if (msg.Msg == WM_KEYDOWN)
            {
                // The low 16 bits of WParam hold the virtual key code; Shift+Tab carries the same
                // code and is also caught.
                int key = (short)(IntPtr)msg.WParam;
                if (key == ((int)Keys.Tab))
                {
                    raiseFocusEvent();
                    // Returning true marks the message as consumed, so the base class never moves
                    // focus for Tab.
                    bRes = true;
                }
            }

            if (!bRes)
            {
                bRes = base.PreProcessMessage(ref msg);
            }
            return (bRes);
        }
    }
}
