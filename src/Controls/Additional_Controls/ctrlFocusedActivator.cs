using System.Resources;
using System.Windows.Forms;

namespace SDKOCPrintGUI.Controls.Additional_Controls
{
    /// <summary>
    /// Summary description for ctrlFocusedActivator.
    /// </summary>
    public class ctrlFocusedActivator : System.Windows.Forms.UserControl
    {
        private AxAXACTIVATORLib.AxAxActivatorCtrl ctrlAxActivator;
        private SDKOCTitlePage.ctrlPrintSettings ctrlTitlePage;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public ctrlFocusedActivator(System.ComponentModel.IContainer container, System.Resources.ResourceManager resources)
        {
            InitializeComponent(resources);
        }

        public ctrlFocusedActivator(System.Resources.ResourceManager resources)
        {
            InitializeComponent(resources);
        }

        /// <summary>
        /// The title-page id is hosted directly; any other id is hosted through the ActiveX
        /// activator. An empty id leaves the panel with no hosted control.
        /// </summary>
        public void ActivateControl(string strProgId)
        {
            // first remove all other controls
            this.Controls.Clear();
            // add specific contol whatoever it is
            if (strProgId != "")
            {
                if (strProgId == "SDKOCTitlePage.ctrlPrintSettings")
                {
                    this.Controls.Add(this.ctrlTitlePage);
                }
                else
                {
                    this.Controls.Add(this.ctrlAxActivator);
                    ctrlAxActivator.ActivateControl(strProgId);
                }
            }
        }

        public void CloseControl()
        {
            // The control type is decided by the name of the first hosted control, if any.
            if (this.Controls.Count > 0 && this.Controls[0].Name == "ctrlPrintSettings")
            {
                this.Controls.Clear();
                this.Controls.Add(this.ctrlAxActivator);
            }
            ctrlAxActivator.CloseControl();
        }

        /// <summary>
        /// Returns the title-page control itself, or whatever interfaces the ActiveX activator
        /// exposes, or null when nothing is hosted.
        /// </summary>
        public object GetControlInterfaces()
        {
            if (this.Controls.Count == 0)
            {
                return null;
            }
            if (this.Controls[0].Name == "ctrlPrintSettings")
            {
                return this.ctrlTitlePage;
            }
            else
            {
                return ctrlAxActivator.GetControlInterfaces();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Either control may be detached from Controls, so each is disposed itself.
                ctrlAxActivator.Dispose();
                ctrlTitlePage.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        /// <param name="resources"></param>
        private void InitializeComponent(System.Resources.ResourceManager resources)
        {
            this.Name = "ctrlFocusedActivator";
            this.ctrlAxActivator = new AxAXACTIVATORLib.AxAxActivatorCtrl();
            this.ctrlTitlePage = new SDKOCTitlePage.ctrlPrintSettings();
            this.BackColor = System.Drawing.Color.FromArgb(70, 70, 70);
            this.Size = new System.Drawing.Size(452, 223);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(this.ctrlAxActivator);
            this.ctrlTitlePage.Size = new System.Drawing.Size(452, 223);
            this.ctrlTitlePage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlTitlePage.Enabled = true;
            this.ctrlTitlePage.Location = new System.Drawing.Point(1, 19);
            ((System.ComponentModel.ISupportInitialize)(this.ctrlAxActivator)).BeginInit();
            this.ctrlAxActivator.ContainingControl = this;
            this.ctrlAxActivator.Size = new System.Drawing.Size(452, 223);
            this.ctrlAxActivator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlAxActivator.Enabled = true;
            this.ctrlAxActivator.Location = new System.Drawing.Point(1, 19);
            this.ctrlAxActivator.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("ctrlAxActivator.OcxState")));
            ((System.ComponentModel.ISupportInitialize)(this.ctrlAxActivator)).EndInit();
        }
        #endregion

    }
}
