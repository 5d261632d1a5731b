/*
 * Stores a caller-supplied list of controls by reference and does nothing else with it.
 */
using System.Collections;
using System.Windows.Forms;

namespace SDKOCPrintGUI.Classes
{
    /// <summary>
    /// Summary description for clsFocusManager.
    /// </summary>
    public class clsFocusManager
    {
        private ArrayList m_Controls = null;

        public clsFocusManager(ArrayList controls)
        {
            m_Controls = controls;
        }
    }
}
