/*
 * Tests clsSDKOCPrintBO end to end with TestModule and ParentModule objects that record the calls
 * they receive. Most tests first call Scan, which yields a BO with its catalogs loaded, then build
 * the tree through Tree and read each node's clsXMLCatalogEntry through Tag. The scan and the
 * reactions to module callbacks run on worker threads. Tests therefore wait on events, the Wait
 * helper or a spin, each with a 10 second limit, before they assert.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using SDKOCPRINTTYPELIBLib;
using SDKOCPrintGUI.Classes;
using SDKOCPrintGUI.Classes.Data;
using Xunit;
using static SDKOCPrintGUI.Tests.Support;

namespace SDKOCPrintGUI.Tests
{
	public class PrintBOTests
	{
		/// <summary>
		/// A catalog with root entry A and children A1, selected by default, and A2; EntryB is a
		/// bare entry with no catalog around it.
		/// </summary>
		private static readonly string CatalogA = Catalog("A", Entry("A", "Module A", Entry("A1", "Part 1", selectedDefault: true) + Entry("A2", "Part 2")));
		private static readonly string EntryB = Entry("B", "Module B", selectedDefault: true);

		[Fact]
		public void ScanNotifiesEveryPrintModuleInTwoPasses()
		{
			TestModule a = new TestModule(CatalogA);
			TestModule sub = new TestModule(Entry("S", "Sub"));
			ParentModule parent = new ParentModule(EntryB, sub);
			clsSDKOCPrintBO bo = NewBO();
			int created = 0;
			List<int> treeUpdates = new List<int>();
			bo.OnCreateTree += delegate { created++; };
			bo.OnTreeUpdateFinish += delegate(int i) { treeUpdates.Add(i); return true; };
			ManualResetEvent done = new ManualResetEvent(false);
			bo.OnScanCompleted += delegate { done.Set(); };
			ArrayList list = new ArrayList();
			list.Add(new object[] { a, "A" });
			list.Add(new object[] { parent, "B" });
			// An item whose object lacks the print interface is skipped without stopping the scan.
			list.Add(new object[] { "no print interface", "X" });

			Assert.True(bo.ScanAllPrintModules(ref list));
			Assert.True(done.WaitOne(10000));

			// Three tree creations and tree updates numbered 1 to 3 count the two print modules
			// plus the sub-module; each of them is notified, asked for its catalog and then handed
			// the BO as callback, in that order.
			Assert.Equal(3, created);
			Assert.Equal(new[] { 1, 2, 3 }, treeUpdates.ToArray());
			foreach (TestModule module in new[] { a, parent, sub })
			{
				Assert.Equal(new[] { "MONITOR_THE_EVTENIA_REGISTRY", "GetPrintCatalog", "CALLBACK_POINTER" }, module.Calls.ToArray());
				Assert.Same(bo, module.Callback);
			}
			// The sub-module's catalog becomes a top-level node after its parent's.
			Assert.Equal(new[] { "Module A", "Module B", "Sub" }, Texts(Tree(bo).Nodes));
		}

		[Fact]
		public void ScanGivesAFailingModuleAnErrorCatalog()
		{
			TestModule notifyFails = new TestModule(EntryB) { NotifyError = new System.Exception("notify") };
			TestModule catalogFails = new TestModule(EntryB) { CatalogError = new System.Exception("catalog") };
			TestModule subFails = new TestModule(EntryB) { CatalogError = new System.Exception("sub") };
			TestModule subGood = new TestModule(Entry("S", "Sub"));
			ParentModule parent = new ParentModule(CatalogA, subFails, subGood);

			// M0 has no print interface and is dropped; a sub-module is described by its parent's id.
			TreeNode root = Tree(Scan("no print interface", notifyFails, catalogFails, parent));

			// When Notify throws, the catalog is never asked for.
			Assert.DoesNotContain("GetPrintCatalog", notifyFails.Calls);
			Assert.Equal(new[] { "M1", "M2", "Module A", "M3", "Sub" }, Texts(root.Nodes));
			object[] modules = { notifyFails, catalogFails, parent, subFails, subGood };
			// Every node, failed or not, keeps its module in ModulePrint; the failed ones at
			// positions 0, 1 and 3 are disabled with StatusError.
			for (int i = 0; i < modules.Length; i++) Assert.Same(modules[i], Tag(root.Nodes[i]).ModulePrint);
			foreach (int i in new[] { 0, 1, 3 })
			{
				Assert.False(Tag(root.Nodes[i]).enabled);
				Assert.Equal(EnumStatusType.StatusError, Tag(root.Nodes[i]).PrintData.ModuleStatus.Status);
			}
		}

		[Fact]
		public void ModulesTreeHasOneNodePerCatalogWithItsEntries()
		{
			TestModule a = new TestModule(CatalogA);
			TreeNode root = Tree(Scan(a, new TestModule(EntryB)));

			// The root carries the localized document root label; a wrapped catalog becomes one
			// node with a child per entry, and its XMLDefinition keeps the PrintCatalog element.
			Assert.Equal(LocHelper.GetString(LocHelper.c_sLabelDocumentRoot), root.Text);
			TreeNode nodeA = root.Nodes[0];
			Assert.Equal(new[] { "Part 1", "Part 2" }, Texts(nodeA.Nodes));
			Assert.Same(a, Tag(nodeA).ModulePrint);
			Assert.Equal("A2", Tag(nodeA.Nodes[1]).PrintData.ModuleData.id);
			Assert.StartsWith("<PrintCatalog id=\"A\">", Tag(nodeA).XMLDefinition);
			Assert.Equal("B", Tag(root.Nodes[1]).name);
		}

		[Fact]
		public void ModulesTreeReportsEmptyAndBrokenCatalogsAndKeepsTheOthers()
		{
			clsSDKOCPrintBO bo = Scan(new TestModule(""), new TestModule(EntryB), new TestModule("<PrintCatalogEntry>"));
			TreeNode root = null;

			// The empty and the malformed catalog each raise a message box, closed by
			// CloseMessageBoxes; only B reaches the tree.
			List<string> boxes = CloseMessageBoxes(delegate { bo.GetModulesTree(ref root); });

			Assert.Equal(2, boxes.Count);
			Assert.Equal(new[] { "Module B" }, Texts(root.Nodes));
		}

		[Fact]
		public void SynchronizeTreeChecksTheDefaultSelection()
		{
			clsSDKOCPrintBO bo = Scan(new TestModule(CatalogA));
			TreeNode root = Tree(bo);
			TreeNode a = root.Nodes[0];

			// Without the default flag no node is checked; with it A1 is checked and marked for
			// printing, while A2 and the module node A are not.
			bo.SynchronizeTree(ref root, false);
			Assert.False(a.Nodes[0].Checked);

			bo.SynchronizeTree(ref root, true);
			Assert.True(a.Nodes[0].Checked);
			Assert.True(Tag(a.Nodes[0]).selectedForPrinting);
			Assert.False(a.Nodes[1].Checked);
			Assert.False(Tag(a).selectedForPrinting);
		}

		[Fact]
		public void UpdateChildsPushesSettingsToEnabledEntries()
		{
			string catalog = Catalog("A", Entry("A", "Module A", Entry("A1", "On") + Entry("A2", "Off", enabled: false)));
			clsSDKOCPrintBO bo = Scan(new TestModule(catalog));
			TreeNode a = Tree(bo).Nodes[0];
			Tag(a).ColorPrinting = true;
			Tag(a).PaperOrientation = enumOrinentationType.landscape;

			// UpdateChilds copies the named property from A to each enabled child and rewrites
			// that child's XMLDefinition; the disabled A2 keeps colour off and portrait.
			bo.UpdateChilds(ref a, "ColorPrinting");
			bo.UpdateChilds(ref a, "PaperOrientation");

			Assert.True(Tag(a.Nodes[0]).ColorPrinting);
			Assert.Equal(enumOrinentationType.landscape, Tag(a.Nodes[0]).PaperOrientation);
			Assert.Contains("colorPrint=\"true\" ocxProgID=\"\" externalPrintEngine=\"\" orientation=\"landscape\"", Tag(a.Nodes[0]).XMLDefinition);
			Assert.StartsWith("<PrintCatalog", Tag(a).XMLDefinition);
			Assert.False(Tag(a.Nodes[1]).ColorPrinting);
			Assert.Contains("orientation=\"portrait\"", Tag(a.Nodes[1]).XMLDefinition);
		}

		[Fact]
		public void UpdateCatalogDataMergesNewDataAndKeepsTheSelection()
		{
			TestModule module = new TestModule(CatalogA);
			clsSDKOCPrintBO bo = Scan(module);
			TreeNode a = Tree(bo).Nodes[0];
			Tag(a.Nodes[0]).selectedForPrinting = true;
			string changed = Catalog("A", Entry("A", "Module A", Entry("A1", "Part one", status: "StatusPrinting")));

			// With true, node texts are rebuilt as description plus bracketed status, and the
			// user's selection and the module stay. Entries missing from the new catalog keep
			// their nodes.
			bo.UpdateCatalogData(ref a, changed, true);

			Assert.Equal("Module A [Initialized]", a.Text);
			Assert.Equal("Part one [Printing]", a.Nodes[0].Text);
			Assert.True(Tag(a.Nodes[0]).selectedForPrinting);
			Assert.Same(module, Tag(a).ModulePrint);
			// A2 is missing from the new catalog: its node stays as it was.
			Assert.Equal("Part 2", a.Nodes[1].Text);
			Assert.Equal("A2", Tag(a.Nodes[1]).PrintData.ModuleData.id);

			// With false the node text keeps its old description and status, while the entry still
			// takes the new StatusError.
			bo.UpdateCatalogData(ref a, Catalog("A", Entry("A", "Renamed", status: "StatusError")), false);
			Assert.Equal("Module A [Initialized]", a.Text);
			Assert.Equal(EnumStatusType.StatusError, Tag(a).PrintData.ModuleStatus.Status);
		}

		[Fact]
		public void StatusChangeIsStoredInTheCatalog()
		{
			// Eight modules; seven status callbacks are fired back to back, and each must reach
			// OnUpdateTreeNodeStatus and the stored catalog.
			object[] modules = new object[8];
			modules[0] = new TestModule(CatalogA);
			modules[1] = new TestModule(EntryB);
			for (int i = 2; i < modules.Length; i++) modules[i] = new TestModule(Entry("C" + i, "Module C" + i, selectedDefault: true));
			clsSDKOCPrintBO bo = Scan(modules);
			List<string> changed = new List<string>();
			bo.OnUpdateTreeNodeStatus += delegate(string id, enumModuleStatus status) { lock (changed) changed.Add(id + " " + status); };

			// Callbacks that arrive together are all stored.
			bo.OnStatusChanged("B", enumModuleStatus.StatusPrinting);
			for (int i = 2; i < modules.Length; i++) bo.OnStatusChanged("C" + i, enumModuleStatus.StatusPrinting);
			// Waits for seven events: one for B and one for each of C2 to C7.
			SpinWait.SpinUntil(delegate { lock (changed) return changed.Count == modules.Length - 1; }, 10000);

			Assert.Contains("B StatusPrinting", changed);
			TreeNode root = null;
			// Building the tree raises no message box, and each changed entry is disabled, not
			// selected by default, and shows StatusPrinting.
			Assert.Empty(CloseMessageBoxes(delegate { root = Tree(bo); }));
			for (int i = 1; i < modules.Length; i++)
			{
				clsXMLCatalogEntry entry = Tag(root.Nodes[i]);
				Assert.Equal(EnumStatusType.StatusPrinting, entry.PrintData.ModuleStatus.Status);
				Assert.False(entry.enabled);
				Assert.False(entry.selectedDefault);
			}
		}

		[Fact]
		public void CatalogChangeFetchesTheNewCatalog()
		{
			TestModule a = new TestModule(CatalogA);
			clsSDKOCPrintBO bo = Scan(a, new TestModule(EntryB));
			a.Catalog = Catalog("A", Entry("A", "Module A new"));

			string[] update = Wait<string[]>(delegate(System.Action<string[]> fired)
			{
				bo.OnUpdateTreeNode += delegate(string id, string xml) { fired(new[] { id, xml }); };
				// A catalog change makes the BO fetch the module's new catalog and pass it with
				// the id to OnUpdateTreeNode; the next tree shows the new description.
				bo.OnPrintCatalogChanged("A");
			});

			Assert.Equal(new[] { "A", a.Catalog }, update);
			Assert.Equal("Module A new", Tree(bo).Nodes[0].Text);
		}

		[Fact]
		public void CatalogChangeWhilePrintingIsReplayedLater()
		{
			TestModule b = new TestModule(EntryB);
			clsSDKOCPrintBO bo = Scan(b);
			bool printing = true;
			// The last handler attached gives the answer.
			bo.IsPrinting += delegate { return printing; };
			List<string> updates = new List<string>();
			ManualResetEvent fired = new ManualResetEvent(false);
			bo.OnUpdateTreeNode += delegate(string id, string xml) { updates.Add(id); fired.Set(); };
			b.Catalog = Entry("B", "Module B new");

			bo.OnPrintCatalogChanged("B");
			// While IsPrinting answers true the change is held back; RefreshPrintCatalogChanges
			// delivers it exactly once after printing ends.
			Assert.False(fired.WaitOne(300));
			printing = false;
			bo.RefreshPrintCatalogChanges();

			Assert.True(fired.WaitOne(10000));
			Assert.Equal(new[] { "B" }, updates.ToArray());
			Assert.Equal("Module B new", Tree(bo).Nodes[0].Text);
		}

		[Fact]
		public void CatalogChangeOfAFailingModuleFreezesIt()
		{
			TestModule a = new TestModule(CatalogA);
			clsSDKOCPrintBO bo = Scan(a);
			a.CatalogError = new System.Exception("gone");

			string xml = Wait<string>(delegate(System.Action<string> fired)
			{
				bo.OnUpdateTreeNode += delegate(string id, string x) { fired(x); };
				bo.OnPrintCatalogChanged("A");
			});

			// When the new catalog cannot be fetched, the update carries a frozen catalog: the id
			// gets the freeze suffix, the children are dropped, and the entry is disabled.
			Assert.Contains("<PrintCatalog id=\"Afreeze\">", xml);
			Assert.DoesNotContain("A1", xml);
			TreeNode node = Tree(bo).Nodes[0];
			Assert.False(Tag(node).enabled);
			Assert.Empty(node.Nodes);
		}

		[Fact]
		public void FreezingAnEntryMarksItAsErrorThenReportsIt()
		{
			clsSDKOCPrintBO bo = Scan(new TestModule(CatalogA));
			List<string> events = new List<string>();
			ManualResetEvent done = new ManualResetEvent(false);
			bo.OnUpdateTreeNode += delegate(string id, string xml) { events.Add(id + " " + xml); };
			bo.OnSetTreeNodeToError += delegate { events.Add("error"); done.Set(); };

			// Freezing A1 sends one update for module A, in which A1 has id A1freeze and
			// StatusError, and only then raises OnSetTreeNodeToError; A keeps both child nodes.
			bo.OnSetPrintCatalogEntryToError("A1", false);

			Assert.True(done.WaitOne(10000));
			Assert.Equal(2, events.Count);
			Assert.StartsWith("A <PrintCatalog id=\"Afreeze\">", events[0]);
			Assert.Contains("<ModuleData moduleData=\"data-A1\" id=\"A1freeze\" displayInterfacePtr=\"\" /><ModuleStatus Status=\"StatusError\" />", events[0]);
			Assert.Equal("error", events[1]);
			TreeNode a = Tree(bo).Nodes[0];
			Assert.False(Tag(a.Nodes[0]).enabled);
			Assert.Equal(2, a.Nodes.Count);
		}

		[Fact]
		public void ModuleProgressErrorAndMessagesReachTheEvents()
		{
			clsSDKOCPrintBO bo = NewBO();
			// With no OnModuleUserMessage handler the answer is the enum default.
			Assert.Equal(default(enumSDKMessageBoxButton), bo.OnUserMessage("A", "?", enumSDKMessageBoxTypes.SDKMessageBoxQuestion,
				enumSDKMessageBoxButtonGroup.SDKMessageBoxYesNo, enumSDKMessageBoxButton.SDKMessageBoxButtonYes));
			List<string> seen = new List<string>();
			bo.OnPrintModuleProgress += delegate(string id, int pos, string message) { seen.Add(id + pos + message); };
			bo.OnModuleError += delegate(string message) { seen.Add(message); };
			bo.OnModuleUserMessage += delegate(string id, string message, enumSDKMessageBoxTypes type,
				enumSDKMessageBoxButtonGroup buttons, enumSDKMessageBoxButton defaultButton)
			{
				seen.Add(id + message + type + buttons + defaultButton);
				return enumSDKMessageBoxButton.SDKMessageBoxButtonNo;
			};

			// Progress, errors and user messages are forwarded with their arguments, and the
			// handler's answer is returned to the module.
			bo.OnProgress("A", 40, "half");
			bo.OnError("A", "broken");
			enumSDKMessageBoxButton answer = bo.OnUserMessage("A", "Go on?", enumSDKMessageBoxTypes.SDKMessageBoxQuestion,
				enumSDKMessageBoxButtonGroup.SDKMessageBoxYesNo, enumSDKMessageBoxButton.SDKMessageBoxButtonYes);

			Assert.Equal(enumSDKMessageBoxButton.SDKMessageBoxButtonNo, answer);
			Assert.Equal(new[] { "A40half", "broken", "AGo on?SDKMessageBoxQuestionSDKMessageBoxYesNoSDKMessageBoxButtonYes" }, seen.ToArray());
		}

		[Fact]
		public void StopEndsTheScanAndClearEmptiesTheTree()
		{
			TestModule first = new TestModule(EntryB);
			TestModule second = new TestModule(EntryB);
			clsSDKOCPrintBO bo = NewBO();
			bool released = false;
			AutoResetEvent asked = new AutoResetEvent(false);
			// The answer is taken before signalling, so a release made after the wake-up is seen at the next ask.
			bo.OnTreeUpdateFinish += delegate { bool answer = released; asked.Set(); return answer; };
			ManualResetEvent done = new ManualResetEvent(false);
			bo.OnScanCompleted += delegate { done.Set(); };
			ArrayList list = new ArrayList();
			list.Add(new object[] { first, "1" });
			list.Add(new object[] { second, "2" });
			Assert.True(bo.ScanAllPrintModules(ref list));
			// The scan is held at its first ask, which answers false.
			Assert.True(asked.WaitOne(10000));

			bo.StopInitialization();
			released = true;

			// After the stop the scan asks once more but never completes, the second module never
			// gets its callback, and a new scan on this BO is refused.
			Assert.True(asked.WaitOne(10000));
			Assert.False(done.WaitOne(500));
			Assert.DoesNotContain("CALLBACK_POINTER", second.Calls);
			Assert.False(bo.ScanAllPrintModules(ref list));

			clsSDKOCPrintBO scanned = Scan(first);
			// ClearAllPrintModules leaves an empty tree.
			scanned.ClearAllPrintModules();
			Assert.Empty(Tree(scanned).Nodes);

			// A scan after the clear labels its error entry with its own id.
			ManualResetEvent rescanned = new ManualResetEvent(false);
			scanned.OnScanCompleted += delegate { rescanned.Set(); };
			ArrayList again = new ArrayList();
			again.Add(new object[] { new TestModule(EntryB) { CatalogError = new System.Exception("catalog") }, "secondFail" });
			Assert.True(scanned.ScanAllPrintModules(ref again));
			Assert.True(rescanned.WaitOne(10000));
			Assert.Equal("secondFail", Tree(scanned).Nodes[0].Text);
		}

		/// <summary>
		/// Node texts in order, so a collection can be compared with one array.
		/// </summary>
		private static string[] Texts(TreeNodeCollection nodes)
		{
			string[] texts = new string[nodes.Count];
			for (int i = 0; i < nodes.Count; i++) texts[i] = nodes[i].Text;
			return texts;
		}
	}
}
