using System;
using System.IO;

namespace Logging
{
	/// <summary>
	/// Tracehelper.
	/// </summary>
	/// <remarks>
	/// Erfordert Key im Registry HKLM\[Projektpfad][Modulname]\Trace mit
	/// DWORD Wert Mode 3.
	/// </remarks>
	public class LogHelper
	{

		/// <summary>
		/// Declared but not read anywhere in this class.
		/// </summary>
		const int Zeilenlaenge = 200;

		private static string m_strLogPath;		
		private static string m_strRegPath;

		/// <summary>
		/// Startet das Logfile neu.
		/// </summary>
		/// <param name="sBasePath">Pfad zum Registry-Key des Projektes.</param>
		/// <param name="sModuleName">Namen des (Unter-)Moduls.</param>
		public static void NewLog(string sBasePath, string sModuleName)
		{			
			string sExt = "dll";
			// The trace file sits next to the assembly: for "C:\x\Print.dll" the last three
			// characters are replaced, which gives "C:\x\Print.trc".
			m_strLogPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
			// Assumes the assembly path ends in a three-letter "dll" extension; the last three
			// characters are cut off whatever they are.
			m_strLogPath = m_strLogPath.Remove(m_strLogPath.Length - sExt.Length, sExt.Length);
			m_strLogPath += "trc";
			m_strRegPath = sBasePath + sModuleName;
			// Every call starts a fresh trace file, so a trace survives only until the next
			// NewLog.
			if(File.Exists(m_strLogPath))
				File.Delete(m_strLogPath);
		}

		public static void UnRegisterLogHelper()
		{
			try
			{
				// Removes the whole module key, including Trace; errors such as a missing key or
				// missing rights are ignored.
				Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(m_strRegPath);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Setzt die für den LogHelper benötigten Registry-Einträge.
		/// </summary>
		/// <param name="sBasePath">Pfad zum Registry-Key des Projektes (ohne Endbackslash!).</param>
		/// <param name="sModuleName">Namen des (Unter-)Moduls.</param>
		public static void RegisterLogHelper(string sBasePath, string sModuleName)
		{					
			try
			{
				// sBasePath is concatenated directly with the module name, so any separator has to
				// be part of one of the two arguments.
				if(sBasePath.Length != 0 && sModuleName.Length != 0)
				{
					using(Microsoft.Win32.RegistryKey rRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sBasePath + sModuleName))
					{
						// Only creates the key when the module key is missing, so an existing Mode
						// value set by an administrator is left as it is.
						if(rRegKey == null)
						{
							using(Microsoft.Win32.RegistryKey rkNewSub = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(sBasePath + sModuleName + "\\Trace"))
							{
								// Tracing starts switched off; AddLog writes only while Mode
								// equals 3.
								rkNewSub.SetValue("Mode", 0);
								rkNewSub.SetValue("ModeComment", "0: no trace 3: continuous trace with file swapping");
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Fügt Trace in File ein.
		/// </summary>
		/// <param name="sMessage">Der Text den ein den LogFile stehen soll.</param>
		public static void AddLog(string sMessage)
		{
			// Locks on the type so that lines written by different threads do not interleave in
			// the file.
			lock(typeof(LogHelper)) // Threads müssen warten falls ein anderer log line hinzufügt.
			{
				try
				{

					// The registry is read on every call, so tracing can be switched on or off at
					// runtime without a restart.
					Microsoft.Win32.RegistryKey rRegKey = 
						Microsoft.Win32.Registry.LocalMachine.OpenSubKey(m_strRegPath + "\\Trace");

					try
					{

						if(rRegKey != null)
						{
							// A Mode value stored as a non-DWORD fails this cast; the exception is
							// caught further out and the message is dropped.
							int iMode = (int)rRegKey.GetValue("Mode", 0);
							if(iMode == 3)
							{
								// Requires NewLog to have run first; otherwise m_strLogPath is
								// null, and the exception that follows is swallowed.
								if (m_strLogPath.Length != 0) 
								{							
									FileStream fileData = File.Open(m_strLogPath, FileMode.Append, FileAccess.Write);
									try
									{
										// A write step that throws still closes the file, so later lines can be
										// appended.
										if (fileData != null) 
										{						
											StreamWriter streamData = new StreamWriter(fileData);
											if (streamData != null) 
											{
												// Line layout is "time<TAB> |   ThreadId = n<TAB> |
												// message".
												string strTemp = DateTime.Now.TimeOfDay.ToString();
												strTemp += "\t";
												strTemp += " | ";
												strTemp += "  ThreadId = " + AppDomain.GetCurrentThreadId().ToString();
												strTemp += "\t";
												strTemp += " | ";
												strTemp += sMessage;

												// Messages that contain XML are written one tag per
												// line with indentation; all other messages are
												// written as a single line.
												if(sMessage.IndexOf("<?xml") != -1 || sMessage.IndexOf("<PrintCatalog") != -1)
												{

													// The column of the first "|" sets the left margin,
													// so the tag lines line up under the header.
													int iMethodNamePos = strTemp.IndexOf("|");
													int iIndentSpaces = 0;

													// The header, everything before the first "<", goes
													// on its own line.
													streamData.WriteLine(strTemp.Substring(0, strTemp.IndexOf("<")));
													strTemp = strTemp.Remove(0, strTemp.IndexOf("<"));
											
													// Text after the last ">" is never written.
													while(strTemp.Length != 0 && strTemp.IndexOf(">") != -1)
													{
														bool bIndent = true;
														string strXMLTag = strTemp.Substring(0, strTemp.IndexOf(">") + 1);

														// Wenn es ein schließender Tag ist
														if(strTemp.IndexOf("</") == 0)
														{
															// A closing tag steps out one level before it is
															// written, so it lines up with its opening tag.
															iIndentSpaces -= 4;
															bIndent = false;
														}

														// Codeline auffüllen, so daß die Codelines untereinander stehen
														strTemp = strTemp.PadLeft(iMethodNamePos + iIndentSpaces + strTemp.Length , ' ');
														streamData.WriteLine(strTemp.Substring(0 , strTemp.IndexOf(">") + 1));
														strTemp = strTemp.Remove(0 , strTemp.IndexOf(">") + 1);

														// A self-closing tag opens no level, so the step it
														// received in advance is taken back.
														if(strXMLTag.IndexOf("/>") != -1)
														{
															iIndentSpaces -= 4;
														}

														// Indentation grows only when the next tag follows
														// directly; text between tags keeps the current
														// depth, and text ending in a closing tag opens no
														// level.
														if(strTemp.IndexOf("<") == 0)
														{
															if(bIndent && strXMLTag.IndexOf("</") == -1)
															{
																iIndentSpaces += 4;
															}
														}
													}
												}
												else
												{
													streamData.WriteLine(strTemp);
												}
											}
											streamData.Close();
										}
									}
									finally
									{
										fileData.Close();
									}
								}
							}
						}
					}

					finally
					{
						if(rRegKey != null)
						{
							rRegKey.Dispose();
						}
					}

				}
				catch
				{
				}
			}
		}
	}
}
