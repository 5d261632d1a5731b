/*
 * Defines three selection states; NoSelection is 0, so it is the default.
 */
namespace SDKOCPrintGUI.Controls.Additional_Controls
{
	public enum enumSelectionState
	{
		NoSelection,
		SelectedGray,
		Selected
	}
}
