namespace SDKOCPrintGUI.Classes.Data
{
	/// <summary>
	/// Summary description for clsPrintingManagerData.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class clsPrintingManagerData
	{
        /// <summary>
        /// Both values start at -1 until they are assigned.
        /// </summary>
        public int EngineIndex = -1;
		public  int NumOfJobs = -1;
		public clsPrintingManagerData()
		{
		}
	}
}
