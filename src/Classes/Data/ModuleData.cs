using System;
using System.Runtime.InteropServices;

namespace SDKOCPrintGUI.Classes.Data
{
	/// <summary>
	/// Represents the status of the printing modul.
	/// </summary>
	[Flags]
	[ComVisible(false)]
	public enum EnumStatusType
	{
		/// <summary>
		/// Status of the printing modul is unknown.
		/// </summary>
		StatusUnknown						= 0,
		/// <summary>
		/// Status not available
		/// </summary>
		StatusNotAvailable					= 1,
		/// <summary>
		/// An error has occued.
		/// </summary>
		StatusError							= 2,
		/// <summary>
		/// Module is initialized.
		/// </summary>
		StatusInitialized					= 3,
		/// <summary>
		/// Printing was canceled by the GUI
		/// </summary>
		StatusPrintingCanceled				= 4,
		/// <summary>
		/// Printing was completed.
		/// </summary>
		StatusPrintingFinished				= 5,
		/// <summary>
		/// Printing was completed but with an error.
		/// </summary>
		StatusPrintingFinishedWithError		= 6,
		/// <summary>
		/// Printing just in progress.
		/// </summary>
		StatusPrinting						= 7,
		/// <summary>
		/// Initialization is in progress.
		/// </summary>
		StatusInitialization				= 8,
		/// <summary>
		/// Module is closing.
		/// </summary>
		StatusClose							= 9
	}

	/// <summary>
	/// PrintOrientation
	/// </summary>
	[ComVisible(false)]
	public enum enumOrinentationType
	{
		/// <summary>
		/// Print Orientation Portrait
		/// </summary>
		portrait = 0, 
		/// <summary>
		/// Print Orientation Landscape
		/// </summary>
		landscape = 1
	}

	/// <summary>
	/// Structure defines data members characterizing the status of the module.
	/// </summary>
	/// <remarks>
	/// This structure is passed as parameter with every GUI message.
	/// </remarks>
	[ComVisible(false)]
	public struct ModuleStatusType
	{
		/// <summary>
		///	Actual printing modul status. 
		/// </summary>
		public EnumStatusType		Status;
	};

	/// <summary>
	/// Structure defines data members characterizing the module on whose behalf printing is initiated.
	/// </summary>
	/// <remarks>
	/// This structure is passed as parameter with every GUI message.
	/// </remarks>
	[ComVisible(false)]
	public struct ModuleDataType
	{
		/// <summary>
		/// Module's data is passed to the Printutility except for display interface pointer.
		/// </summary>
		public string	moduleData;
		/// <summary>
		///  Id of the module.
		/// </summary>
		public string	id;
		/// <summary>
		///	Pointer to the Display interface of the altmammography module, through which
		///	the Printutility calls methods whenever it is required.
		/// </summary>
		public string   displayInterfacePtr; 
		
	};

	/// <summary>
	/// Parameter which controls the Printutility's functionality.
	/// </summary>
	/// <remarks>
	/// This structure is passed as parameter whenever the Printutility functionality has to be controlled.
	/// </remarks>
	[ComVisible(false)]
	public struct PrintDataType
	{	
		/// <summary>
		/// Module's data is passed to the Printutility except for display interface pointer.
		/// </summary>
		public ModuleDataType		ModuleData;		
		/// <summary>
		/// Module's status is passed to the Printutility except for display interface pointer.
		/// </summary>		
		public ModuleStatusType		ModuleStatus;
		/// <summary>
		/// Indicates if the Document is to be printed in color.
		/// </summary>
		public bool					colorPrint;
		/// <summary>
		/// Indicates the printed Orientation of the Document.
		/// </summary>
		public enumOrinentationType		orientation;
		/// <summary>
		/// ID to create the OCX control
		/// </summary>
		public string				OCXProgId;
		/// <summary>
		/// path to the executable context of the PrintEngine
		/// </summary>
		public string				ExternalPrintEngine;
	};
}
