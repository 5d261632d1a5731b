/** @file clsSDKOCPrintBO.cs
	This file contains the implementation of the class clsSDKOCPrintBO
*/
using System;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Management;
using System.Windows.Forms;
using System.Xml;


namespace SDKOCPrintGUI.Classes 
{
	[ComVisible(false)]
	public class clsSDKOCPrintBO : SDKOCPRINTTYPELIBLib.ISDKOCPrintModuleCallback
	{
		//delegate for private parallel function
		private delegate void delGetModuleData(int index);
		//define delegates for GUI notification function
		public delegate bool	delIsPrinting();
		/// <summary>
		/// Raised once the scan has no module left to start; both the completion handler and the
		/// error handler of the asynchronizer can raise it.
		/// </summary>
		public delegate void	delOnScanCompleted ();
		public delegate void	delOnPrintCompleted ();
		public delegate void	delOnCreateTree ();
		/// <summary>
		/// Polled by OnPrintCatalogChanged together with delIsPrinting each time a module reports a
		/// changed catalog.
		/// </summary>
		public delegate bool	delOnCreateTreeFinish ();
		/// <summary>
		/// The handler is called on a thread-pool thread, after SetNodeStatus has already written
		/// the new status into the stored catalog XML.
		/// </summary>
		public delegate void	delOnUpdateTreeNodeStatus(	string strModuleId,
															SDKOCPRINTTYPELIBLib.enumModuleStatus eModuleStatus);
																
		/// <summary>
		/// The handler receives the XML string that ChangePrintCatalogEntry stored. For a
		/// PrintCatalog the id can be the catalog's first entry id rather than the id the module
		/// reported.
		/// </summary>
		public delegate void	delOnUpdateTreeNode(	string strModuleId,
														string XMLEntry);

		public delegate void	delOnModuleProgress(	string sModuleID,
														int iPos, 
														string sMessage);
		
		public delegate void	delOnError(string sMessage);
		
		/// <summary>
		/// Whatever the handler answers is returned unchanged to the module through OnUserMessage.
		/// </summary>
		public delegate SDKOCPRINTTYPELIBLib.enumSDKMessageBoxButton delOnUserMessage(
													string bstrModuleID, 
													string bstrErrorMessage,
													SDKOCPRINTTYPELIBLib.enumSDKMessageBoxTypes SDKMessageBoxType,
													SDKOCPRINTTYPELIBLib.enumSDKMessageBoxButtonGroup SDKMessageBoxButtons,
													SDKOCPRINTTYPELIBLib.enumSDKMessageBoxButton SDKMessageBoxDefaultButton);
		
		/// <summary>
		/// During the second scan pass this receives m_iCurrIndex, which is the finished module's
		/// index plus one. Returning false makes m_Async_OnExecutionCompleted sleep a second and
		/// ask again, so the next module waits until it returns true.
		/// </summary>
		public delegate bool delOnTreeUpdateFinish(int iModuleID);
		public delegate void delOnSetTreeNodeToError();

		/// <summary>
		/// Embedded resource name of the catalog template that GetXmlErrorString fills in for a
		/// module whose catalog could not be read.
		/// </summary>
		public const string c_sXmlTemplateRoot =	@"SDKOCPrintGUI.Resources.XMLPrintCatalogTemplateRoot.xml.tpl";
		//values for timer settings in milliseconds
		private const int	c_MonitorTime			= 200;
		private const int	c_MonitorTimeOut		= 120000;
		/// <summary>
		/// Catalog XML strings, appended by getModuleInfo in scan order during the first pass.
		/// GetModuleInterface and GetModulesTree read m_Modules at the same index as the catalog
		/// they matched, so the two lists are expected to line up index for index.
		/// </summary>
		private clsModulesData m_ModulesXmlData = null;
		//define delegates for GUI notification function
		private	delOnScanCompleted m_OnScanCompleted = null;

		private delOnCreateTree m_OnCreateTree = null;
		// update treeNode
		private delOnUpdateTreeNodeStatus m_OnUpdateTreeNodeStatus = null;
		private delOnUpdateTreeNode m_OnUpdateTreeNode = null;
		// process bar event
		private delOnModuleProgress m_OnPrintModuleProgress = null;
		// error event
		private delOnError m_OnModuleError = null;
		// notifivcation tru Messagebox
		private delOnUserMessage m_OnModuleUserMessage = null;
		// notification if Printing is running
		private delIsPrinting m_IsPrinting = null;
		// notification if OnCreateTree complete has done
		private delOnCreateTreeFinish m_OnCreateTreeFinish = null;
		//notification if Treecreation done
		private delOnTreeUpdateFinish m_OnTreeUpdateFinish = null;
		//notification if there was an error on the module
		private delOnSetTreeNodeToError m_OnSetTreeNodeToError = null;
		/// <summary>
		/// Module objects taken from ScanAllPrintModules, plus sub-modules appended by
		/// SearchPrintableSubmodules. m_Modules_ID holds the id for each of them at the same index.
		/// </summary>
		private System.Collections.ArrayList m_Modules=null;
		private System.Collections.ArrayList m_Modules_ID=null;
		/// <summary>
		/// Pending catalog changes, each stored as object[] { moduleId } and guarded by
		/// m_CatalogChangeLock. PrintCatalogChanged or RefreshPrintCatalogChanges drain it.
		/// StopInitialization sets it to null, and both the producer and the worker check for that.
		/// </summary>
		private System.Collections.ArrayList m_CatalogChangeRequest = null;
		/// <summary>
		/// While this is false, getModuleInfo notifies each module it reaches. It turns true at the
		/// last index and is reset between the passes, so the second pass notifies every module
		/// again.
		/// </summary>
		private bool	m_bInitializeFirstTime= false;
		/// <summary>
		/// Enumerator over m_Modules that drives the scan. Its position, not m_iCurrIndex, decides
		/// when a pass ends.
		/// </summary>
		private	System.Collections.IEnumerator m_enumModules=null;
		private AsynchronizerLibrary.ctrlAsynchronizer m_Async = null;
		private bool m_bScanCompleted = false;
		/// <summary>
		/// False during the first pass, which collects the catalogs. True during the second pass,
		/// which hands this object to each module as its callback.
		/// </summary>
		private bool m_bPreInitCompleted = false;
		private	delGetModuleData m_AsyncWorkArea = null;
		/// <summary>
		/// Index handed to the next module that is started. It is incremented right after being
		/// passed, so during a completion it equals the number of modules started so far in the
		/// current pass.
		/// </summary>
		private int m_iCurrIndex = 0;

		/// <summary>
		/// True while no PrintCatalogChanged worker is running. OnPrintCatalogChanged starts a
		/// worker only when it reads true here.
		/// </summary>
		private bool m_bOnPrintCatalogChangedFinished = true;
		private bool m_bOnPrintCatalogChanged = false;
		/// <summary>
		/// Queue lock and flag lock. The flag lock is taken either alone or inside the queue lock,
		/// never the other way round.
		/// </summary>
		private readonly object m_CatalogChangeLock = new object();
		private readonly object m_CatalogChangedFinishedLock = new object();

		//We also need a reference on the Printingmanager
		public clsPrintManager m_PrintManager = null;

		public clsSDKOCPrintBO(AsynchronizerLibrary.ctrlAsynchronizer Async)
		{
			m_Async=Async;
			m_bInitializeFirstTime=false;
			m_Modules = new System.Collections.ArrayList();
			m_Modules_ID = new System.Collections.ArrayList();
			// Without an asynchronizer no handler is attached, and startGetNextModuleInfo never
			// starts a module, so ScanAllPrintModules then returns false.
			if (m_Async!=null)
			{
				// These three handlers drive the scan. A completion or an error starts the next
				// module, and execution-finished requests the tree while the first pass flag is
				// still false.
				m_Async.OnExecutionCompleted+=new AsynchronizerLibrary.ctrlAsynchronizer.OnExecutionCompletedEventHandler(m_Async_OnExecutionCompleted);
				m_Async.OnError+=new AsynchronizerLibrary.ctrlAsynchronizer.OnErrorEventHandler(m_Async_OnError);
				m_Async.OnExecutionFinished+=new AsynchronizerLibrary.ctrlAsynchronizer.OnExecutionFinishedEventHandler(m_Async_OnExecutionFinished);
			}

			m_ModulesXmlData = new clsModulesData();
			m_PrintManager = new clsPrintManager();
			m_CatalogChangeRequest = new System.Collections.ArrayList();
		}

		public void Dispose()
		{
			// Nothing is released here. The lists, the asynchronizer and the print manager are
			// torn down by StopInitialization.
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| Dispose Begin");
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| Dispose End");
			GC.Collect(3);
		}

		#region Asynchronizer Events
		/// <summary>
		/// Gets called when current module has returned self initialisation information.
		/// </summary>
		private  void m_Async_OnExecutionCompleted(object oState)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| m_Async_OnExecutionCompleted::Begin");
			try
			{
				// In the second pass the next module is held back until the tree handler reports
				// the update for m_iCurrIndex as done. The last completion of the first pass still
				// sees false here, because startGetNextModuleInfo below is what switches the flag.
				if (m_bPreInitCompleted == true)
				{
					bool bReady = false;

					if (m_OnTreeUpdateFinish != null)
					{
						bReady = m_OnTreeUpdateFinish(m_iCurrIndex);
					}
					// Polls once a second with no time limit. If the handler is unsubscribed while
					// waiting, the loop ends on the next round.
					while (bReady == false)
					{
						Thread.Sleep(1000);
						if (m_OnTreeUpdateFinish != null)
						{
							bReady = m_OnTreeUpdateFinish(m_iCurrIndex);
						}
						else
						{
							bReady = true;
						}
					}
				}
			}
			catch (Exception e5)
			{
				// A failing tree handler is only logged; the scan still moves on to the next
				// module below.
				Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| m_Async_OnExecutionCompleted.Exception =" + e5.Message);
			}

			//Start Async function for next module if scan is not finished.
			if (startGetNextModuleInfo() == false) 
			{	
				// Reached when the second pass has no module left. With two modules this is the
				// fourth completion, after calls for indexes 0, 1, 0 and 1.
				m_bScanCompleted = true;
				//call last cleanup-function
				if (m_OnScanCompleted != null) 
				{
					//Pass call to calling class.
					m_OnScanCompleted();
				}
			}

			//make tell GC to cleanup this object.All works are done.
			if (m_bScanCompleted == true) 
			{
				// Dropping the work delegate makes any later startGetNextModuleInfo call return
				// false without touching the enumerator.
				m_AsyncWorkArea = null;
			}

			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| m_Async_OnExecutionCompleted::End");
		}

		/// <summary>
		/// An asynchronizer error is reported, and the scan still advances to the next module.
		/// </summary>
		private  void m_Async_OnError(string oMsg)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| m_Async_OnError::Begin");
			try
			{
				// An error is treated like a completion for the scan, but without waiting on the
				// tree handler, so one failing module does not stop the modules after it.
				m_PrintManager.ReportError("Asynchronizer error:" + oMsg);
				//Start Async function for next module if scan is not finished.
				if (startGetNextModuleInfo() == false) 
				{	
					m_bScanCompleted = true;
					//call last cleanup-function
					if (m_OnScanCompleted != null) 
					{
						//Pass call to calling class.
						m_OnScanCompleted();
					}
				}
			}
			catch (Exception e4)
			{
				Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| m_Async_OnError.Exception =" + e4.Message);
			}
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| m_Async_OnError::End");
		}


		/// <summary>
		/// Gets called when INIT-Phase is complete and we create the tree
		/// </summary>
		private  void m_Async_OnExecutionFinished(Object oResult, object oState)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| m_Async_OnExecutionFinished::Begin");
			try
			{
				// Acts only while the first pass flag is still false. Once the tree has been
				// requested, the catalog changes that were queued while it was built are replayed.
				// Both steps are skipped when nobody subscribed to OnCreateTree.
				if (m_bPreInitCompleted == false) 
				{
					if (m_OnCreateTree != null) 
					{
						m_OnCreateTree();
						RefreshPrintCatalogChanges();
					}
				}
			}
			catch (Exception e3)
			{
				Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| m_Async_OnExecutionFinished.Exception =" + e3.Message);
			}
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| m_Async_OnExecutionFinished::End");
		}

		#endregion

		#region private functions
		private string GetXmlErrorString(string ModuleID)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| GetXmlErrorString::Begin");
			// Every placeholder of the template gets a fixed value. The result is an entry that is
			// disabled, not printable and in StatusError, with the module id as its description,
			// so the tree shows which module failed.
			string sValue = clsXml.LoadTextResource(c_sXmlTemplateRoot);
			sValue = sValue.Replace("{&PrintCatalogEntry}",	"");
			sValue = sValue.Replace("{&enabled}",			"false");
			sValue = sValue.Replace("{&description}",		ModuleID);
			sValue = sValue.Replace("{&name}",				"");
			sValue = sValue.Replace("{&selectedDefault}",	"false");
			sValue = sValue.Replace("{&selectedForPrinting}","false");
			sValue = sValue.Replace("{&isPrintable}",		"false");
			sValue = sValue.Replace("{&externalPrintEngine}","");
			sValue = sValue.Replace("{&ocxProgID}",			"");
			sValue = sValue.Replace("{&orientation}",		"portrait");
			sValue = sValue.Replace("{&colorPrint}",		"false");
			sValue = sValue.Replace("{&moduleData}",		"");
			sValue = sValue.Replace("{&id}",				"");
			sValue = sValue.Replace("{&displayInterfacePtr}","");
			sValue = sValue.Replace("{&Status}",			"StatusError");
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| GetXmlErrorString::End");
			return sValue;
		}

		private string GetParentIdOfCatalogEntry(XmlNode NodeCatalogEntry)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| GetParentIdOfCatalogEntry::Begin");

			// Stays empty when the node is null, has another name, or is a PrintCatalog without an
			// id attribute. A PrintCatalog gives its own id, PrintData gives its ModuleData id,
			// and a PrintCatalogEntry gives the ModuleData id inside its first child.
			string sValue = "";
			
			if (NodeCatalogEntry != null)
			{
				if (NodeCatalogEntry.Name == "PrintCatalog")
				{
					//In this case the node is the PrintCatalog entry
					try
					{
						sValue = NodeCatalogEntry.Attributes["id"].Value;
					}
					catch
					{
					}
				}
				else
				{
					//In this case the node is the PrintData entry
					if (NodeCatalogEntry.Name == "PrintData")
					{
						sValue = NodeCatalogEntry["ModuleData"].GetAttribute("id");
					}
					
					//In this case the node is the PrintCatalogEntry entry
					if (NodeCatalogEntry.Name == "PrintCatalogEntry")
					{
						sValue = NodeCatalogEntry.FirstChild["ModuleData"].GetAttribute("id");						
					}
				}
			}
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| GetParentIdOfCatalogEntry::End");
			return sValue;
		}

		private void FreezePrintCatalogEntry(ref XmlNode NodeCatalogEntry)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| FreezePrintCatalogEntry::Begin");
			if (NodeCatalogEntry != null)
			{
				// By default the children of the node itself are walked; a PrintCatalog switches
				// to its entry's children below.
				XmlNodeList xmlList = NodeCatalogEntry.ChildNodes;

				//Check if the root entry is a PrintCatalog. We have to make the ModuleID's different if the
				//entry is a PrintCatalog a PrintCatalogEntry is searched by its PintData entry ID
				if (NodeCatalogEntry.Name == "PrintCatalog")
				{
					//In this case the node is the PrintCatalog entry
					try
					{
						// The catalog id gains the suffix, so "C" becomes "Cfreeze", and the walk
						// moves to the children of the catalog's first child. If the id attribute
						// is missing, the walk stays on the catalog's own children.
						XmlAttribute xmlAttrib = NodeCatalogEntry.Attributes["id"];
						
						xmlAttrib.Value = xmlAttrib.Value + "freeze";
						xmlList = NodeCatalogEntry.FirstChild.ChildNodes;
					}
					catch
					{
					}
				}
				
				// Each PrintData or PrintCatalogEntry child gets "freeze" appended to its
				// ModuleData id, so "M" becomes "Mfreeze" and no longer matches the exact-id
				// lookups used for status and catalog updates. Its status becomes StatusError. A
				// failure leaves that child partly changed and the walk goes on.
				for(int i = 0; i<xmlList.Count; i++)
				{
					XmlNode Child = xmlList.Item(i);
					if (Child != null)
					{
						try
						{
							string sID = "";
							if (Child.Name == "PrintData")
							{
								//In this case we have to make the ModuleData id different to the one that is in the parent XML-File
								sID = Child["ModuleData"].GetAttribute("id");
								Child["ModuleData"].SetAttribute("id", sID + "freeze");
								Child["ModuleStatus"].SetAttribute("Status", "StatusError");
								// For PrintData the flags sit on the entry element that holds it;
								// for a nested PrintCatalogEntry they sit on the child itself.
								Child.ParentNode.Attributes["enabled"].Value = "false";
								Child.ParentNode.Attributes["selectedDefault"].Value = "false";
								Child.ParentNode.Attributes["isPrintable"].Value = "false";
							}
							if (Child.Name == "PrintCatalogEntry")
							{
								//In this case we have to make the ModuleData id different to the one that is in the parent XML-File
								sID = Child.FirstChild["ModuleData"].GetAttribute("id");
								Child.FirstChild["ModuleData"].SetAttribute("id", sID + "freeze");
								Child.FirstChild["ModuleStatus"].SetAttribute("Status", "StatusError");
								Child.Attributes["enabled"].Value = "false";
								Child.Attributes["selectedDefault"].Value = "false";
								Child.Attributes["isPrintable"].Value = "false";
							}
						}
						catch
						{
						}
					}
				}
			}
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| FreezePrintCatalogEntry::End");
		}

		/// <summary>
		/// Synchronized locks this instance, the same lock the other catalog methods and the event
		/// accessors take. Each stored catalog is parsed afresh, so edits to the returned node
		/// leave m_ModulesXmlData unchanged until the XML is written back through
		/// ChangePrintCatalogEntry.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private XmlNode GetCatalogEntry(string strModuleId)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| GetCatalogEntry::Begin strModuleId = " + strModuleId);
			XmlNode xmlValue = null;
			// The search does not stop at a hit, so when several catalogs match, the last one
			// wins. A catalog matches by its PrintCatalog id or by the ModuleData id of any direct
			// entry child.
			for (int i = 0; i < m_ModulesXmlData.Count; i++)
			{
				try
				{
					string sModuleData = m_ModulesXmlData.GetXMLDataAsString(i);
					// Empty strings, which clsModulesData returns for a missing index, are
					// skipped.
					if (sModuleData != "")
					{
						clsXml xmlSDKXml = new clsXml();
						if (xmlSDKXml.LoadValidateXml("SDKOCPrintGUI.Resources.XMLPrintCatalog.xsd", sModuleData, clsXml.enumXmlLoadingType.XmlAsText))
						{
							XmlDocument xmlDoc = clsXml.CreateXmlDoc(xmlSDKXml.ResourceXmlFile);
							if (xmlDoc != null)
							{
								XmlNodeList xmlList = xmlDoc.DocumentElement.ChildNodes;
								if (xmlDoc.DocumentElement.Name == "PrintCatalog")
								{
									//In this case the node is the PrintCatalog entry
									xmlList = xmlDoc.DocumentElement.FirstChild.ChildNodes;
									try
									{
								
										string sModule = xmlDoc.DocumentElement.GetAttribute("id");
										if (strModuleId == sModule)
										{
											// The whole catalog root is returned, not the matching
											// child, so the caller gets everything stored for that
											// module.
											xmlValue = xmlDoc.DocumentElement;
										}
									}
									catch
									{
									}
								}

								for(int j = 0; j<xmlList.Count; j++)
								{
									XmlNode Child = xmlList.Item(j);
									if (Child != null)
									{
										try
										{
											string sModule = "";
											if (Child.Name == "PrintData")
											{
												sModule = Child["ModuleData"].GetAttribute("id");
											}
											else if (Child.Name == "PrintCatalogEntry")
											{
												sModule = Child.FirstChild["ModuleData"].GetAttribute("id");
											}
											if (strModuleId == sModule)
											{
												xmlValue = xmlDoc.DocumentElement;
											}
										}
										catch
										{
										}
									}
								}
							}
						}
					}
				}
				catch(Exception ex)
				{
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| GetCatalogEntry.Exception = " + ex.Message);
				}
			}
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| GetCatalogEntry::End");
			return xmlValue;
		}

		/// <summary>
		/// Replaces the stored catalog matching strModuleId with XMLString and returns XMLString.
		/// It returns "" when XMLString is empty, fails validation, matches nothing, or equals the
		/// stored text. On a PrintCatalog match, strModuleId is rewritten to the first entry's id.
		/// For example, a call with catalog id "C" whose entry holds "M" leaves "M" for the tree
		/// update.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private string ChangePrintCatalogEntry(ref string strModuleId, string XMLString)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ChangePrintCatalogEntry::Begin strModuleId = " + strModuleId);
			clsXml xmlNewXml = new clsXml();
			clsXml xmlSDKXml = new clsXml();
			string XMLCatalogString = "";
			try
			{
				if (XMLString != "")
				{
					// The new XML is only validated here; matching is done against the stored
					// catalogs, not against the new text.
					if (xmlNewXml.LoadValidateXml("SDKOCPrintGUI.Resources.XMLPrintCatalog.xsd", XMLString, clsXml.enumXmlLoadingType.XmlAsText))
					{
						Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ChangePrintCatalogEntry LoadValidateXml  = ***** Succeeded *****");
                        for (int i = 0; i < m_ModulesXmlData.Count; i++)
						{
							XmlNode root=null;
							string strRootID="";
							string sModuleID = "";
							try
							{
								string sModuleData = m_ModulesXmlData.GetXMLDataAsString(i);
								if (sModuleData != "")
								{
									if (xmlSDKXml.LoadValidateXml("SDKOCPrintGUI.Resources.XMLPrintCatalog.xsd", sModuleData, clsXml.enumXmlLoadingType.XmlAsText))
									{
										XmlDocument xmlDoc = clsXml.CreateXmlDoc(xmlSDKXml.ResourceXmlFile);
										if (xmlDoc != null)
										{
											root = xmlDoc.DocumentElement;

											XmlNodeList xmlList = root.ChildNodes;

											//Check if the root entry is a PrintCatalog. We have to make the ModuleID's different if the
											//entry is a PrintCatalog a PrintCatalogEntry is searched by its PintData entry ID
											if (root.Name == "PrintCatalog")
											{
												//In this case the node is the PrintCatalog entry
												xmlList = root.FirstChild.ChildNodes;									
												try
												{
													sModuleID = root.Attributes["id"].Value;
												}
												catch(Exception roote4)
												{
													Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ChangePrintCatalogEntry  root.Attributes[id] Exception= " + roote4.Message);
												}
											}
				
											for(int j = 0; j<xmlList.Count; j++)
											{
												XmlNode Child = xmlList.Item(j);
												if (Child != null)
												{
													string sModule = string.Empty;
													try
													{
														if (Child.Name == "PrintData")
														{
															sModule = Child["ModuleData"].GetAttribute("id");														
														}
														else if (Child.Name == "PrintCatalogEntry")
														{
															sModule = Child.FirstChild["ModuleData"].GetAttribute("id");
														}

														// When the caller passed the catalog id,
														// root.ParentNode is the XmlDocument, whose
														// PrintCatalog child is the root itself. sModule
														// therefore takes the catalog id and matches below,
														// and strRootID is read from the catalog's first
														// entry.
														if (root.Name == "PrintCatalog")
														{
															if (strModuleId == sModuleID)
															{
																XmlNode rootparent = root.ParentNode;
																if (rootparent != null)
																{
																	XmlNode rootfirstChild = root.FirstChild;

																	if (rootfirstChild != null)
																	{
																		if (rootfirstChild.Name == "PrintData")
																		{
																			strRootID = rootfirstChild["ModuleData"].GetAttribute("id");														
																		}
																		else if (rootfirstChild.Name == "PrintCatalogEntry")
																		{
																			strRootID = rootfirstChild.FirstChild["ModuleData"].GetAttribute("id");
																		}
																	}
																	XmlElement cat = rootparent["PrintCatalog"];
																	if (cat != null)
																	{
																		sModule = cat.GetAttribute("id");
																	}
																}
															}
														}
														
														if (strModuleId == sModule)
														{
															string strXMLCatalogEntry = m_ModulesXmlData.GetXMLDataAsString(i);
															// Once replaced, later children of the same catalog
															// find the stored string equal to XMLString and
															// leave it alone, so each catalog is replaced at
															// most once per call.
															if (strXMLCatalogEntry != XMLString)
															{
																Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ChangePrintCatalogEntry\t old XmlData != new XMLString");
																// RemoveAt and Insert are separate locked calls; the
																// methods that read or rewrite the stored catalogs
																// are synchronized, so none sees the list one element
																// short between them.
																m_ModulesXmlData.RemoveAt(i);
																m_ModulesXmlData.Insert(i,XMLString);
																XMLCatalogString = XMLString;
																// Only a PrintCatalog match fills strRootID; for a
																// plain entry the caller's id stays as it was.
																if (strRootID != "")
																{
																	strModuleId = strRootID;
																}
															}
															else
															{
																Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ChangePrintCatalogEntry\t old XmlData == new XMLString");
															}
														}
													}
													catch
													{
													}
												}
											}
										}
										else
										{
											Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ChangePrintCatalogEntry::CreateXmlDoc  ***** Failed *****");
										}
									}
								}
							}
							catch(Exception eret1)
							{
								m_PrintManager.ReportError(LocHelper.GetString("Error.XmlEmpty") + "\n" +  eret1.Message);
								Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ChangePrintCatalogEntry::Exception = " + eret1.Message);
							}
						}
						xmlSDKXml.Destroy();
						xmlSDKXml = null;
						xmlNewXml.Destroy();
						xmlNewXml=null;
					}
					else
					{
						Logging.LogHelper.AddLog("..SDKOCPrintGUI \t| clsSDKOCPrintBO.ChangePrintCatalogEntry\t LoadValidateXml  = ***** Failed *****");
					}
				}
				else
				{
					Logging.LogHelper.AddLog("..SDKOCPrintGUI \t| clsSDKOCPrintBO.ChangePrintCatalogEntry\t XMLString is empty");
				}
			}
			catch{}// the caller will see if XMLCatalogString is "" and he will send the XML as it is.
			return XMLCatalogString;
		}

		/// <summary>
		/// Returns the module object whose stored catalog matches, taken from m_Modules at that
		/// catalog's index, or null. A direct entry child matches by its ModuleData id. Otherwise
		/// the PrintCatalog id is tried, which a plain PrintCatalogEntry root does not have. The
		/// last match wins, and an error in one catalog only skips that catalog.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private SDKOCPRINTTYPELIBLib.ISDKOCModulePrint GetModuleInterface(string strModuleId)
		{
			SDKOCPRINTTYPELIBLib.ISDKOCModulePrint RefModule = null;
			XmlDocument xmlDoc=null;
			clsXml xmlSDKXml = new clsXml();
			string strXMLCatalogEntry = "";
			for (int i = 0; i < m_ModulesXmlData.Count; i++)
			{
				XmlNode root=null;
				try
				{
					strXMLCatalogEntry = m_ModulesXmlData.GetXMLDataAsString(i);
					if (strXMLCatalogEntry != "")
					{
						if (xmlSDKXml.LoadValidateXml("SDKOCPrintGUI.Resources.XMLPrintCatalog.xsd", strXMLCatalogEntry, clsXml.enumXmlLoadingType.XmlAsText))
						{
							xmlDoc = clsXml.CreateXmlDoc(xmlSDKXml.ResourceXmlFile);
							root = xmlDoc.DocumentElement;

							XmlNodeList xmlList = root.ChildNodes;

							//Check if the root entry is a PrintCatalog. We have to make the ModuleID's different if the
							//entry is a PrintCatalog a PrintCatalogEntry is searched by its PintData entry ID
							if (root.Name == "PrintCatalog")
							{
								//In this case the node is the PrintCatalog entry
								xmlList = root.FirstChild.ChildNodes;
							}
				
							for(int j = 0; j<xmlList.Count; j++)
							{
								XmlNode Child = xmlList[j];
								if (Child != null)
								{
									try
									{
										string sModuleID = "";
										if (Child.Name == "PrintData")
										{
											sModuleID = Child["ModuleData"].GetAttribute("id");
										}
										else if (Child.Name == "PrintCatalogEntry")
										{
											sModuleID = Child.FirstChild["ModuleData"].GetAttribute("id");
										}
										
										if (strModuleId == sModuleID)
										{
											// Relies on m_Modules and m_ModulesXmlData lining up
											// by index. A failed cast or a missing index drops
											// into the empty catch and keeps the earlier result.
											RefModule = (SDKOCPRINTTYPELIBLib.ISDKOCModulePrint)m_Modules[i];
										}
										else
										{
											XmlNode rootparent = root.ParentNode;
											if (rootparent!=null)
											{
												XmlElement cat = rootparent["PrintCatalog"];
												if (cat!=null)
												{
													string id = cat.GetAttribute("id");
													if (id == strModuleId)
													{
														RefModule = (SDKOCPRINTTYPELIBLib.ISDKOCModulePrint)m_Modules[i];
													}
												}
											}
										}
									}
									catch{}
								}
							}
						}
					}
				}
				catch{}
			}
			return RefModule;
		}

		/// <summary>
		/// Writes the new status into every stored catalog entry whose id matches, and synchronises
		/// the catalog. Each successfully parsed catalog is written back to the same index, even
		/// when nothing in it matched. Synchronized, like the other methods that read or rewrite
		/// the stored catalogs, so concurrent callbacks do not overwrite each other's updates.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void SetNodeStatus(string strModuleId, SDKOCPRINTTYPELIBLib.enumModuleStatus eModuleStatus)
		{
			Logging.LogHelper.AddLog("..SDKOCPrintGUI \t| clsSDKOCPrintBO.SetNodeStatus::Begin");
			clsXml xmlSDKXml = new clsXml();
			string strTestXMLCatalogEntry;
			XmlDocument xmlDoc=null;//original XMLCatalogEntry for a module
			
			Logging.LogHelper.AddLog("..SDKOCPrintGUI \t| clsSDKOCPrintBO.SetNodeStatus m_ModulesXmlData.Count = " + m_ModulesXmlData.Count.ToString());

			for (int i= 0; i < m_ModulesXmlData.Count; i++)
			{
				Logging.LogHelper.AddLog("..SDKOCPrintGUI \t| clsSDKOCPrintBO.SetNodeStatus m_ModulesXmlData = " + i.ToString());
				XmlNode root=null;
				// Reset for each catalog, so a catalog that fails to parse is not overwritten
				// below with the previous catalog's XML.
				xmlDoc=null;
				try
				{
					strTestXMLCatalogEntry = m_ModulesXmlData.GetXMLDataAsString(i);
					if (strTestXMLCatalogEntry != "")
					{
						Logging.LogHelper.AddLog("..SDKOCPrintGUI \t| clsSDKOCPrintBO.SetNodeStatus xmlCatalogEntry = " + strTestXMLCatalogEntry);
						if (xmlSDKXml.LoadValidateXml("SDKOCPrintGUI.Resources.XMLPrintCatalog.xsd", strTestXMLCatalogEntry, clsXml.enumXmlLoadingType.XmlAsText))
						{
							xmlDoc = clsXml.CreateXmlDoc(xmlSDKXml.ResourceXmlFile);
							
							if (xmlDoc != null)
							{
								root = xmlDoc.DocumentElement;

								// The direct children of the catalog's entry are checked; a
								// PrintCatalog root holds that entry as its first child.
								XmlNode entry = root;
								if (root.Name == "PrintCatalog")
								{
									entry = root.FirstChild;
								}
								XmlNodeList xmlList = entry.ChildNodes;
								for(int j = 0; j<xmlList.Count; j++)
								{
									XmlNode Child = xmlList.Item(j);
									if (Child != null)
									{
										try
										{
											// The status is converted to Data.EnumStatusType by
											// value, both for the name written here and for the
											// cast passed to SynchPrintCtalogEntry, so the two
											// enumerations must line up value for value.
											string strStatusName = System.Enum.GetName(typeof(Data.EnumStatusType),eModuleStatus);
											string strChildId = "";
											if (Child.Name == "PrintData")
											{
												strChildId = Child["ModuleData"].GetAttribute("id");
												if (strModuleId == strChildId)
												{
													Logging.LogHelper.AddLog("..SDKOCPrintGUI \t| clsSDKOCPrintBO.SetNodeStatus " + strModuleId + " == " + strChildId);
													//Set the staus into the XmlString
													Child["ModuleStatus"].SetAttribute("Status", strStatusName);
													// The enclosing entry is passed rather than the
													// child, so synchronisation covers the whole entry
													// the matching child belongs to.
													xmlSDKXml.SynchPrintCtalogEntry((Data.EnumStatusType)eModuleStatus, ref entry);
												}
											}
											else if (Child.Name == "PrintCatalogEntry")
											{
												strChildId = Child.FirstChild["ModuleData"].GetAttribute("id");
												if (strModuleId == strChildId)
												{
													Logging.LogHelper.AddLog("..SDKOCPrintGUI \t| clsSDKOCPrintBO.SetNodeStatus " + strModuleId + " == " + strChildId);
													//Set the staus into the XmlString
													Child.FirstChild["ModuleStatus"].SetAttribute("Status", strStatusName);
													xmlSDKXml.SynchPrintCtalogEntry((Data.EnumStatusType)eModuleStatus, ref entry);
												}
											}
										}
										catch(Exception ex)
										{
											Logging.LogHelper.AddLog("..SDKOCPrintGUI \t| clsSDKOCPrintBO.SetNodeStatus Exception = " + ex.Message);
										}
									}
								}
							}
							else
							{
								Logging.LogHelper.AddLog("..SDKOCPrintGUI \t| clsSDKOCPrintBO.SetNodeStatus CreateXmlDoc  ******* failed *******");
							}
						}
						else
						{
							Logging.LogHelper.AddLog("..SDKOCPrintGUI \t| clsSDKOCPrintBO.SetNodeStatus LoadValidateXml  ******* failed *******");
						}
					}
				}
				catch(Exception eret5)
				{
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| SetNodeStatus::Exception = " + eret5.Message);
				}

				// The root's XML is written back rather than the entry's, so a PrintCatalog
				// wrapper and its id survive the rewrite.
				if (xmlDoc != null)
				{
					try
					{
						m_ModulesXmlData.RemoveAt(i);
						m_ModulesXmlData.Insert(i,root.OuterXml);
					}
					catch(Exception eret7)
					{
						Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| SetNodeStatus::Exception = " + eret7.Message);
					}
				}
			}
			xmlSDKXml.Destroy();
			xmlSDKXml=null;
		}


		/// <summary>
		/// Method thats gets called from within parallel running method getModuleInfo.
		/// </summary>
		private void getModuleInfo(int index)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| getModuleInfo::Begin = " + index.ToString());
			SDKOCPRINTTYPELIBLib.ISDKOCModulePrint ptrModulePrint=null;
			//Notify all modules to return  self init info.
			try
			{
				// The cast fails when the object lacks the print interface. The failure is then
				// reported through the print manager, and nothing is stored for this index.
				ptrModulePrint=(SDKOCPRINTTYPELIBLib.ISDKOCModulePrint)m_Modules[index];
				Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| getModuleInfo::ptrModulePrint = " + ptrModulePrint.ToString());
			}
			catch{}
			if(ptrModulePrint!=null)
			{
				try
				{
					// First pass: one string is appended for the module. It is the module's
					// catalog, or an error entry built from its id in m_Modules_ID when Notify or
					// GetPrintCatalog throws.
					if (m_bPreInitCompleted == false)
					{
						string strTestXMLCatalogEntry = "";
						if (m_bInitializeFirstTime == false)
						{
							try
							{
								ptrModulePrint.Notify(SDKOCPRINTTYPELIBLib.enumNotifyType.MONITOR_THE_EVTENIA_REGISTRY ,null);
							}
							catch(Exception eret9)
							{
								strTestXMLCatalogEntry = GetXmlErrorString((string)m_Modules_ID[index]);
								Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| getModuleInfo.Exception.ptrModulePrint.Notify = " + eret9.Message  + "\n" );
							}
							Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| getModuleInfo Init for Module = " + index.ToString());
							// Comparing with index + 1 detects the last module. With three modules
							// the flag turns true at index 2, after all three were notified.
							if (m_Modules.Count == (index + 1))
							{
								m_bInitializeFirstTime = true;
							}
						}

						try
						{
							// A failed Notify has already produced the error entry, so the catalog
							// is not requested from that module.
							if (strTestXMLCatalogEntry == "")
							{
								// The scan passes an empty id; PrintCatalogChanged later passes
								// the id the module reported as changed.
								ptrModulePrint.GetPrintCatalog("", ref strTestXMLCatalogEntry);
							}
							Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| getModuleInfo GetPrintCatalog \n" + strTestXMLCatalogEntry.ToString() + "\n");
						}
						catch(Exception eret11)
						{
							strTestXMLCatalogEntry = GetXmlErrorString((string)m_Modules_ID[index]);
							Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| getModuleInfo Catch GetPrintCatalog " + eret11.ToString() + "\n" );
						}
						m_ModulesXmlData.Add(strTestXMLCatalogEntry);
					}
					else
					{
						// Second pass: this object goes to the module with CALLBACK_POINTER, and
						// the methods in the client notifications region are the entry points of
						// that callback. No catalog is stored in this pass.
						if (m_bInitializeFirstTime == false)
						{
							try
							{
								ptrModulePrint.Notify(SDKOCPRINTTYPELIBLib.enumNotifyType.CALLBACK_POINTER ,this);
							}
							catch (Exception eret12)
							{
								Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| getModuleInfo.Exception = " + eret12.Message );
							}
							Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| getModuleInfo Init for Module = " + index.ToString());
							if (m_Modules.Count == (index + 1))
							{
								m_bInitializeFirstTime = true;
							}
						}
					}
				}
				catch
				{
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| getModuleInfo Error by getting module: " + index.ToString() + "\n\n");
				}
			}
			else
			{
				m_PrintManager.ReportError(LocHelper.GetString("Error.ISDKOCModulePrint"));
			}
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| getModuleInfo::End");
		}

		/// <summary>
		/// This method is called from within m_Async_OnExecutionCompleted asynchronously.
		/// If the return value is false then we are ready and we can create the XML-Tree.
		/// <returns>false no more modules avialable otherwise if there are more modules the return-value is true</returns>
		/// </summary>
		private bool startGetNextModuleInfo()
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| startGetNextModuleInfo::Begin");
			bool bStarted = false;
			// Returns false at once after StopInitialization or after the scan ended, because the
			// work delegate is null then.
			if ( (m_Async != null) && (m_AsyncWorkArea != null) )
			{
				bool bNext = false;
				try
				{
					// MoveNext throws when m_Modules changed after the enumerator was taken, for
					// example when StopInitialization cleared it. The scan then reports that no
					// module was started.
					bNext = m_enumModules.MoveNext();
				}
				catch(Exception exc3)
				{
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| startGetNextModuleInfo.Exception = " + exc3.Message);
					return bStarted;
				}
				if(bNext)
				{
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| startGetNextModuleInfo -> if m_enumModules.MoveNext()");
					object[] oArg = new  object[1];
					// The index is taken before the increment: the first start of a pass passes 0
					// and leaves m_iCurrIndex at 1.
					oArg[0] = m_iCurrIndex;
					m_iCurrIndex = m_iCurrIndex + 1;
					// The caller receives StartAsyncMethod's result. The completion or error event
					// that follows calls this method again for the next module.
					bStarted = m_Async.StartAsyncMethod(m_AsyncWorkArea, oArg, null,  "ScanAllPrintModules");
				}
				else
				{
					//If we are starting the GetModulesInfo-sequence we have to check if 
					//all modules are initialized (not called in LastCleanUp)
					if ( ( m_bPreInitCompleted == false))
					{
						// End of the first pass only. The flags switch to the second pass, index
						// and enumerator are rewound, and the recursion starts the first module
						// again. With no modules at all, the recursion also finds nothing and
						// false returns without any asynchronous call.
						m_bInitializeFirstTime = false;
						m_bPreInitCompleted = true;
						// Strictly for printing calls, we are going for the Catalog Initialisation once again and then re starting the enumeration
						m_iCurrIndex = 0;
						m_enumModules.Reset();
						bStarted = startGetNextModuleInfo();
					}
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| startGetNextModuleInfo -> else m_enumModules.MoveNext()");
				}
			}
			else
			{
				if (m_Async == null)
				{
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| startGetNextModuleInfo ->m_Async == null");
				}
				if (m_AsyncWorkArea == null)
				{
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| startGetNextModuleInfo ->m_AsyncWorkArea == null");
				}
			}
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| startGetNextModuleInfo::End");
			return bStarted;
		}

		private void SetPrintCatalogEntryToError(object argn)
		{
			// The argument is the object[] { id, clearChildren } built by
			// OnSetPrintCatalogEntryToError; this runs on a thread-pool thread.
			object[] arg = (object[])argn;
			string strModuleId   = (string)arg[0];
			bool   clearChildNode   = (bool)arg[1];

			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| SetPrintCatalogEntryToError::Begin ModuleId=" + strModuleId);
			if (strModuleId != "")
			{
				string XMLCatalogEntry = "";
				string parentID = "";
				// Fetches a detached copy of the whole stored catalog that contains the module.
				XmlNode root = GetCatalogEntry(strModuleId);
				if (root != null)
				{
					// The id is read before freezing, because afterwards it carries the suffix and
					// would no longer find the stored catalog that ChangePrintCatalogEntry must
					// replace.
					parentID = GetParentIdOfCatalogEntry(root);
					if (parentID != "")
					{
						FreezePrintCatalogEntry(ref root);
                        // Removes last children until one remains, so only the first child is
                        // kept; for a PrintCatalog this thins its entry, not the catalog element.
                        // An entry holding PrintData first plus two child entries keeps only
                        // PrintData.
                        if (clearChildNode == true)
						{
							if (root.Name == "PrintCatalog")
							{
								while (root.FirstChild.ChildNodes.Count != 1)
								{
									root.FirstChild.RemoveChild(root.FirstChild.LastChild);
								}
							}
							else
							{
								while (root.ChildNodes.Count != 1)
								{
									root.RemoveChild(root.LastChild);
								}
							}
						}
                        // The frozen catalog replaces the stored one under the original id. An
                        // empty result means nothing changed or the frozen XML failed validation,
                        // and the tree is then left alone.
                        XMLCatalogEntry = ChangePrintCatalogEntry(ref parentID, root.OuterXml);
						if (m_OnUpdateTreeNode != null && XMLCatalogEntry.Length != 0)
						{
							m_OnUpdateTreeNode(parentID, XMLCatalogEntry);
						}
						if (m_OnSetTreeNodeToError != null && XMLCatalogEntry.Length != 0)
						{
							m_OnSetTreeNodeToError();
						}
					}
				}
			}
		}
		#endregion

		#region public functions
		/// <summary>
		/// Create tree node of each passed XML-Definition. Fills property and tag of TreeNode.
		/// </summary>
		public TreeNode parceXmlCatalogEntry(	XmlNode XMLCatalogEntry, 
												SDKOCPRINTTYPELIBLib.ISDKOCModulePrint modulePrint)
		{
			TreeNode treeNode = null;
			TreeNode childNode = null;
			clsXMLCatalogEntry parsedEntry = null;
			clsXMLCatalogEntry childEntry = null;
			clsXMLCatalogEntry treeNodeEntry = null;
			// Parses the node into an entry whose description labels the tree node and whose
			// CatalogEntries supply the children.
			parsedEntry = new clsXMLCatalogEntry(XMLCatalogEntry);

			if (parsedEntry != null)
			{
				if (parsedEntry.description != "")
				{
					treeNode = new TreeNode(parsedEntry.description);
				}
				else
				{
					treeNode = new TreeNode(LocHelper.GetString("Label.Unknown"));
				}
				if (treeNode != null)
				{
					//fill tag and property, we have to copy it to get a copy.
					treeNodeEntry = new clsXMLCatalogEntry(ref parsedEntry);
					TreeNode Dummy = new TreeNode("temp");
					
					//pass PrintInterface to fill node tag.
					treeNodeEntry.ModulePrint = modulePrint;
					
					// RefreshXMLDefinition takes a node by ref; a throwaway node is passed so the
					// tree node built here is not handed to it.
					treeNodeEntry.RefreshXMLDefinition(ref Dummy, false);
					//Write fresh created clsXMLCatalogEntry into Tag.
					treeNode.Tag = treeNodeEntry;
					
					// Each child entry is rebuilt from its XMLDefinition and turned into a node
					// recursively with a null module interface, so only top-level tags carry the
					// interface. A child that fails to parse is left out of the tree.
					for (int i=0; i< parsedEntry.CatalogEntries.Count; i++)
					{
						childEntry = (clsXMLCatalogEntry)parsedEntry.CatalogEntries[i];
						if (childEntry != null)
						{
							
							//create tree sub-node
							childNode =null;
							try
							{
								XmlNode CatalogEntry;
								XmlDocument xmlTempDoc = clsXml.CreateXmlDoc(childEntry.XMLDefinition);
								CatalogEntry = clsXml.GetNode("PrintCatalogEntry", xmlTempDoc);
									
								//recursive call for child entries
								childNode = parceXmlCatalogEntry(CatalogEntry, null);
								xmlTempDoc = null;
							}
							catch{}
							if (childNode != null)
							{
								treeNode.Nodes.Add(childNode);
							}
						}
					}
					parsedEntry.Destroy();
				}
			}
			return treeNode;
		}

		public void StopInitialization()
		{
			Logging.LogHelper.AddLog("..ctrlXPOCPrintGUI \t| StopInitialization::Begin");
			try
			{
				// The work delegate is dropped first, so a completion that still arrives stops in
				// startGetNextModuleInfo instead of starting another module.
				if (m_AsyncWorkArea != null)
				{
					m_AsyncWorkArea = null;
				}
				if ( m_Async != null)
				{
					m_Async.StopManager();
					m_Async.ResetManager();
					//unbind events
					m_Async.OnExecutionCompleted -= new AsynchronizerLibrary.ctrlAsynchronizer.OnExecutionCompletedEventHandler(m_Async_OnExecutionCompleted);
					m_Async.OnError -= new AsynchronizerLibrary.ctrlAsynchronizer.OnErrorEventHandler(m_Async_OnError);
					m_Async.OnExecutionFinished -= new AsynchronizerLibrary.ctrlAsynchronizer.OnExecutionFinishedEventHandler(m_Async_OnExecutionFinished);
					m_Async = null;
				}
			}
			catch (Exception e2)
			{
				Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| Dispose m_Async.Exception = " + e2.Message);
			}
			
			// Once the queue is null, OnPrintCatalogChanged no longer queues requests, and a
			// running PrintCatalogChanged worker returns at its next check.
			if(m_CatalogChangeRequest!=null)
			{
				m_CatalogChangeRequest.Clear();
				m_CatalogChangeRequest=null;
			}

			if(m_Modules_ID!=null)
			{
				m_Modules_ID.Clear();
				m_Modules_ID=null;
			}


			if (m_Modules != null) 
			{
				m_Modules.Clear();
				m_Modules = null;
			}
			if (m_PrintManager != null)
			{
				m_PrintManager.Destroy();
				m_PrintManager = null;
			}
			m_OnScanCompleted = null;
			m_OnCreateTree = null;
			m_OnUpdateTreeNodeStatus = null;
			m_OnUpdateTreeNode = null;
			if (m_ModulesXmlData != null)
			{
				m_ModulesXmlData.Dispose();
				m_ModulesXmlData = null;
			}
			Logging.LogHelper.AddLog("..ctrlXPOCPrintGUI \t| StopInitialization::End");
		}

		/// <summary>
		/// Replays the queued change requests through the public callback. Because printing and
		/// tree creation are normally finished by then, each request takes the direct path. The
		/// queue is emptied first, so that path does not find the request already queued and drop
		/// it.
		/// </summary>
		public void RefreshPrintCatalogChanges()
		{
			int i=0;
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| RefreshPrintCatalogChanges::begin m_CatalogChangeRequest = " + m_CatalogChangeRequest.Count.ToString());
			if (m_CatalogChangeRequest != null)
			{
				object[] requests;
				// The snapshot is taken and the queue emptied under one lock, so a request
				// arriving meanwhile lands in the empty queue and starts its own worker.
				lock (m_CatalogChangeLock)
				{
					requests = m_CatalogChangeRequest.ToArray();
					m_CatalogChangeRequest.Clear();
				}
				for (; i<requests.Length ; i++)
				{
					object[] arg = (object[])requests[i];
					string ModuleID = (string)arg[0];
					
					//These calls will be needed /SDKOCPrintGUI got new printdata
					try
					{
						SDKOCPRINTTYPELIBLib.ISDKOCPrintModuleCallback itfCallback = this;

						if (itfCallback != null)
						{
							// Each replayed id goes through the same public entry a module would
							// call, including the printing and tree checks. An exception in one
							// request is dropped and the rest continue.
							itfCallback.OnPrintCatalogChanged(ModuleID);
						}
					}
					catch(Exception)
					{
					}
				}
				Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| RefreshPrintCatalogChanges::End");
			}
		}

		public bool ScanAllPrintModules(ref System.Collections.ArrayList PrintModules)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ScanAllPrintModules::Begin");
			bool bStarted = false;
			// Reset so the completion handler can end this scan again.
			m_bScanCompleted = false;
			if (m_Modules != null)
			{
				Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ScanAllPrintModules::ModulesCounter : " + PrintModules.Count.ToString());
				// Each element is object[] { moduleObject, id }. The elements are appended to what
				// the lists already hold; ClearAllPrintModules empties them.
				for(int i = 0; i < PrintModules.Count; i++)
				{
					object[] arg = (object[])PrintModules[i];
					m_Modules.Add(arg[0]);
					m_Modules_ID.Add((string)arg[1]);					
				}
				// Runs before the enumerator is taken, so that sub-modules appended here are
				// enumerated too, and modules without a print interface are already dropped.
				// It keeps m_Modules_ID index-aligned with m_Modules.
				SearchPrintableSubmodules();
				// The enumerator is taken only after the list is complete. Changing m_Modules
				// during the scan makes MoveNext throw and ends the scan.
				m_enumModules = m_Modules.GetEnumerator();
				if (m_enumModules != null)
				{
	
					//reset enumeration
					m_enumModules.Reset();
					if (m_Modules.Count == 0)
					{
						//no modules found
                        Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ScanAllPrintModules ->m_Modules.Count == 0");
					}

					m_iCurrIndex = 0;

					// Every scan starts with the first pass, which collects the catalogs.
					m_bPreInitCompleted = false;
					//creates the delegate, that will be called asynchronously (it includes a reference to function getModulesInfo, passed to the constructor  of the delegate)
					m_AsyncWorkArea = new delGetModuleData(this.getModuleInfo);
					if (m_AsyncWorkArea == null)
					{
						Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ScanAllPrintModules ->m_AsyncWorkArea == NULL");
					}
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ScanAllPrintModules::startGetModulesInfo");
					//starts gets called for each index[] element of enumerator
					bStarted = startGetNextModuleInfo();
				}
				else
				{
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ScanAllPrintModules -> m_enumModules == null");
				}
			}
			else
			{
				Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ScanAllPrintModules. m_Modules == null");
			}
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| ScanAllPrintModules::end");
			return bStarted;
		}
		
		public void ClearAllPrintModules()
		{
			// The three index-aligned lists are emptied together. Queued catalog changes stay
			// where they are.
			if (m_Modules != null)
			{
				m_Modules.Clear();
			}
			if (m_ModulesXmlData != null)
			{
				m_ModulesXmlData.Clear();
			}
			if (m_Modules_ID != null)
			{
				m_Modules_ID.Clear();
			}
		}

		/// <summary>
		/// Adds submodules to the m_Modules list
		/// </summary>
		public bool SearchPrintableSubmodules()
		{
            //Indizes NEED to be ascending weil enumerator gemacht wird, sonst wird das submodule wieder in die liste eingetragen.
            //Der enumerator enumeriert so lange bis der nachfolger NULL ist.

			int iModuleCount = m_Modules.Count;
			object [] subModArray=null;
			int iModuleIndex=0;
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| SearchPrintableSubmodules::begin");
			// iModuleCount starts at the original size, so sub-modules appended in the loop are
			// not visited for a print-interface check or sub-modules of their own. Modules A and
			// B, with A holding S1 and S2, end as A, B, S1, S2 with ids idA, idB, idA, idA.
			while (iModuleIndex< iModuleCount  && iModuleCount >0)
			{
				SDKTYPELIBLib.ISDKModule2 ptrModule2=null;
				SDKOCPRINTTYPELIBLib.ISDKOCModulePrint ptrModulePrint=null;
				try
				{
					ptrModulePrint=(SDKOCPRINTTYPELIBLib.ISDKOCModulePrint)m_Modules[iModuleIndex];
				}
				catch(Exception eModPrintEx)
				{
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| SearchPrintableSubmodules " + eModPrintEx.Message);
					Logging.LogHelper.AddLog("  |  " + m_Modules[iModuleIndex].ToString());
				}
				try
				{
					ptrModule2=(SDKTYPELIBLib.ISDKModule2)m_Modules[iModuleIndex];
				}
				catch
				{
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| SearchPrintableSubmodules ->catch mod2");
				}
				// A sub-module has no id of its own: it is described by its parent's.
				string strParentID = (string)m_Modules_ID[iModuleIndex];
				// Removing a module without the print interface decrements the count and keeps the
				// index, so the next module shifts into the same slot. Its sub-modules are still
				// appended, using the id read before the removal.
				if(ptrModulePrint==null)
				{
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| SearchPrintableSubmodules ->modPrint == null " );
					//this module has no print interface: remove it and its id from the lists
					m_Modules.RemoveAt(iModuleIndex);
					m_Modules_ID.RemoveAt(iModuleIndex);
					iModuleCount--;
				}else{
					iModuleIndex+=1;
				}
				if(ptrModule2!=null)
				{
					try
					{
						// Adds all submodules to modules list.
						subModArray = (object[])ptrModule2.GetSubModules();
						Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| Found submodules : " + subModArray.GetLength(0).ToString());
						if (subModArray != null)
						{
							for (int submod = subModArray.GetLowerBound(0); submod <= subModArray.GetUpperBound(0); submod++)
							{
								m_Modules.Add(subModArray[submod]);
								m_Modules_ID.Add(strParentID);
							}
						}
						subModArray=null;
					}
					catch
					{
					}
				}
			}
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| SearchPrintableSubmodules::end");
			return true;
		}
				
		/// <summary>
		/// Synchronized, so it does not run while SetNodeStatus or ChangePrintCatalogEntry rewrite
		/// the stored catalogs. One node is appended per stored catalog, with the module from
		/// m_Modules at the same index. Errors are reported per catalog and the loop goes on.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void GetModulesTree(ref TreeNode root)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| GetModulesTree::begin");
			clsXml xmlSDKXml = new clsXml();
			string strXMLCatalogEntry;
			XmlNode xmlTempNode;

			if (root == null)
			{
				// A tagged root is needed so that entries for the catalog can be created on it.
				TreeNode rootCatalog = new TreeNode(LocHelper.GetString("Label.DocumentRoot"));
				// Create tag for root so you can create entries on root for the Catalog
				rootCatalog.Tag = new clsXMLCatalogEntry();
				root = rootCatalog;
			}

			XmlDocument xmlDoc = null;
			for (int i = 0; i < m_ModulesXmlData.Count; i++)
			{
				try
				{
					strXMLCatalogEntry = m_ModulesXmlData.GetXMLDataAsString(i);
					if (strXMLCatalogEntry != "")
					{
						if (xmlSDKXml.LoadValidateXml("SDKOCPrintGUI.Resources.XMLPrintCatalog.xsd", strXMLCatalogEntry, clsXml.enumXmlLoadingType.XmlAsText))
						{
							xmlDoc = clsXml.CreateXmlDoc(xmlSDKXml.ResourceXmlFile);
							// The first PrintCatalogEntry in document order is used, which for a
							// PrintCatalog root is its entry. The prefixed query runs first, and
							// the unprefixed one only when the prefixed query finds nothing.
							xmlTempNode = clsXml.GetNode("//x:PrintCatalogEntry", xmlDoc);
							if (xmlTempNode == null)
							{
								// To Avoid error if no namespace is set
								xmlTempNode = clsXml.GetNode("//PrintCatalogEntry", xmlDoc);
							}
							if (xmlTempNode !=null)
							{
								TreeNode myEntry;
								SDKOCPRINTTYPELIBLib.ISDKOCModulePrint ptrModulePrint=null;
								try
								{
									ptrModulePrint=(SDKOCPRINTTYPELIBLib.ISDKOCModulePrint)m_Modules[i];
								}
								catch{}
								// A missing interface is reported, but the node is still built,
								// just without an interface in its tag.
								if(ptrModulePrint == null)
								{
									m_PrintManager.ReportError(LocHelper.GetString("Error.ISDKOCModulePrint"));
								}
								myEntry = parceXmlCatalogEntry(xmlTempNode,ptrModulePrint);
								if (myEntry != null)
								{
									root.Nodes.Add(myEntry);
								}
							}
							else
							{
								m_PrintManager.ReportError(LocHelper.GetString("Error.XmlEmpty"));
							}
						}
						else
						{ //failure validate xml
							m_PrintManager.ReportError(LocHelper.GetString("Error.XmlValidate") + "\n" + xmlSDKXml.ValidationResult);
						}
					}
					else
					{
						m_PrintManager.ReportError(LocHelper.GetString("Error.XmlEmpty"));
					}
				}
				catch(Exception eret7)
				{
					m_PrintManager.ReportError(LocHelper.GetString("Error.XmlEmpty") + "\n" + eret7.Message);
				}
			}
			xmlSDKXml.Destroy();
			xmlSDKXml=null;
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| GetModulesTree::end");
		}

		public void SynchronizeTreeNode(ref TreeNode node, bool bUseDefault)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| SynchronizeTreeNode::begin");
			clsXMLCatalogEntry treeNodeEntry = (clsXMLCatalogEntry)node.Tag;
			if (treeNodeEntry != null)
			{
				// Only bUseDefault changes anything: the check mark and selectedForPrinting both
				// take selectedDefault. Without it the method only logs.
				if (bUseDefault == true)
				{
					node.Checked = treeNodeEntry.selectedDefault;
					treeNodeEntry.selectedForPrinting = treeNodeEntry.selectedDefault;
				}
			}
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| SynchronizeTreeNode::end");
		}


		public void SynchronizeTree(ref TreeNode root, bool bUseDefault)
		{
			// Pre-order walk: each node is updated before its children.
			SynchronizeTreeNode(ref root, bUseDefault);
			for(int i = 0; i < root.Nodes.Count; i++)
			{
				TreeNode ChildNode = root.Nodes[i];
				SynchronizeTree(ref ChildNode, bUseDefault);
			}
		}

		public void UpdateChilds(ref TreeNode node, string PropertyName)
		{
			TreeNode ChildNode = null;
			clsXMLCatalogEntry entry;
			clsXMLCatalogEntry nodeEntry = (clsXMLCatalogEntry)node.Tag;
			if (nodeEntry != null)
			{
				// Copies the named property from this node's entry into each direct child and then
				// recurses, so the value flows down level by level. The node refreshes its XML
				// definition after all its descendants, bottom-up. A node without a tag stops the
				// walk below it.
				for (int i = 0; i < node.Nodes.Count; i++)
				{
					ChildNode = node.Nodes[i];
					if (ChildNode != null)
					{
						entry = (clsXMLCatalogEntry)ChildNode.Tag;
						if (entry != null)
						{
							entry.SetProperty(PropertyName, ref nodeEntry);
						}
						UpdateChilds(ref ChildNode, PropertyName);
					}
				}
				nodeEntry.RefreshXMLDefinition(ref node, true);
			}
		}
		
		public void SyncronizeCatalogData(	ref TreeNode node,
											ref clsXMLCatalogEntry cat, 
											bool bUpdateTreeTag)
		{
			if (node != null && cat != null)
			{
				clsXMLCatalogEntry myCatalogTag  = (clsXMLCatalogEntry)node.Tag;
				if (myCatalogTag != null)
				{
					if (bUpdateTreeTag)
					{
						// Copying the new data would overwrite the user's choice, so
						// selectedForPrinting is saved and restored. A node described "Report" in
						// StatusError gets the text "Report [" plus the string for
						// "Label.ModuleStatusError" plus "]".
						bool bSelectedForPrinting = myCatalogTag.selectedForPrinting;
						myCatalogTag.Copy(ref cat);
						string sLabel = myCatalogTag.description;
						sLabel += " [";
						sLabel += LocHelper.GetString("Label.Module" + myCatalogTag.PrintData.ModuleStatus.Status.ToString());
						sLabel += "]";
						node.Text = sLabel;
						myCatalogTag.selectedForPrinting = bSelectedForPrinting;
					}
					else
					{
						// Without bUpdateTreeTag only the status is taken over.
						myCatalogTag.PrintData.ModuleStatus.Status = cat.PrintData.ModuleStatus.Status;
					}
				}
				for (int i = 0; i < node.Nodes.Count; i++)
				{
					TreeNode ChildNode = node.Nodes[i];
					clsXMLCatalogEntry CatalogEntry = (clsXMLCatalogEntry)ChildNode.Tag;
					// Child nodes are paired with cat's child entries by ModuleData id. A null
					// result leaves that subtree untouched, because the recursive call requires a
					// non-null cat.
					clsXMLCatalogEntry CatalogChildEntry = cat.FindChild(CatalogEntry.PrintData.ModuleData.id);
					SyncronizeCatalogData(ref ChildNode, ref CatalogChildEntry, bUpdateTreeTag);
				}
			}
		}

		public bool UpdateCatalogData(ref TreeNode node, string sNewVal, bool bUpdateTreeTag)
		{
			bool bRV = false;
			clsXml xmlSDKXml = new clsXml();
			clsXMLCatalogEntry ArgEntry = (clsXMLCatalogEntry)node.Tag;
			
			if (xmlSDKXml.LoadValidateXml("SDKOCPrintGUI.Resources.XMLPrintCatalog.xsd", sNewVal, clsXml.enumXmlLoadingType.XmlAsText))
			{
				XmlDocument xDoc = clsXml.CreateXmlDoc(sNewVal);
				XmlNode CatalogEntry = clsXml.GetNode("//x:PrintCatalogEntry", xDoc);
				if (CatalogEntry == null)
				{
					// To Avoid error if no namespace is set
					CatalogEntry = clsXml.GetNode("//PrintCatalogEntry", xDoc);
				}
				if (CatalogEntry != null)
				{
					clsXMLCatalogEntry cat = new clsXMLCatalogEntry(CatalogEntry);
					if (ArgEntry != null)
					{
						// The parsed XML carries no module interface, so the interface already on
						// the node's tag is carried over before syncing.
						cat.ModulePrint = ArgEntry.ModulePrint;
					}
					SyncronizeCatalogData(	ref node, 
											ref cat,
											bUpdateTreeTag);
					CatalogEntry = null;
					cat.Destroy();
				}
				else
				{
					m_PrintManager.ReportError(LocHelper.GetString("Error.XmlEmpty"));
				}
				xDoc = null;
			}
			else
			{
				m_PrintManager.ReportError(LocHelper.GetString("Error.XmlValidate") + "\n" + xmlSDKXml.ValidationResult);
			}
			xmlSDKXml.Destroy();
			xmlSDKXml=null;
			return bRV;
		}

		public void OnSetPrintCatalogEntryToError(string strModuleId, bool clearChildren)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnSetPrintCatalogEntryToError::Begin ModuleId=" + strModuleId);

			object[] arg = new object[2];
			arg[0] = strModuleId;
			arg[1] = clearChildren;
			// The freeze runs on a thread-pool thread and this returns at once. The worker's
			// lookups are synchronized, so it waits while another catalog rewrite holds the lock.
			System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(SetPrintCatalogEntryToError), arg);

			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnSetPrintCatalogEntryToError::End ModuleId=" + strModuleId);
		}

		private void MonitorTimerEvent(object sender, EventArgs e)
		{
		}
		#endregion

	
	
		#region events

		public event delOnScanCompleted OnScanCompleted
		{
			// Synchronized accessors lock this instance, the same lock the synchronized catalog
			// methods take, so subscribing waits while a catalog rewrite runs.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_OnScanCompleted = (delOnScanCompleted) Delegate.Combine(m_OnScanCompleted, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnScanCompleted = (delOnScanCompleted) Delegate.Remove(m_OnScanCompleted, value);
			}
		}
		
		public event delOnCreateTree OnCreateTree
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_OnCreateTree = (delOnCreateTree) Delegate.Combine(m_OnCreateTree, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnCreateTree = (delOnCreateTree) Delegate.Remove(m_OnCreateTree, value);
			}
		}
		
		public event delOnUpdateTreeNodeStatus OnUpdateTreeNodeStatus
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_OnUpdateTreeNodeStatus = (delOnUpdateTreeNodeStatus) Delegate.Combine(m_OnUpdateTreeNodeStatus, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnUpdateTreeNodeStatus = (delOnUpdateTreeNodeStatus) Delegate.Remove(m_OnUpdateTreeNodeStatus, value);
			}
		}
		
		public event delOnUpdateTreeNode OnUpdateTreeNode
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_OnUpdateTreeNode = (delOnUpdateTreeNode) Delegate.Combine(m_OnUpdateTreeNode, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnUpdateTreeNode = (delOnUpdateTreeNode) Delegate.Remove(m_OnUpdateTreeNode, value);
			}
		}
	
		public event delOnModuleProgress OnPrintModuleProgress
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_OnPrintModuleProgress = (delOnModuleProgress) Delegate.Combine(m_OnPrintModuleProgress, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnPrintModuleProgress = (delOnModuleProgress) Delegate.Remove(m_OnPrintModuleProgress, value);
			}
		}

		public event delOnError OnModuleError
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_OnModuleError = (delOnError) Delegate.Combine(m_OnModuleError, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnModuleError = (delOnError) Delegate.Remove(m_OnModuleError, value);
			}
		}

		public event delOnUserMessage OnModuleUserMessage
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_OnModuleUserMessage = (delOnUserMessage) Delegate.Combine(m_OnModuleUserMessage, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnModuleUserMessage = (delOnUserMessage) Delegate.Remove(m_OnModuleUserMessage, value);
			}
		}

		public event delIsPrinting IsPrinting
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_IsPrinting = (delIsPrinting) Delegate.Combine(m_IsPrinting, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_IsPrinting = (delIsPrinting) Delegate.Remove(m_IsPrinting, value);
			}
		}

		public event delOnCreateTreeFinish OnCreateTreeFinish
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_OnCreateTreeFinish = (delOnCreateTreeFinish) Delegate.Combine(m_OnCreateTreeFinish, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnCreateTreeFinish = (delOnCreateTreeFinish) Delegate.Remove(m_OnCreateTreeFinish, value);
			}
		}

		public event delOnTreeUpdateFinish OnTreeUpdateFinish
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_OnTreeUpdateFinish = (delOnTreeUpdateFinish) Delegate.Combine(m_OnTreeUpdateFinish, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnTreeUpdateFinish = (delOnTreeUpdateFinish) Delegate.Remove(m_OnTreeUpdateFinish, value);
			}
		}

		public event delOnSetTreeNodeToError OnSetTreeNodeToError
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_OnSetTreeNodeToError = (delOnSetTreeNodeToError) Delegate.Combine(m_OnSetTreeNodeToError, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnSetTreeNodeToError = (delOnSetTreeNodeToError) Delegate.Remove(m_OnSetTreeNodeToError, value);
			}
		}
		#endregion

		#region client notifications
		/// <summary>
		/// Implements callback interface to recieve status information about a module
		/// </summary>
		public void OnStatusChanged(string strModuleId, SDKOCPRINTTYPELIBLib.enumModuleStatus eModuleStatus)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnStatusChanged::Begin ModuleId= " + strModuleId + " eModuleStatus= " + eModuleStatus.ToString());
			object[] arg = new object[2];
			arg[0] = strModuleId;
			arg[1] = eModuleStatus;
			// Work moves to the thread pool so the module's callback returns before catalogs are
			// rewritten and the tree handler runs. If queueing fails, the status change is dropped
			// after logging.
			if(!System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(StatusChanged), arg))
			{
				Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| StatusChanged QueueUserWorkItem ******* failed ********");
				return;
			}
			else
			{
				Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| StatusChanged QueueUserWorkItem ****** succeeded *******");
			}
		}

		/// <summary>
		/// Thread pool: Status has changed
		/// </summary>
		private void StatusChanged(object argn)
		{
			int maxThreads=0;
			int ioThreads=0;
			object[] arg = (object[])argn;
			string strModuleId   = (string)arg[0];
			SDKOCPRINTTYPELIBLib.enumModuleStatus eModuleStatus   = (SDKOCPRINTTYPELIBLib.enumModuleStatus)arg[1];

			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| StatusChanged::Begin ModuleId= " + strModuleId + " eModuleStatus= " + eModuleStatus.ToString());
			// The available worker count is only logged.
			ThreadPool.GetAvailableThreads(out maxThreads, out ioThreads);
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| StatusChanged::Threads AvailableThreads = " + maxThreads.ToString());
			// Empty ids are ignored. The stored catalogs are updated before the tree handler runs,
			// so the handler sees the new status in them.
			if (strModuleId != "")
			{
				SetNodeStatus(strModuleId, eModuleStatus);
				if (m_OnUpdateTreeNodeStatus != null)
				{
					Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| StatusChanged OnUpdateTreeNodeStatus != null");
					m_OnUpdateTreeNodeStatus(strModuleId, eModuleStatus);
				}
			}	
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| StatusChanged::End");
		}

		public void OnPrintCatalogChanged(string strModuleId)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnPrintCatalogChanged::ModuleId= " + strModuleId);
			object[] arg = new object[1];
			arg[0] = strModuleId;

			// A true from either handler only queues the request, and RefreshPrintCatalogChanges
			// replays the queue later.
			if (  (m_IsPrinting() == true) || (m_OnCreateTreeFinish() == true) )
			{
				lock (m_CatalogChangeLock)
				{
					if (m_CatalogChangeRequest != null)
					{
						// This path adds without the duplicate check, so the same id can be queued
						// more than once here.
						m_CatalogChangeRequest.Add(arg);
					}
				}
			}
			else
			{
				//AddSorted if the element is not contained in the array. 
				bool bElementExists = false;
				bool bOnExecFinish = false;
				int iCatalogChange = 0;
				
				lock (m_CatalogChangeLock)
				{
					if (m_CatalogChangeRequest != null)
					{
						// An id already waiting is not added again, so repeated reports of one
						// module collapse into one request.
						foreach (object[] element in m_CatalogChangeRequest)
						{
							Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnPrintCatalogChanged::foreach m_CatalogChangeRequest.Element  = " + (string)element[0]);
							if ((string)element[0] == strModuleId)
							{
								Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnPrintCatalogChanged:: m_CatalogChangeRequest.Element  == strModuleId ");
								bElementExists = true;
							}
						}
						if (bElementExists == false)
						{
							m_CatalogChangeRequest.Add(arg);
							Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnPrintCatalogChanged::m_CatalogChangeRequest.Add   = " + strModuleId);
							Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnPrintCatalogChanged::m_CatalogChangeRequest.Count = " + m_CatalogChangeRequest.Count.ToString());
						}
						iCatalogChange = m_CatalogChangeRequest.Count;
					}
					// Read under the queue lock, where the worker also decides to finish.
					lock (m_CatalogChangedFinishedLock)
					{
						bOnExecFinish = m_bOnPrintCatalogChangedFinished;
					}
				}

				// A worker starts only when this request made the queue one long and no worker
				// runs. If "A" starts a worker and "B" arrives before the worker clears the flag,
				// the count is 2 and no second worker starts; the first picks "B" up.
				if (bElementExists == false)
				{
					if (iCatalogChange == 1)
					{
						if (bOnExecFinish == true)
						{
							if(!System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(PrintCatalogChanged), arg))
							{
								Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnPrintCatalogChanged QueueUserWorkItem ******* failed ********");
							}
							else
							{
								Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnPrintCatalogChanged QueueUserWorkItem ****** succeeded *******");
							}						
						}
					}
				}
			}
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnPrintCatalogChanged::End");
		}

		private void PrintCatalogChanged(object argn)
		{
			int iCatalogChange = 0;
			string strModuleId = String.Empty;

			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| PrintCatalogChanged::Begin");

			// The flag is cleared before the first dequeue, so requests arriving from here on are
			// only queued and taken by this loop.
			lock (m_CatalogChangedFinishedLock)
			{
				m_bOnPrintCatalogChangedFinished = false;
			}
			do
			{
				Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| PrintCatalogChanged::Begin do While");
				
				lock (m_CatalogChangeLock)
				{
					if ((m_CatalogChangeRequest != null) && (m_CatalogChangeRequest.Count != 0))
					{
						// Requests are handled in arrival order, one per round, and the lock is
						// released before the module is called.
						object[] arg = (object[])m_CatalogChangeRequest[0];
						strModuleId = (string)arg[0];
						m_CatalogChangeRequest.Remove(m_CatalogChangeRequest[0]);
						Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| PrintCatalogChanged::m_CatalogChangeRequest[0] = " + strModuleId);
						Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| PrintCatalogChanged::m_CatalogChangeRequest.Count = " + m_CatalogChangeRequest.Count.ToString());
					}
				}
				if (strModuleId != "")
				{
					SDKOCPRINTTYPELIBLib.ISDKOCModulePrint ptrModulePrint = null;
					try
					{
						// The module is found through the stored catalogs, so an id that was
						// frozen or never stored yields null and the request is skipped.
						ptrModulePrint=GetModuleInterface(strModuleId);
					}
					catch{}
					if(ptrModulePrint!=null)
					{
						string strTestXMLCatalogEntry = "";
						try
						{
							ptrModulePrint.GetPrintCatalog(strModuleId, ref strTestXMLCatalogEntry);
						}
						catch(Exception eret20)
						{
							// A failure freezes the module's entry in the background with its
							// children cleared, and nothing is written here.
							OnSetPrintCatalogEntryToError(strModuleId, true);
							strTestXMLCatalogEntry = "";
							Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| PrintCatalogChanged::GetPrintCatalog Exception = " + eret20.Message);
						}
						Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| PrintCatalogChanged::GetPrintCatalog XmlData=" + strTestXMLCatalogEntry);
						if (strTestXMLCatalogEntry != "")
						{
							string XMLCatalogEntry = "";
							// For a PrintCatalog, strModuleId may come back as the first entry's
							// id, and the tree update uses that id.
							XMLCatalogEntry = ChangePrintCatalogEntry(ref strModuleId, strTestXMLCatalogEntry);	
							if (m_OnUpdateTreeNode != null&& XMLCatalogEntry.Length != 0)
							{
								m_OnUpdateTreeNode(strModuleId, XMLCatalogEntry);
							}
						}
					}
				}
				lock (m_CatalogChangeLock)
				{
					if (m_CatalogChangeRequest != null)
					{
						iCatalogChange = m_CatalogChangeRequest.Count;
						// The worker finishes under the queue lock, so a request queued after this
						// point finds the flag set and starts a new worker.
						if (iCatalogChange == 0)
						{
							lock (m_CatalogChangedFinishedLock)
							{
								m_bOnPrintCatalogChangedFinished = true;
							}
						}
					}
					else
					{
						// Stops when StopInitialization has discarded the queue.
						return;
					}
				}

			}
			while (iCatalogChange != 0);

			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| PrintCatalogChanged::End");
		}

		public void OnProgress(string bstrModuleID, int lPercent, string bstrTextMessage)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnProgress::Begin");
			m_OnPrintModuleProgress(bstrModuleID, lPercent, bstrTextMessage);
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnProgress::End");
		}

		public void OnError(string bstrModuleID, string bstrTextMessage)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnError::Begin");
			if (m_OnModuleError != null)
			{
				// Only the message reaches the handler; the module id is not passed on.
				m_OnModuleError(bstrTextMessage);
			}
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnError::End");
		}

		public SDKOCPRINTTYPELIBLib.enumSDKMessageBoxButton OnUserMessage(	
							string bstrModuleID, string bstrErrorMessage, 
							SDKOCPRINTTYPELIBLib.enumSDKMessageBoxTypes SDKMessageBoxType,
							SDKOCPRINTTYPELIBLib.enumSDKMessageBoxButtonGroup SDKMessageBoxButtons,
							SDKOCPRINTTYPELIBLib.enumSDKMessageBoxButton SDKMessageBoxDefaultButton)
		{
			Logging.LogHelper.AddLog("..clsSDKOCPrintBO \t| OnUserMessage::Begin");
			if (m_OnModuleUserMessage != null)
			{
				return m_OnModuleUserMessage(bstrModuleID, bstrErrorMessage, SDKMessageBoxType, SDKMessageBoxButtons, SDKMessageBoxDefaultButton);
			}
			// With no handler the enum's zero value goes back to the module.
			return default(SDKOCPRINTTYPELIBLib.enumSDKMessageBoxButton);
		}
		#endregion client notification

		#region private classes
		/// <summary>
		/// Class for lock access to m_Modules
		/// </summary>
		private	class clsModulesData
		{
			/// <summary>
			/// Each operation locks the list on its own, logs and swallows its exceptions, and
			/// reports no failure. Steps such as RemoveAt followed by Insert rely on the outer
			/// synchronized methods. Count gives 0 when it cannot be read.
			/// </summary>
			public int Count
			{
				get
				{
					int iValue = 0;
					lock(m_ModulesXmlData)
					{
						try
						{
							if (m_ModulesXmlData != null)
							{
								iValue = m_ModulesXmlData.Count;
							}
						}
						catch
						{
							iValue = 0;
						}
					}
					return iValue;
				}
			}

			/// <summary>
			/// The list object itself serves as the lock, so all operations contend on it.
			/// </summary>
			private System.Collections.ArrayList m_ModulesXmlData = null;
			public clsModulesData()
			{
				Logging.LogHelper.AddLog("..clsModulesData \t| clsModulesData::Begin");
				m_ModulesXmlData = new System.Collections.ArrayList();
				Logging.LogHelper.AddLog("..clsModulesData \t| clsModulesData::End");
			}
			
			public void Dispose()
			{
				Logging.LogHelper.AddLog("..clsModulesData \t| Dispose::Begin");
				if (m_ModulesXmlData != null)
				{
					m_ModulesXmlData.Clear();
					m_ModulesXmlData = null;
				}
				Logging.LogHelper.AddLog("..clsModulesData \t| Dispose::End");
			}

			public int Add(object value)
			{
				Logging.LogHelper.AddLog("..clsModulesData \t| Add::Begin");
				int iReturn = 0;
				try
				{
					lock(m_ModulesXmlData)
					{
						Logging.LogHelper.AddLog("..clsModulesData \t| Add::Begin Critical Sectiom");
						try
						{
							if (m_ModulesXmlData != null) 
							{
								iReturn = m_ModulesXmlData.Add(value);
							}
							else
							{
								Logging.LogHelper.AddLog("..clsModulesData \t| Add.m_ModulesXmlData = null");
							}
						}
						catch(Exception e3)
						{
							Logging.LogHelper.AddLog("..clsModulesData \t| Add.Exception = " + e3.Message);
						}
						Logging.LogHelper.AddLog("..clsModulesData \t| Add::End Critical Sectiom");
					}
				}
				catch(Exception eRet2)
				{
					Logging.LogHelper.AddLog("..clsModulesData \t| Add.Exception = " + eRet2.Message);
				}
				Logging.LogHelper.AddLog("..clsModulesData \t| Add::End");
				return	iReturn;
			}
			
			public void Clear()
			{
				Logging.LogHelper.AddLog("..clsModulesData \t| Clear::Begin");
				try
				{
					lock(m_ModulesXmlData)
					{
						Logging.LogHelper.AddLog("..clsModulesData \t| Clear::Begin Critical Sectiom");
						try
						{
							if (m_ModulesXmlData != null) 
							{
								m_ModulesXmlData.Clear();
							}
							else
							{
								Logging.LogHelper.AddLog("..clsModulesData \t| Clear.m_ModulesXmlData = null");
							}
						}
						catch(Exception eClear1)
						{
							Logging.LogHelper.AddLog("..clsModulesData \t| Clear.Exception = " + eClear1.Message);
						}
						Logging.LogHelper.AddLog("..clsModulesData \t| Clear::End Critical Sectiom");
					}
				}
				catch(Exception eClear2)
				{
					Logging.LogHelper.AddLog("..clsModulesData \t| Clear.Exception = " + eClear2.Message);
				}
				Logging.LogHelper.AddLog("..clsModulesData \t| Clear::End");
			}
			
			public void RemoveAt(int index)
			{
				Logging.LogHelper.AddLog("..clsModulesData \t| RemoveAt::Begin");
				try
				{
					lock(m_ModulesXmlData)
					{
						Logging.LogHelper.AddLog("..clsModulesData \t| RemoveAt::Begin Critical Sectiom");
						try
						{
							if (m_ModulesXmlData != null) 
							{
								m_ModulesXmlData.RemoveAt(index);
							}
							else
							{
								Logging.LogHelper.AddLog("..clsModulesData \t| RemoveAt.m_ModulesXmlData = null");
							}
						}
						catch(Exception eRemoveAt1)
						{
							Logging.LogHelper.AddLog("..clsModulesData \t| RemoveAt.Exception = " + eRemoveAt1.Message);
						}
						Logging.LogHelper.AddLog("..clsModulesData \t| RemoveAt::End Critical Sectiom");
					}
				}
				catch(Exception eRemoveAt2)
				{
					Logging.LogHelper.AddLog("..clsModulesData \t| RemoveAt.Exception = " + eRemoveAt2.Message);
				}
				Logging.LogHelper.AddLog("..clsModulesData \t| RemoveAt::End");
			}

			public void Insert(int index, object value)
			{
				Logging.LogHelper.AddLog("..clsModulesData \t| Insert::Begin");
				try
				{
					lock(m_ModulesXmlData)
					{
						Logging.LogHelper.AddLog("..clsModulesData \t| Insert::Begin Critical Sectiom");
						try
						{
							if (m_ModulesXmlData != null) 
							{
								m_ModulesXmlData.Insert(index,value);
							}
							else
							{
								Logging.LogHelper.AddLog("..clsModulesData \t| Insert.m_ModulesXmlData = null");
							}
						}
						catch(Exception eInsert1)
						{
							Logging.LogHelper.AddLog("..clsModulesData \t| Insert.Exception = " + eInsert1.Message);
						}
						Logging.LogHelper.AddLog("..clsModulesData \t| Insert::End Critical Sectiom");
					}
				}
				catch(Exception eInsert2)
				{
					Logging.LogHelper.AddLog("..clsModulesData \t| Insert.Exception = " + eInsert2.Message);
				}
				Logging.LogHelper.AddLog("..clsModulesData \t| Insert::End");
			}

			public string GetXMLDataAsString(int index)
			{
				Logging.LogHelper.AddLog("..clsModulesData \t| GetXMLDataAsString::Begin");
				string strValue = "";
				try
				{
					lock(m_ModulesXmlData)
					{
						Logging.LogHelper.AddLog("..clsModulesData \t| GetXMLDataAsString::Begin Critical Sectiom");
						try
						{
							if (m_ModulesXmlData != null) 
							{
								// An out-of-range index yields "", which callers treat as an empty
								// slot and skip; index 3 of a three-element list gives "". The
								// stored items are the catalog strings themselves.
								strValue = m_ModulesXmlData[index].ToString();
							}
							else
							{
								Logging.LogHelper.AddLog("..clsModulesData \t| GetXMLDataAsString.m_ModulesXmlData = null");
							}
						}
						catch(Exception eGetXMLDataAsString1)
						{
							Logging.LogHelper.AddLog("..clsModulesData \t| GetXMLDataAsString.Exception = " + eGetXMLDataAsString1.Message);
						}
						Logging.LogHelper.AddLog("..clsModulesData \t| GetXMLDataAsString::End Critical Sectiom");
					}
				}
				catch(Exception eGetXMLDataAsString2)
				{
					Logging.LogHelper.AddLog("..clsModulesData \t| GetXMLDataAsString.Exception = " + eGetXMLDataAsString2.Message);
				}
				Logging.LogHelper.AddLog("..clsModulesData \t| GetXMLDataAsString::End");
				return strValue;
			}
		}
		#endregion
	}
}
