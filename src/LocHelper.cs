using System;
using System.Resources;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SDKOCPrintGUI
{
	[ComVisible(false)]
	public class LocHelper
	{
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrintInProgress'.
		/// </summary>
		public const string c_sLabelPrintInProgress = "Label.PrintInProgress";
		/// <summary>
		/// Stringtabelleneintrag 'Label.SaveInProgress'.
		/// </summary>
		public const string c_sLabelSaveInProgress = "Label.SaveInProgress";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrintInProgressCompleting'.
		/// </summary>
		public const string c_sLabelPrintInProgressCompleting = "Label.PrintInProgressCompleting";
		/// <summary>
		/// Stringtabelleneintrag 'Label.TitleDoc'.
		/// </summary>
		public const string c_sLabelTitleDoc = "Label.TitleDoc";
		/// <summary>
		/// Stringtabelleneintrag 'Label.TitleGlobalSettings'.
		/// </summary>
		public const string c_sLabelTitleGlobalSettings = "Label.TitleGlobalSettings";
		/// <summary>
		/// Stringtabelleneintrag 'Label.TitlePrinterSettings'.
		/// </summary>
		public const string c_sLabelTitlePrinterSettings = "Label.TitlePrinterSettings";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ButtonPrinterSettings'.
		/// </summary>
		public const string c_sLabelButtonPrinterSettings = "Label.ButtonPrinterSettings";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ButtonPrint'.
		/// </summary>
		public const string c_sLabelButtonPrint = "Label.ButtonPrint";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ButtonCancel'.
		/// </summary>
		public const string c_sLabelButtonCancel = "Label.ButtonCancel";
		/// <summary>
		/// Stringtabelleneintrag 'Label.TitlePrivateControl'.
		/// </summary>
		public const string c_sLabelTitlePrivateControl = "Label.TitlePrivateControl";
		/// <summary>
		/// Stringtabelleneintrag 'Label.DocSettingsLandscape'.
		/// </summary>
		public const string c_sLabelDocSettingsLandscape = "Label.DocSettingsLandscape";
		/// <summary>
		/// Stringtabelleneintrag 'Label.DocSettingsColor'.
		/// </summary>
		public const string c_sLabelDocSettingsColor = "Label.DocSettingsColor";
		/// <summary>
		/// Stringtabelleneintrag 'Label.OutputDocumentName'.
		/// </summary>
		public const string c_sLabelOutputDocumentName = "Label.OutputDocumentName";
		/// <summary>
		/// Stringtabelleneintrag 'Label.CheckCreateDocumentation'.
		/// </summary>
		public const string c_sLabelCheckCreateDocumentation = "Label.CheckCreateDocumentation";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ButtonOutputFile'.
		/// </summary>
		public const string c_sLabelButtonOutputFile = "Label.ButtonOutputFile";
		/// <summary>
		/// Stringtabelleneintrag 'Label.TitleSelectOutputFile'.
		/// </summary>
		public const string c_sLabelTitleSelectOutputFile = "Label.TitleSelectOutputFile";
		/// <summary>
		/// Stringtabelleneintrag 'Label.FilterSelectOutputFile'.
		/// </summary>
		public const string c_sLabelTitleFilterOutputFile = "Label.FilterSelectOutputFile";
		/// <summary>
		/// Stringtabelleneintrag 'Label.Unknown'.
		/// </summary>
		public const string c_sLabelUnknown = "Label.Unknown";
		/// <summary>
		/// Stringtabelleneintrag 'Label.DocumentRoot'.
		/// </summary>
		public const string c_sLabelDocumentRoot = "Label.DocumentRoot";
		/// <summary>
		/// Stringtabelleneintrag 'Label.Page'.
		/// </summary>
		public const string c_sLabelPage = "Label.Page";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ButtonSaveAs'.
		/// </summary>
		public const string c_sLabelButtonSaveAs = "Label.ButtonSaveAs";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterName'.
		/// </summary>
		public const string c_sLabelPrinterName = "Label.PrinterName";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus'.
		/// </summary>
		public const string c_sLabelPrinterStatus = "Label.PrinterStatus";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterType'.
		/// </summary>
		public const string c_sLabelPrinterType = "Label.PrinterType";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterWhere'.
		/// </summary>
		public const string c_sLabelPrinterWhere = "Label.PrinterWhere";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterComment'.
		/// </summary>
		public const string c_sLabelPrinterComment = "Label.PrinterComment";
		/// <summary>
		/// Stringtabelleneintrag 'Label.NoPrinter'.
		/// </summary>
		public const string c_sLabelNoPrinter = "Label.NoPrinter";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_BUSY'.
		/// </summary>
		public const string c_sLabelPrinterStatus_BUSY = "Label.PrinterStatus_BUSY";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_DOOR_OPEN'.
		/// </summary>
		public const string c_sLabelPrinterStatus_DOOR_OPEN = "Label.PrinterStatus_DOOR_OPEN";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_ERROR'.
		/// </summary>
		public const string c_sLabelPrinterStatus_ERROR = "Label.PrinterStatus_ERROR";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_INITIALIZING'.
		/// </summary>
		public const string c_sLabelPrinterStatus_INITIALIZING = "Label.PrinterStatus_INITIALIZING";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_IO_ACTIVE'.
		/// </summary>
		public const string c_sLabelPrinterStatus_IO_ACTIVE = "Label.PrinterStatus_IO_ACTIVE";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_MANUAL_FEED'.
		/// </summary>
		public const string c_sLabelPrinterStatus_MANUAL_FEED = "Label.PrinterStatus_MANUAL_FEED";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_NO_TONER'.
		/// </summary>
		public const string c_sLabelPrinterStatus_NO_TONER = "Label.PrinterStatus_NO_TONER";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_NOT_AVAILABLE'.
		/// </summary>
		public const string c_sLabelPrinterStatus_NOT_AVAILABLE = "Label.PrinterStatus_NOT_AVAILABLE";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_OFFLINE'.
		/// </summary>
		public const string c_sLabelPrinterStatus_OFFLINE = "Label.PrinterStatus_OFFLINE";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_OUTPUT_BIN_FULL'.
		/// </summary>
		public const string c_sLabelPrinterStatus_OUTPUT_BIN_FULL = "Label.PrinterStatus_OUTPUT_BIN_FULL";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_OUT_OF_MEMORY'.
		/// </summary>
		public const string c_sLabelPrinterStatus_OUT_OF_MEMORY = "Label.PrinterStatus_OUT_OF_MEMORY";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_PAGE_PUNT'.
		/// </summary>
		public const string c_sLabelPrinterStatus_PAGE_PUNT = "Label.PrinterStatus_PAGE_PUNT";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_PAPER_JAM'.
		/// </summary>
		public const string c_sLabelPrinterStatus_PAPER_JAM = "Label.PrinterStatus_PAPER_JAM";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_PAPER_OUT'.
		/// </summary>
		public const string c_sLabelPrinterStatus_PAPER_OUT = "Label.PrinterStatus_PAPER_OUT";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_PAPER_PROBLEM'.
		/// </summary>
		public const string c_sLabelPrinterStatus_PAPER_PROBLEM = "Label.PrinterStatus_PAPER_PROBLEM";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_PAUSED'.
		/// </summary>
		public const string c_sLabelPrinterStatus_PAUSED = "Label.PrinterStatus_PAUSED";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_PENDING_DELETION'.
		/// </summary>
		public const string c_sLabelPrinterStatus_PENDING_DELETION = "Label.PrinterStatus_PENDING_DELETION";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_POWER_SAVE'.
		/// </summary>
		public const string c_sLabelPrinterStatus_POWER_SAVE = "Label.PrinterStatus_POWER_SAVE";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_PRINTING'.
		/// </summary>
		public const string c_sLabelPrinterStatus_PRINTING = "Label.PrinterStatus_PRINTING";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_PROCESSING'.
		/// </summary>
		public const string c_sLabelPrinterStatus_PROCESSING = "Label.PrinterStatus_PROCESSING";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_SERVER_UNKNOWN'.
		/// </summary>
		public const string c_sLabelPrinterStatus_SERVER_UNKNOWN = "Label.PrinterStatus_SERVER_UNKNOWN";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_TONER_LOW'.
		/// </summary>
		public const string c_sLabelPrinterStatus_TONER_LOW = "Label.PrinterStatus_TONER_LOW";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_USER_INTERVENTION'.
		/// </summary>
		public const string c_sLabelPrinterStatus_USER_INTERVENTION = "Label.PrinterStatus_USER_INTERVENTION";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_WAITING'.
		/// </summary>
		public const string c_sLabelPrinterStatus_WAITING = "Label.PrinterStatus_WAITING";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_WARMING_UP'.
		/// </summary>
		public const string c_sLabelPrinterStatus_WARMING_UP = "Label.PrinterStatus_WARMING_UP";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrinterStatus_READY'.
		/// </summary>
		public const string c_sLabelPrinterStatus_READY = "Label.PrinterStatus_READY";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ModuleStatusUnknown'.
		/// </summary>
		public const string c_sLabelModuleStatus_StatusUnknown = "Label.ModuleStatusUnknown";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ModuleStatusNotAvailable'.
		/// </summary>
		public const string c_sLabelModuleStatus_StatusNotAvailable = "Label.ModuleStatusNotAvailable";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ModuleStatusError'.
		/// </summary>
		public const string c_sLabelModuleStatus_StatusError = "Label.ModuleStatusError";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ModuleStatusInitialized'.
		/// </summary>
		public const string c_sLabelModuleStatus_StatusInitialized = "Label.ModuleStatusInitialized";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ModuleStatusPrintingCanceled'.
		/// </summary>
		public const string c_sLabelModuleStatus_StatusPrintingCanceled = "Label.ModuleStatusPrintingCanceled";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ModuleStatusPrintingFinished'.
		/// </summary>
		public const string c_sLabelModuleStatus_StatusPrintingFinished = "Label.ModuleStatusPrintingFinished";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ModuleStatusPrintingFinishedWithError'.
		/// </summary>
		public const string c_sLabelModuleStatus_StatusPrintingFinishedWithError = "Label.ModuleStatusPrintingFinishedWithError";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ModuleStatusPrinting'.
		/// </summary>
		public const string c_sLabelModuleStatus_StatusPrinting = "Label.ModuleStatusPrinting";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ModuleStatusInitialization'.
		/// </summary>
		public const string c_sLabelModuleStatus_StatusInitialization = "Label.ModuleStatusInitialization";
		/// <summary>
		/// Stringtabelleneintrag 'Label.ModuleStatusClose'.
		/// </summary>
		public const string c_sLabelModuleStatus_StatusClose = "Label.ModuleStatusClose";
		/// <summary>
		/// Stringtabelleneintrag 'Label.AllOverProgress'.
		/// </summary>
		public const string c_sLabelAllOverProgress = "Label.AllOverProgress";
		/// <summary>
		/// Stringtabelleneintrag 'Label.OfflineInitialization'.
		/// </summary>
		public const string c_sLabelOfflineInitialization = "Label.OfflineInitialization";
		/// <summary>
		/// Stringtabelleneintrag 'Label.OnlineInitialization'.
		/// </summary>
		public const string c_sLabelOnlineInitialization = "Label.OnlineInitialization";
		/// <summary>
		/// Stringtabelleneintrag 'Label.CloseDocumentation'.
		/// </summary>
		public const string c_sLabelCloseDocumentation = "Label.CloseDocumentation";
		/// <summary>
		/// Stringtabelleneintrag 'Label.PrintingCompleted'.
		/// </summary>
		public const string c_sLabelPrintingCompleted = "Label.PrintingCompleted";
		/// <summary>
		/// Stringtabelleneintrag 'Warning.HKRead'.
		/// </summary>
		public const string c_sWarningHKRead = "Warning.HKRead";				
		/// <summary>
		/// Stringtabelleneintrag 'Error.GetModules'.
		/// </summary>
		public const string c_sErrorGetModules = "Error.GetModules";						
		/// <summary>
		/// Stringtabelleneintrag 'Error.OpenOCX'.
		/// </summary>
		public const string c_sErrorOpenOCX = "Error.OpenOCX";				
		/// <summary>
		/// Stringtabelleneintrag 'Error.GetSetCfg'.
		/// </summary>
		public const string c_sErrorGetSetCfg = "Error.GetSetCfg";		
		/// <summary>
		/// Stringtabelleneintrag 'Error.Print'.
		/// </summary>
		public const string c_sErrorPrint = "Error.Print";		
		/// <summary>
		/// Stringtabelleneintrag 'Error.StartCOM'.
		/// </summary>
		public const string c_sErrorStartCOM = "Error.StartCOM";		
		/// <summary>
		/// Stringtabelleneintrag 'Error.PostScriptNotFound'.
		/// </summary>
		public const string c_sErrorPostScriptNotFound = "Error.PostScriptNotFound";		
		/// <summary>
		/// Stringtabelleneintrag 'Error.NoDocumentSelected'.
		/// </summary>
		public const string c_sErrorNoDocumentSelected = "Error.NoDocumentSelected";				
		/// <summary>
		/// Stringtabelleneintrag 'Error.ConvertPDF2PS'.
		/// </summary>
		public const string c_sErrorConvertPDF2PS = "Error.ConvertPDF2PS";						
		/// <summary>
		/// Stringtabelleneintrag 'Error.ConvertPS2PDF'.
		/// </summary>
		public const string c_sErrorConvertPS2PDF = "Error.ConvertPS2PDF";						
		/// <summary>
		/// Stringtabelleneintrag 'Error.PDFAssembly'.
		/// </summary>
		public const string c_sErrorPDFAssembling = "Error.PDFAssembly";						
		/// <summary>
		/// Stringtabelleneintrag 'Error.EngineNotFound'.
		/// </summary>
		public const string c_sErrorEngineNotFound = "Error.EngineNotFound";				
		/// <summary>
		/// Stringtabelleneintrag 'Error.EngineCOMFailed'.
		/// </summary>
		public const string c_sErrorEngineCOMFailed = "Error.EngineCOMFailed";						
		/// <summary>
		/// Stringtabelleneintrag 'Error.AddJob'.
		/// </summary>
		public const string c_sErrorAddJob = "Error.AddJob";						
		/// <summary>
		/// Stringtabelleneintrag 'Error.UnknownPrint'.
		/// </summary>
		public const string c_sErrorUnknownPrintError = "Error.UnknownPrint";								
		/// <summary>
		/// Stringtabelleneintrag 'Error.XmlEmpty'.
		/// </summary>
		public const string c_sErrorXmlEmpty = "Error.XmlEmpty";				
		/// <summary>
		/// Stringtabelleneintrag 'Error.XmlValidate'.
		/// </summary>
		public const string c_sErrorXmlValidate = "Error.XmlValidate";				
		/// <summary>
		/// Stringtabelleneintrag 'Error.ISDKOCModulePrint'.
		/// </summary>
		public const string c_sErrorISDKOCModulePrint = "Error.ISDKOCModulePrint";		
		/// <summary>
		/// Stringtabelleneintrag 'Error.PathTooLong'.
		/// </summary>
		public const string c_sErrorPathTooLong = "Error.PathTooLong";		
		/// <summary>
		/// Stringtabelleneintrag 'Error.PrinterDeleted'.
		/// </summary>
		public const string c_sErrorPrinterDeleted = "Error.PrinterDeleted";		
		/// <summary>
		/// Stringtabelleneintrag 'Error.ConnectionChange'.
		/// </summary>
		public const string c_sErrorConnectionChange = "Error.ConnectionChange";		
		/// <summary>
		/// Stringtabelleneintrag 'Error.OpenDocument'.
		/// </summary>
		public const string c_sErrorOpenDocument = "Error.OpenDocument";		
		
		/// <summary>
		/// Returned when a key is missing from both the current language and the default language,
		/// so callers always get text instead of null.
		/// </summary>
		private const string c_sDefLabel = "Label not found!";
		/// <summary>
		/// The language id is appended to this base name, giving for example
		/// "SDKOCPrintGUI.Resources.Languages.text_en"; each supported language needs an embedded
		/// resource under that exact name.
		/// </summary>
		private const string c_sResRootName = "SDKOCPrintGUI.Resources.Languages.text_";		
		/// <summary>
		/// Fallback language that is searched once when a key is missing in the selected one; its
		/// resources should contain every key.
		/// </summary>
		private const string c_sDefLanguage = "en";

		/// <summary>
		/// Shared by all callers in the process; changing it switches the language of every later
		/// lookup.
		/// </summary>
		private static string m_sLanguageId = "en";

		public static string LanguageId
		{
			get { return m_sLanguageId; }
			set { m_sLanguageId = value; }
		}
		
		/// <summary>
		/// Gibt den zur Id zugeordneten Locale-abhaengigen String zurueck.
		/// </summary>
		/// <param name="StringId">String-Ressource-Id.</param>
		/// <returns>Jeweiliger String.</returns>
		public static string GetString(string StringId)
		{
			// The lookup starts in the current language, and bDefault is false so that a miss can
			// still fall back to the default language.
			return getString(StringId, m_sLanguageId, false);
		}

		/// <summary>
		/// bDefault marks the fallback pass, so recursion stops after one level, even when the
		/// current language is already the default one.
		/// </summary>
		private static string getString(string StringId, string sLanguageId, bool bDefault)
		{
			// Locks on the type object, so lookups from different threads run one at a time, and
			// the recursive fallback call takes the same lock again.
			lock (typeof(LocHelper))
			{
				string sRes = null;

				try 
				{

					// Hole aktuellen String
					ResourceManager rm = new ResourceManager(c_sResRootName + sLanguageId, Assembly.GetExecutingAssembly());
					// A new ResourceManager is built on every call, so a change to LanguageId
					// takes effect on the next lookup.
					if (rm != null) 
					{
						try 
						{
							// A missing resource set, for example an unknown language id, surfaces
							// here as an exception; it is swallowed and treated like a missing
							// key.
							sRes = rm.GetString(StringId);
						} 
						catch 
						{
						}
						// Wenn nichts gefunden wurde -> Defaulttext.
						if (sRes == null) 
						{							
							// Set first so that the fallback pass can return the placeholder when
							// the default language lacks the key too.
							sRes = c_sDefLabel;

							// Wenn nicht bereits die Default Sprache gesucht wurde, diese suchen.
							if(!bDefault)
							{
								// The default language's result replaces the placeholder, and that
								// result is itself the placeholder if the key is missing there as
								// well.
								sRes = getString(StringId, c_sDefLanguage, true);

							}
						}
					}
				} 
				catch 
				{
				}

				// If an exception escapes before sRes is set, sRes is still null here and this
				// call throws.
				return sRes.ToString();																		
			}
		}		
	}
}
