/*
 * Drives the tree view, the focus-aware controls and the activator through their protected
 * handlers and PreProcessMessage, so no real input is needed. Key builds a key-down message, Raise
 * calls a protected Control handler by reflection, and Node tags each node with a catalog entry
 * that carries only its enabled flag. HostedControl is a control the activator can find by its
 * ProgId, and it counts how often it is constructed.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SDKOCPrintGUI.Classes;
using SDKOCPrintGUI.Controls;
using SDKOCPrintGUI.Controls.Additional_Controls;
using Xunit;

namespace SDKOCPrintGUI.Tests
{
	[ProgId("SDKOCPrintGUI.Tests.Hosted")]
	public class HostedControl : UserControl
	{
		public static int Created;

		public HostedControl()
		{
			Created++;
		}
	}

	public class ControlTests
	{
		/// <summary>
		/// Win32 key-down message number; its wParam carries the key code.
		/// </summary>
		private const int WM_KEYDOWN = 0x0100;

		private static Message Key(Keys key)
		{
			return Message.Create(IntPtr.Zero, WM_KEYDOWN, (IntPtr)key, IntPtr.Zero);
		}

		private static void Raise(Control control, string method, EventArgs e)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}

		private static TreeNode Node(string text, bool enabled, params TreeNode[] children)
		{
			TreeNode node = new TreeNode(text, children);
			node.Tag = new clsXMLCatalogEntry { enabled = enabled };
			return node;
		}

		private static void ClickIcon(ctrlExTreeView tree, TreeNode node)
		{
			// Presses 10 pixels left of the node's text bounds and 5 pixels below their top, which
			// falls on the node's image.
			Raise(tree.TrMain, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, node.Bounds.X - 10, node.Bounds.Y + 5, 0));
		}

		[Fact]
		public void TreeViewTogglesNodesAndFollowsParentsAndChildren()
		{
			TreeNode c1 = Node("C1", true), c2 = Node("C2", true), d = Node("D", false), e = Node("E", true);
			TreeNode p = Node("P", true, c1, c2, d), q = Node("Q", false, e);
			// As the example builds it: a root holding a catalog whose two children are checked by
			// default, and a disabled child that is not.
			TreeNode l = Node("L", true, Node("L1", true), Node("L2", true)), lk = Node("LK", false), r = Node("R", true, l, lk);
			Support.Tag(l).selectedDefault = Support.Tag(lk).selectedDefault = false;
			using (Form form = new Form())
			{
				ctrlExTreeView tree = new ctrlExTreeView();
				Assert.Equal(6, tree.TrMain.ImageList.Images.Count);
				tree.Dock = DockStyle.Fill;
				form.Controls.Add(tree);
				tree.TrMain.Nodes.AddRange(new[] { p, q, r });
				tree.TrMain.ExpandAll();
				// Showing the form and pumping messages gives the nodes real bounds, which
				// ClickIcon needs.
				form.Show();
				Application.DoEvents();
				string seen = "";
				tree.OnSelectionChanged += delegate { seen += "selection "; };
				tree.OnChecked += delegate(ref TreeNode node, bool bChecked) { seen += node.Text + "=" + bChecked + " "; };
				tree.OnFocusLost += delegate { seen += "focus"; };

				ClickIcon(tree, c1);
				// A click raises OnSelectionChanged before OnChecked, and checking C1 alone also
				// changes the image of its parent P.
				Assert.Equal("selection C1=True ", seen);
				Assert.Equal(new[] { 1, 2 }, new[] { c1.ImageIndex, p.ImageIndex });

				tree.TrMain.SelectedNode = p;
				// Space toggles the selected node together with its children, but only P itself is
				// reported through OnChecked; the disabled D stays unchecked when P is checked
				// again.
				Raise(tree.TrMain, "OnKeyPress", new KeyPressEventArgs(' '));
				Assert.Equal(new[] { false, false, false }, new[] { p.Checked, c1.Checked, c2.Checked });
				Assert.Equal(0, p.ImageIndex);
				Raise(tree.TrMain, "OnKeyPress", new KeyPressEventArgs(' '));
				Assert.Equal(new[] { true, true, false }, new[] { c2.Checked, p.Checked, d.Checked });
				Assert.Equal(2, p.ImageIndex);
				Assert.Equal("selection C1=True selection P=False selection P=True ", seen);
				// Space, like a click, leaves a disabled entry as it is.
				tree.TrMain.SelectedNode = d;
				Raise(tree.TrMain, "OnKeyPress", new KeyPressEventArgs(' '));
				Assert.Equal(new[] { false, true }, new[] { d.Checked, p.Checked });
				Assert.Equal(2, p.ImageIndex);

				// E is enabled under the disabled Q: clicking it changes Q's image, a click on Q
				// still checks Q, and clicking E again gives another pair of indexes.
				ClickIcon(tree, e);
				Assert.Equal(new[] { 1, 4 }, new[] { e.ImageIndex, q.ImageIndex });
				ClickIcon(tree, q);
				Assert.True(q.Checked);
				ClickIcon(tree, e);
				Assert.Equal(new[] { 0, 3 }, new[] { e.ImageIndex, q.ImageIndex });

				// SynchronizeTree with the default selection sets the images of the example-like
				// subtree; the disabled, childless LK then ignores a click.
				Support.NewBO().SynchronizeTree(ref r, true);
				Assert.Equal(new[] { 1, 3 }, new[] { l.ImageIndex, lk.ImageIndex });
				ClickIcon(tree, lk);
				Assert.False(lk.Checked);

				tree.TrMain.Focus();
				Message tab = Key(Keys.Tab);
				// Tab is consumed by PreProcessMessage and reported through OnFocusLost.
				Assert.True(tree.TrMain.PreProcessMessage(ref tab));
				Assert.EndsWith("focus", seen);

				// Turning UserCheckBoxes off resets every image to index 0, yet a click still sets
				// Checked.
				tree.UserCheckBoxes = false;
				Assert.Equal(new[] { 0, 0 }, new[] { p.ImageIndex, c1.ImageIndex });
				ClickIcon(tree, c1);
				Assert.True(c1.Checked);
			}
		}

		[Fact]
		public void FocusedControlsTurnTabIntoFocusLost()
		{
			ctrlFocusedButton button = new ctrlFocusedButton();
			ctrlFocusedComboBox combo = new ctrlFocusedComboBox();
			string lost = "";
			button.OnFocusLost += delegate(object sender) { lost += "button "; };
			combo.OnFocusLost += delegate(object sender) { lost += "combo"; };
			Message tab = Key(Keys.Tab);
			Message letter = Key(Keys.A);

			// Both controls consume Tab and raise OnFocusLost, while any other key is left to
			// normal processing.
			Assert.True(button.PreProcessMessage(ref tab));
			Assert.True(combo.PreProcessMessage(ref tab));
			Assert.False(button.PreProcessMessage(ref letter));
			Assert.Equal("button combo", lost);

			ctrlFocusedTreeView tree = new ctrlFocusedTreeView();
			Keys pressed = Keys.None;
			tree.KeyDown += delegate(object sender, KeyEventArgs e) { pressed = e.KeyCode; };
			// The focused tree view also consumes Tab, but passes it to KeyDown instead of raising
			// a focus event.
			Assert.True(tree.PreProcessMessage(ref tab));
			Assert.Equal(Keys.Tab, pressed);
		}

		[Fact]
		public void ActivatorHostsTheTitlePageOrAControlById()
		{
			ctrlFocusedActivator activator = new ctrlFocusedActivator(new ResourceManager(typeof(ctrlExTreeView)));

			activator.ActivateControl("SDKOCTitlePage.ctrlPrintSettings");
			Assert.IsType<SDKOCTitlePage.ctrlPrintSettings>(activator.GetControlInterfaces());
			// The title page is hosted directly; the activator is not asked to load it.
			AxAXACTIVATORLib.AxAxActivatorCtrl ax = (AxAXACTIVATORLib.AxAxActivatorCtrl)typeof(ctrlFocusedActivator)
				.GetField("ctrlAxActivator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(activator);
			Assert.Null(ax.GetControlInterfaces());
			activator.CloseControl();
			// Closing the title page leaves the inner activator as the first child again.
			Assert.IsType<AxAXACTIVATORLib.AxAxActivatorCtrl>(activator.Controls[0]);

			int created = HostedControl.Created;
			// Any other id goes through the inner activator, which finds HostedControl by its
			// ProgId, creates one instance and docks it to fill.
			activator.ActivateControl("SDKOCPrintGUI.Tests.Hosted");
			HostedControl hosted = Assert.IsType<HostedControl>(activator.GetControlInterfaces());
			Assert.Equal(created + 1, HostedControl.Created);
			Assert.Equal(DockStyle.Fill, hosted.Dock);
			activator.CloseControl();
			Assert.Null(activator.GetControlInterfaces());

			// An id that fits no loaded control type leaves nothing hosted.
			activator.ActivateControl("No.Such.Control");
			Assert.Null(activator.GetControlInterfaces());

			// An empty id leaves nothing hosted.
			activator.ActivateControl("");
			Assert.Null(activator.GetControlInterfaces());
			activator.CloseControl();
		}
	}
}
