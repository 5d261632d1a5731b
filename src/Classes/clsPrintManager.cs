using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SDKOCPrintGUI.Classes
{
	/// <summary>
	/// Reports the errors of the print dialog: to the trace and to the user.
	/// </summary>
	[ComVisible(false)]
	public class clsPrintManager
	{
		public clsPrintManager()
		{
		}

		public void Destroy()
		{
		}

		/// <summary>
		/// Writes the message to the trace and shows it in an error message box.
		/// </summary>
		public void ReportError(string sMessage)
		{
			Logging.LogHelper.AddLog("..clsPrintManager \t| ReportError = " + sMessage);
			MessageBox.Show(sMessage, "SDKOCPrintGUI", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
