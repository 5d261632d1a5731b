/*
 * Wraps a tree view in two padded panels and draws its own three-state check boxes as node images
 * from an image list. Indexes 0 to 2 are empty, checked and partly checked, and 3 to 5 are the
 * same for disabled entries. Clicking a node's icon or pressing the space bar toggles the node.
 * checkNodes then pushes the state down to enabled children and up to parents, while updateIcons
 * recomputes each icon from its children. OnSelectionChanged fires before each user toggle and
 * OnChecked after it; a Tab key-down in the inner tree raises OnFocusLost.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SDKOCPrintGUI.Controls
{
    /// <summary>
    /// Summary description for ctrlExTreeView.
    /// </summary>
    [ComVisible(false)]
    public class ctrlExTreeView : System.Windows.Forms.UserControl
    {
        private Font localFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)0));

        /// <summary>
        /// Each disabled image sits exactly c_idxDisabledEmpty above its enabled one, which
        /// updateIcons relies on when it adds its offset.
        /// </summary>
        private const int c_idxEmpty = 0;
        private const int c_idxChecked = 1;
        private const int c_idxGray = 2;
        private const int c_idxDisabledEmpty = 3;
        private const int c_idxDisabledChecked = 4;
        private const int c_idxDisabledGray = 5;

        /// <summary>
        /// Shift added to the click x before it is tested against the icon area to the left of a
        /// node's text.
        /// </summary>
        private const int c_iIconOffset = 4;
        /// <summary>
        /// Left dock padding of the outer panel, also used as the initial x of the inner panel.
        /// </summary>
        private const int c_iDefLeftDock = 12;

        #region Events
        /// <summary>
        /// Raised after a user toggle with the node and its new checked state.
        /// </summary>
        public delegate void delOnChecked(ref TreeNode node, bool bChecked);
        public event delOnChecked OnChecked;

        public delegate void delOnFocusLost(object sender);
        public delegate void delOnSelectionChanged();

        public event delOnSelectionChanged OnSelectionChanged;
        public event delOnFocusLost OnFocusLost;

        #endregion Events

        /// <summary>
        /// raises the event focusLost
        /// </summary>
        private void raiseFocusEvent()
        {
            if (OnFocusLost != null)
            {
                OnFocusLost(this);
            }
        }

        #region member

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList _imgListCheckBoxes;

        private bool _bUserCheckBoxes = true;
        /// <summary>
        /// Re-entrancy guard for checkNodes. Setting Checked during propagation raises AfterCheck,
        /// whose handler would otherwise start a second, nested propagation.
        /// </summary>
        private bool _bChecking;

        private System.Windows.Forms.Panel pnlBase;
        private System.Windows.Forms.Panel pnlTrendBack;

        public Additional_Controls.ctrlFocusedTreeView TrMain;

        /// <summary>
        /// When true, Focused reports true whatever the real focus is.
        /// </summary>
        private bool m_bFocused = false;

        #endregion


        public ctrlExTreeView()
        {
            InitializeComponent();

            TrMain.AfterCheck +=
                new TreeViewEventHandler(TrMain_AfterCheck);
            TrMain.MouseDown +=
                new MouseEventHandler(TrMain_MouseDown);
            TrMain.KeyPress +=
                new KeyPressEventHandler(TrMain_KeyPress);
            // Node images come from the check-box image list, so each node's ImageIndex doubles as
            // its check icon.
            TrMain.ImageList = _imgListCheckBoxes;


            TrMain.KeyDown += new KeyEventHandler(TrMain_KeyDown);

            this._bChecking = false;
        }

        /// <summary>
        /// dispose this instance
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                localFont.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ctrlExTreeView));
            this._imgListCheckBoxes = new System.Windows.Forms.ImageList(this.components);
            this.pnlBase = new System.Windows.Forms.Panel();
            this.pnlTrendBack = new System.Windows.Forms.Panel();
            this.TrMain = new Additional_Controls.ctrlFocusedTreeView();
            this.pnlBase.SuspendLayout();
            this.pnlTrendBack.SuspendLayout();
            this.SuspendLayout();
            // 
            // _imgListCheckBoxes
            // 
            this._imgListCheckBoxes.ImageSize = new System.Drawing.Size(16, 16);
            this._imgListCheckBoxes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imgListCheckBoxes.ImageStream")));
            this._imgListCheckBoxes.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // pnlBase
            // 
            this.pnlBase.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlBase.Controls.Add(this.pnlTrendBack);
            this.pnlBase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBase.DockPadding.Bottom = 2;
            this.pnlBase.DockPadding.Left = c_iDefLeftDock;
            this.pnlBase.DockPadding.Right = 2;
            this.pnlBase.DockPadding.Top = 2;
            this.pnlBase.Location = new System.Drawing.Point(1, 1);
            this.pnlBase.Name = "pnlBase";
            this.pnlBase.Size = new System.Drawing.Size(334, 334);
            this.pnlBase.TabIndex = 1;
            this.pnlBase.Font = localFont;
            // 
            // pnlTrendBack
            // 
            this.pnlTrendBack.BackColor = System.Drawing.Color.Gainsboro;
            this.pnlTrendBack.Controls.Add(this.TrMain);
            this.pnlTrendBack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTrendBack.DockPadding.All = 1;
            this.pnlTrendBack.Location = new System.Drawing.Point(c_iDefLeftDock, 2);
            this.pnlTrendBack.Name = "pnlTrendBack";
            this.pnlTrendBack.Size = new System.Drawing.Size(320, 330);
            this.pnlTrendBack.TabIndex = 2;
            this.pnlTrendBack.Font = localFont;
            // 
            // TrMain
            // 
            this.TrMain.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TrMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TrMain.HideSelection = false;
            this.TrMain.ImageIndex = -1;
            this.TrMain.Location = new System.Drawing.Point(1, 1);
            this.TrMain.Name = "TrMain";
            this.TrMain.SelectedImageIndex = -1;
            this.TrMain.Size = new System.Drawing.Size(318, 328);
            this.TrMain.TabIndex = 0;
            this.TrMain.Font = localFont;
            // 
            // ctrlExTreeView
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.pnlBase);
            this.DockPadding.All = 1;
            this.Name = "ctrlExTreeView";
            this.Size = new System.Drawing.Size(336, 336);
            this.Font = localFont;
            this.pnlBase.ResumeLayout(false);
            this.pnlTrendBack.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Properties

        /// <summary>
        /// enables or disables checkBoxes
        /// </summary>
        public bool UserCheckBoxes
        {
            get
            {
                return _bUserCheckBoxes;
            }
            set
            {
                // Any change, on or off, resets every node's icon to the empty image; later checks
                // redraw the icons.
                _bUserCheckBoxes = value;
                clearImages(TrMain.Nodes);
            }
        }

        /// <summary>
        /// returns true if focused
        /// </summary>
        /// <value></value>
        public override bool Focused
        {
            // A set m_bFocused overrides the base check, which reports only whether this control
            // itself has focus.
            get
            {
                if (m_bFocused)
                {
                    return true;
                }
                else
                {
                    return base.Focused;
                }
            }
        }

        #endregion

        #region Control Events

        private void TrMain_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // AfterCheck also fires for Checked changes made during propagation; there _bChecking
            // makes checkNodes return at once, and only the icon is refreshed.
            checkNodes(e.Node);
            if (_bUserCheckBoxes)
            {
                updateIcons(e.Node);
            }
        }

        private void TrMain_MouseDown(object sender, MouseEventArgs e)
        {
            if (_bUserCheckBoxes)
            {
                TreeNode node = TrMain.GetNodeAt(e.X, e.Y);
                if (node != null && isIconClicked(e.X, e.Y, node))
                {
                    // Only enabled icons (indexes 0 to 2) respond; a click on a disabled entry is
                    // ignored.
                    if (node.ImageIndex < c_idxDisabledEmpty)
                    {
                        if (OnSelectionChanged != null)
                        {
                            OnSelectionChanged();
                        }

                        // Flipping Checked raises AfterCheck, which already propagates the change;
                        // the checkNodes call below repeats the propagation with the final state.
                        if (node.Checked)
                        {
                            node.Checked = false;
                        }
                        else
                        {
                            node.Checked = true;
                        }

                        checkNodes(node);

                        //raise event
                        if (OnChecked != null)
                        {
                            OnChecked(ref node, node.Checked);
                        }
                    }
                }
            }
        }

        private void TrMain_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_bUserCheckBoxes)
            {
                if (e.KeyChar == ' ')
                {
                    TreeNode current = TrMain.SelectedNode;
                    // As with a click, only enabled icons (indexes 0 to 2) toggle.
                    if (current != null && current.ImageIndex < c_idxDisabledEmpty)
                    {
                        if (OnSelectionChanged != null)
                        {
                            OnSelectionChanged();
                        }

                        if (current.Checked)
                        {
                            current.Checked = false;
                            updateIcons(current);
                        }
                        else
                        {
                            current.Checked = true;
                        }
                        checkNodes(current);

                        //raise event
                        if (OnChecked != null)
                        {
                            OnChecked(ref current, current.Checked);
                        }
                        return;
                    }
                }
                else
                {
                    // Other keys are forwarded as this control's own KeyPress event. With check
                    // boxes off, nothing is forwarded, and a space on a disabled node is
                    // swallowed.
                    OnKeyPress(e);
                }
            }
        }

        #endregion Control Events

        #region Private Methods

        /// <summary>
        /// Tests whether a point falls on the icon drawn just left of the node's bounds, using the
        /// image width in both directions. For example, with Bounds at (40, 20) and 16-pixel
        /// images, x = 30 becomes 34, which lies inside 24..40, and y = 25 lies inside 20..36, so
        /// it is a hit. x = 37 becomes 41 and misses.
        /// </summary>
        private bool isIconClicked(int x, int y, TreeNode node)
        {
            bool ret = false;
            x += c_iIconOffset;
            if (node.Bounds.X > x)
            {
                if ((node.Bounds.X - _imgListCheckBoxes.ImageSize.Width) < x)
                {
                    if (node.Bounds.Y < y)
                    {
                        if ((node.Bounds.Y + _imgListCheckBoxes.ImageSize.Width) > y)
                        {

                            ret = true;
                        }
                    }
                }
            }
            return (ret);
        }

        /// <summary>
        /// function for checking child and parent nodes
        /// </summary>
        /// <param name="node"></param>
        private void checkNodes(TreeNode node)
        {
            // Children are set first, so that when parents are recalculated the subtree's icons
            // already show the new state.
            if (!_bChecking)
            {
                _bChecking = true;
                checkChilds(node, node.Checked);
                checkParents(node, node.Checked);
                _bChecking = false;
            }
        }

        /// <summary>
        /// Picks a node's icon. A leaf shows empty or checked. A parent shows checked when every
        /// child icon is checked, empty when every child icon is empty, and partly checked
        /// otherwise. A Tag entry whose Enabled is false adds the disabled offset of 3. Child icons
        /// are read instead of their Checked flags, so children must be updated first. For example,
        /// children at 1, 4 and 0 give two checked and one empty out of three, so an enabled parent
        /// gets 2 and a disabled one gets 5.
        /// </summary>
        private void updateIcons(TreeNode node)
        {
            int iOffset = c_idxEmpty;
            SDKOCPrintGUI.Classes.clsXMLCatalogEntry val = null;
            try
            {
                // The cast sits in a try, so a Tag of another type counts as an enabled entry,
                // just like a null Tag.
                val = (SDKOCPrintGUI.Classes.clsXMLCatalogEntry)node.Tag;
            }
            catch { }
            if (val != null)
            {
                if (!val.Enabled)
                {
                    iOffset = c_idxDisabledEmpty;
                }
            }

            if (node.Nodes.Count == 0)
            {
                if (!node.Checked)
                {
                    node.ImageIndex = iOffset;
                    node.SelectedImageIndex = iOffset;
                    return;
                }
                else
                {
                    node.ImageIndex = iOffset + c_idxChecked;
                    node.SelectedImageIndex = iOffset + c_idxChecked;
                    return;
                }
            }
            else
            {
                int iEmptyChilds = 0;
                int iCheckedChilds = 0;
                foreach (TreeNode child in node.Nodes)
                {
                    // An index at or below 0 also counts an unset image (-1) as empty.
                    if (child.ImageIndex <= c_idxEmpty || child.ImageIndex == c_idxDisabledEmpty)
                    {
                        iEmptyChilds++;
                    }

                    if (child.ImageIndex == c_idxChecked || child.ImageIndex == c_idxDisabledChecked)
                    {
                        iCheckedChilds++;
                    }
                }
                node.ImageIndex = iOffset + c_idxGray;
                node.SelectedImageIndex = iOffset + c_idxGray;
                if (iCheckedChilds == node.Nodes.Count)
                {
                    node.ImageIndex = iOffset + c_idxChecked;
                    node.SelectedImageIndex = iOffset + c_idxChecked;
                }
                if (iEmptyChilds == node.Nodes.Count)
                {
                    node.ImageIndex = iOffset + c_idxEmpty;
                    node.SelectedImageIndex = iOffset + c_idxEmpty;
                }
            }
        }

        /// <summary>
        /// check and update parent nodes
        /// </summary>
        /// <param name="nodeRoot"></param>
        /// <param name="bChecked"></param>
        private void checkParents(TreeNode nodeRoot, bool bChecked)
        {
            // Checking a node checks every ancestor up to the root.
            if (bChecked)
            {
                nodeRoot.Checked = bChecked;
                // Mono raises AfterCheck only on a change, so the icon is refreshed here.
                updateIcons(nodeRoot);
                if (nodeRoot.Parent != null)
                {
                    checkParents(nodeRoot.Parent, bChecked);
                }
            }
            else
            {
                // Unchecking keeps the parent checked while any sibling is still checked;
                // otherwise the parent is unchecked and the same test repeats one level up. For
                // example, unchecking one of two checked siblings leaves their parent checked with
                // a partly checked icon.
                TreeNode parentNode = nodeRoot.Parent;
                if (parentNode != null)
                {
                    bool bAnyChildChecked = false;
                    foreach (TreeNode _node in parentNode.Nodes)
                    {
                        if (_node.Checked)
                        {
                            bAnyChildChecked = true;
                        }
                    }

                    if (bAnyChildChecked)
                    {
                        parentNode.Checked = true;
                        checkParents(parentNode, true);
                    }
                    else
                    {
                        parentNode.Checked = false;
                        checkParents(parentNode, false);
                    }
                    updateIcons(parentNode);
                }
            }
        }

        /// <summary>
        /// check and update child nodes
        /// </summary>
        /// <param name="nodeRoot"></param>
        /// <param name="bChecked"></param>
        private void checkChilds(TreeNode nodeRoot, bool bChecked)
        {
            if (nodeRoot.Nodes.Count > 0)
            {
                foreach (TreeNode node in nodeRoot.Nodes)
                {
                    // A disabled child keeps its own checked state and its subtree is left alone;
                    // only its icon is refreshed.
                    bool bClick = true;
                    SDKOCPrintGUI.Classes.clsXMLCatalogEntry val = (SDKOCPrintGUI.Classes.clsXMLCatalogEntry)node.Tag;
                    if (val != null)
                    {
                        if (!val.Enabled)
                        {
                            bClick = false;
                        }
                    }
                    if (bClick)
                    {
                        checkChilds(node, bChecked);
                    }
                    else
                    {
                        // No AfterCheck comes for a skipped child, so its icon is set here.
                        updateIcons(node);
                    }
                }
            }
            // The node itself is set after its children, so updateIcons sees their new icons.
            nodeRoot.Checked = bChecked;
            updateIcons(nodeRoot);
        }

        /// <summary>
        /// Resets every node at every depth to the empty image without changing Checked.
        /// </summary>
        private void clearImages(TreeNodeCollection node)
        {
            if (node.Count > 0)
            {
                foreach (TreeNode n in node)
                {
                    n.ImageIndex = c_idxEmpty;
                    n.SelectedImageIndex = c_idxEmpty;
                    clearImages(n.Nodes);
                }
            }
        }
        #endregion Private Methods

        private void TrMain_KeyDown(object sender, KeyEventArgs e)
        {
            // Receives the Tab key-down that the inner tree builds itself, and raises OnFocusLost
            // only while the tree holds focus.
            if (e.KeyCode == Keys.Tab && TrMain.Focused)
            {
                raiseFocusEvent();
            }
        }
    }
}
