/*
 * Tree view that turns a Tab key-down, normally used for focus navigation, into an ordinary
 * KeyDown event, so handlers attached to KeyDown see Tab, and the key is reported as handled.
 */
using System;
using System.Runtime.InteropServices;

namespace SDKOCPrintGUI.Controls.Additional_Controls
{
    /// <summary>
    /// Summary description for ctrlFocusedTreeView.
    /// </summary>
    [ComVisible(false)]
    public class ctrlFocusedTreeView : System.Windows.Forms.TreeView
    {
        private const int WM_KEYDOWN = 0x0100;

        public ctrlFocusedTreeView()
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

        #region Events

        /// <summary>
        /// Plain pass-through; PreProcessMessage calls it to raise the KeyDown event for Tab.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        #endregion Events

        public override bool PreProcessMessage(ref System.Windows.Forms.Message msg)
        {
            bool bRes = false;
            if (msg.Msg == WM_KEYDOWN)
            {
                int key = (short)(IntPtr)msg.WParam;
                if (key == ((int)System.Windows.Forms.Keys.Tab))
                {
                    // The built arguments carry no modifier keys, so Shift+Tab reaches KeyDown as
                    // a plain Tab.
                    OnKeyDown(new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Tab));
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
