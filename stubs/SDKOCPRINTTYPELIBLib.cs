// Stand-in for the print modules' COM type library (SDKOCPRINTTYPELIBLib): the interfaces and enums
// that SDKOCPrintGUI uses, with the members it calls. A host hands in objects implementing them.
namespace SDKOCPRINTTYPELIBLib
{
	public enum enumModuleStatus
	{
		StatusUnknown = 0,
		StatusNotAvailable = 1,
		StatusError = 2,
		StatusInitialized = 3,
		StatusPrintingCanceled = 4,
		StatusPrintingFinished = 5,
		StatusPrintingFinishedWithError = 6,
		StatusPrinting = 7,
		StatusInitialization = 8,
		StatusClose = 9
	}

	public enum enumNotifyType
	{
		MONITOR_THE_EVTENIA_REGISTRY,
		CALLBACK_POINTER
	}

	public enum enumSDKMessageBoxButton
	{
		SDKMessageBoxButtonNone,
		SDKMessageBoxButtonOK,
		SDKMessageBoxButtonCancel,
		SDKMessageBoxButtonYes,
		SDKMessageBoxButtonNo
	}

	public enum enumSDKMessageBoxTypes
	{
		SDKMessageBoxInformation,
		SDKMessageBoxWarning,
		SDKMessageBoxError,
		SDKMessageBoxQuestion
	}

	public enum enumSDKMessageBoxButtonGroup
	{
		SDKMessageBoxOK,
		SDKMessageBoxOKCancel,
		SDKMessageBoxYesNo
	}

	/// <summary>
	/// A print module: told what to do through Notify, asked for its XML print catalog.
	/// </summary>
	public interface ISDKOCModulePrint
	{
		void Notify(enumNotifyType eNotifyType, object oParameter);
		void GetPrintCatalog(string bstrModuleID, ref string bstrXmlCatalog);
	}

	/// <summary>
	/// What a module calls back on the object handed to it with CALLBACK_POINTER.
	/// </summary>
	public interface ISDKOCPrintModuleCallback
	{
		void OnStatusChanged(string strModuleId, enumModuleStatus eModuleStatus);
		void OnPrintCatalogChanged(string strModuleId);
		void OnProgress(string bstrModuleID, int lPercent, string bstrTextMessage);
		void OnError(string bstrModuleID, string bstrTextMessage);
		enumSDKMessageBoxButton OnUserMessage(string bstrModuleID, string bstrErrorMessage,
			enumSDKMessageBoxTypes SDKMessageBoxType,
			enumSDKMessageBoxButtonGroup SDKMessageBoxButtons,
			enumSDKMessageBoxButton SDKMessageBoxDefaultButton);
	}
}
