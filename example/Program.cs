// Example host of SDKOCPrintGUI: every catalog file named on the command line becomes one print
// module; the modules are scanned and their print catalog tree is shown in a ctrlExTreeView.
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using SDKOCPRINTTYPELIBLib;
using SDKOCPrintGUI.Classes;
using SDKOCPrintGUI.Controls;

namespace SDKOCPrintGUI.Example
{
	/// <summary>
	/// A print module whose catalog is the text of a file.
	/// </summary>
	public class CatalogFileModule : ISDKOCModulePrint
	{
		private readonly string m_sFile;

		public CatalogFileModule(string sFile)
		{
			m_sFile = sFile;
		}

		/// <summary>
		/// The file never changes while shown, so the callback handed in is not needed.
		/// </summary>
		public void Notify(enumNotifyType eNotifyType, object oParameter)
		{
		}

		public void GetPrintCatalog(string bstrModuleID, ref string bstrXmlCatalog)
		{
			bstrXmlCatalog = File.ReadAllText(m_sFile);
		}
	}

	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Form form = new Form();
			form.Text = "SDKOCPrintGUI example";
			ctrlExTreeView tree = new ctrlExTreeView();
			tree.Dock = DockStyle.Fill;
			form.Controls.Add(tree);

			clsSDKOCPrintBO bo = new clsSDKOCPrintBO(new AsynchronizerLibrary.ctrlAsynchronizer());
			bo.IsPrinting += delegate { return false; };
			bo.OnCreateTreeFinish += delegate { return false; };
			bo.OnTreeUpdateFinish += delegate { return true; };
			// Raised on the asynchronizer's thread: the tree is built on the UI thread.
			bo.OnCreateTree += delegate
			{
				form.Invoke((MethodInvoker)delegate
				{
					TreeNode root = null;
					bo.GetModulesTree(ref root);
					tree.TrMain.Nodes.Clear();
					tree.TrMain.Nodes.Add(root);
					bo.SynchronizeTree(ref root, true);
					root.ExpandAll();
				});
			};

			ArrayList modules = new ArrayList();
			foreach (string file in args)
			{
				modules.Add(new object[] { new CatalogFileModule(file), Path.GetFileName(file) });
			}
			form.Load += delegate { bo.ScanAllPrintModules(ref modules); };
			Application.Run(form);
			bo.StopInitialization();
		}
	}
}
