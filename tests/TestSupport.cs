/*
 * Test doubles and helpers for driving clsSDKOCPrintBO through module scans. TestModule stands in
 * for a print module: it logs each Notify and GetPrintCatalog call, returns a preset catalog XML,
 * and throws whichever error a test has set. ParentModule adds a fixed list of submodules. Support
 * builds catalog XML, creates a BO with fixed handler answers, scans modules and waits for
 * completion, reads the resulting tree, and waits on events or auto-closes message boxes. The
 * assembly attribute makes tests run one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using AsynchronizerLibrary;
using SDKOCPRINTTYPELIBLib;
using SDKOCPrintGUI.Classes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SDKOCPrintGUI.Tests
{
	/// <summary>
	/// A print module as a host hands it in: its catalog text, and what it was called with.
	/// </summary>
	public class TestModule : ISDKOCModulePrint
	{
		public string Catalog;
		public Exception NotifyError;
		public Exception CatalogError;
		public object Callback;
		public readonly List<string> Calls = new List<string>();

		public TestModule(string catalog)
		{
			Catalog = catalog;
		}

		public void Notify(enumNotifyType eNotifyType, object oParameter)
		{
			// The lock guards Calls against concurrent adds, and the call is logged before any
			// configured error is thrown, so failing calls still appear.
			lock (Calls) Calls.Add(eNotifyType.ToString());
			// Keeps the parameter of a CALLBACK_POINTER notification so tests can inspect what was
			// passed.
			if (eNotifyType == enumNotifyType.CALLBACK_POINTER) Callback = oParameter;
			if (NotifyError != null) throw NotifyError;
		}

		public void GetPrintCatalog(string bstrModuleID, ref string bstrXmlCatalog)
		{
			lock (Calls) Calls.Add("GetPrintCatalog");
			if (CatalogError != null) throw CatalogError;
			// Only reached when CatalogError is null, so a throwing call leaves the ref argument
			// untouched.
			bstrXmlCatalog = Catalog;
		}
	}

	public class ParentModule : TestModule, SDKTYPELIBLib.ISDKModule2
	{
		public object[] SubModules;

		public ParentModule(string catalog, params object[] subModules) : base(catalog)
		{
			SubModules = subModules;
		}

		public object GetSubModules()
		{
			return SubModules;
		}
	}

	public static class Support
	{
		public static string Entry(string id, string description, string children = "", bool enabled = true,
			bool selectedDefault = false, string status = "StatusInitialized")
		{
			// Values are concatenated unescaped; for example, Entry("A", "a") gives
			// enabled="true", selectedDefault="false", moduleData="data-A", and any children
			// follow PrintData inside the entry.
			return "<PrintCatalogEntry name=\"" + id + "\" description=\"" + description + "\" enabled=\"" + (enabled ? "true" : "false")
				+ "\" selectedDefault=\"" + (selectedDefault ? "true" : "false") + "\" selectedForPrinting=\"false\" isPrintable=\"true\">"
				+ "<PrintData colorPrint=\"false\" ocxProgID=\"\" externalPrintEngine=\"\" orientation=\"portrait\">"
				+ "<ModuleData moduleData=\"data-" + id + "\" id=\"" + id + "\" displayInterfacePtr=\"\" />"
				+ "<ModuleStatus Status=\"" + status + "\" /></PrintData>" + children + "</PrintCatalogEntry>";
		}

		public static string Catalog(string id, string entry)
		{
			return "<PrintCatalog id=\"" + id + "\">" + entry + "</PrintCatalog>";
		}

		/// <summary>
		/// A BO on a stub asynchronizer with the handlers a host attaches; the scan is waited for.
		/// </summary>
		public static clsSDKOCPrintBO Scan(params object[] modules)
		{
			clsSDKOCPrintBO bo = NewBO();
			ManualResetEvent done = new ManualResetEvent(false);
			bo.OnScanCompleted += delegate { done.Set(); };
			ArrayList list = new ArrayList();
			// Each module is paired with a generated name, so three modules become M0, M1 and M2.
			for (int i = 0; i < modules.Length; i++) list.Add(new object[] { modules[i], "M" + i });
			Assert.True(bo.ScanAllPrintModules(ref list));
			// Waits at most 10000 ms for OnScanCompleted before failing.
			Assert.True(done.WaitOne(10000), "scan completed");
			return bo;
		}

		public static clsSDKOCPrintBO NewBO()
		{
			clsSDKOCPrintBO bo = new clsSDKOCPrintBO(new ctrlAsynchronizer());
			// Fixed answers: not printing, false from OnCreateTreeFinish, true from
			// OnTreeUpdateFinish.
			bo.IsPrinting += delegate { return false; };
			bo.OnCreateTreeFinish += delegate { return false; };
			bo.OnTreeUpdateFinish += delegate { return true; };
			return bo;
		}

		public static TreeNode Tree(clsSDKOCPrintBO bo)
		{
			TreeNode root = null;
			bo.GetModulesTree(ref root);
			return root;
		}

		public static clsXMLCatalogEntry Tag(TreeNode node)
		{
			return (clsXMLCatalogEntry)node.Tag;
		}

		/// <summary>
		/// Runs action and closes every message box it opens; returns their captions.
		/// </summary>
		public static List<string> CloseMessageBoxes(Action action)
		{
			List<string> captions = new List<string>();
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			// A forms timer only ticks while a message loop runs, which a modal message box
			// provides.
			timer.Interval = 100;
			timer.Tick += delegate
			{
				// Iterates downward because Close can remove the form from OpenForms, shifting
				// later indexes.
				for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
				{
					captions.Add(Application.OpenForms[i].Text);
					Application.OpenForms[i].Close();
				}
			};
			timer.Start();
			try { action(); } finally { timer.Stop(); timer.Dispose(); }
			return captions;
		}

		/// <summary>
		/// Waits, bounded, for a handler to fire; returns what it was handed.
		/// </summary>
		public static T Wait<T>(Action<Action<T>> attach)
		{
			T value = default(T);
			ManualResetEvent fired = new ManualResetEvent(false);
			// value is assigned before Set, so the waiting thread reads the handed value once
			// released.
			attach(delegate(T v) { value = v; fired.Set(); });
			Assert.True(fired.WaitOne(10000), "event raised");
			return value;
		}
	}
}
