// Stand-in for the SDK's title-page settings control (SDKOCTitlePage.ctrlPrintSettings): a plain
// UserControl under the name that ctrlFocusedActivator tests for.
namespace SDKOCTitlePage
{
	public class ctrlPrintSettings : System.Windows.Forms.UserControl
	{
		public ctrlPrintSettings()
		{
			this.Name = "ctrlPrintSettings";
		}
	}
}
