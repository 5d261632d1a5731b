using SDKOCPrintGUI.Classes.Data;
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using SDKOCPRINTTYPELIBLib;

namespace SDKOCPrintGUI.Classes
{
    /// <summary>
    /// One node of the print catalog tree; a TreeNode carries it in Tag, and it renders itself back
    /// into catalog XML from the embedded templates.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class clsXMLCatalogEntry
    {
        /// <summary>
        /// template for OC module entry.
        /// </summary>
        public const string c_sXmlTemplate = "SDKOCPrintGUI.Resources.XMLPrintCatalogTemplate.xml.tpl";

        /// <summary>
        /// template containing complete catalog.
        /// </summary>
        public const string c_sXmlTemplateRoot = "SDKOCPrintGUI.Resources.XMLPrintCatalogTemplateRoot.xml.tpl";

        /// <summary>
        /// The const that references the Resource contained schema for the print catalog xml.
        /// </summary>
        public const string c_sXmlSchema = "SDKOCPrintGUI.Resources.XMLPrintCatalog.xsd";

        /// <summary>
        /// The actual catalog entry name.
        /// </summary>
        public string name = "";

        /// <summary>
        /// The description of the catalog xml entry.
        /// </summary>
        public string description = "";

        /// <summary>
        /// Flag that indicates if the catalog entry is enabled. (if false, no
        /// printing possible)
        /// </summary>
        public bool enabled = true;

        /// <summary>
        /// The default selection. (will be selected by default for printing)
        /// </summary>
        public bool selectedDefault = true;

        /// <summary>
        /// The selection for printing.
        /// </summary>
        public bool selectedForPrinting = false;

        /// <summary>
        /// Flag if the entry is printable.
        ///
        /// is actually used for groups, so the engines can be displayed keeping the created tree structure.
        /// </summary>
        public bool isPrintable = true;

        /// <summary>
        /// The actual print xml tempalte for this node.
        /// </summary>
        public String XMLDefinition;

        /// <summary>
        /// The possible OC Printing data.
        /// </summary>
        public PrintDataType PrintData;

        /// <summary>
        /// In case this is a module entry, this references the OC module.
        /// </summary>
        public SDKOCPRINTTYPELIBLib.ISDKOCModulePrint ModulePrint = null;

        //// <summary>
        //// The collection of clsXMLCatalogEntry
        //// </summary>
        public ArrayList CatalogEntries;

        //// Constructor 
        //// creates the empty list
        public clsXMLCatalogEntry()
        {
            // The empty list is needed because Destroy and FindChild walk CatalogEntries.
            CatalogEntries = new ArrayList();
            ModulePrint = null;

            // empty 'fake' values, they're used for the 'not existing branches at a catalog'
            PrintData.colorPrint = false;
            // PrintData is a struct field, so its members can be set in place here; these empty
            // values are what GetXmlString writes for an entry not built from XML.
            PrintData.ExternalPrintEngine = "";
            PrintData.OCXProgId = "";
            PrintData.ModuleData.id = "";
            PrintData.ModuleData.moduleData = "";
            PrintData.ModuleData.displayInterfacePtr = "";
            PrintData.ModuleStatus.Status = EnumStatusType.StatusUnknown;
            PrintData.orientation = enumOrinentationType.portrait;
        }

        //// Copy constructor 
        public clsXMLCatalogEntry(ref clsXMLCatalogEntry obj)
        {
            // Copy runs first and leaves CatalogEntries alone, so the copy always starts with no
            // children instead of sharing the source's list.
            Copy(ref obj);
            CatalogEntries = new ArrayList();
        }

        //// Constructor from an OC xml module definition
        public clsXMLCatalogEntry(XmlNode node)
        {
            CatalogEntries = new ArrayList();
            ModulePrint = null;
            makeFromNode(node);
        }

        /// <summary>
        /// Destroys all the catalog.
        /// </summary>
        public void Destroy()
        {
            // Destroy can run twice, once explicitly and once from the finalizer; the null check
            // makes the second call skip the list.
            if (CatalogEntries != null)
            {
                // remove the contained entries first
                for (int i = 0; i < CatalogEntries.Count; i++)
                {
                    ((clsXMLCatalogEntry)CatalogEntries[i]).Destroy();
                }
                CatalogEntries.Clear();
                CatalogEntries = null;
            }
            ModulePrint = null;
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread in no set order, so Destroy may reach child
        /// entries that were already finalized.
        /// </summary>
        ~clsXMLCatalogEntry()
        {
            Destroy();
        }

        /// <summary>
        /// Builds the XML for this entry from the tree node, not from CatalogEntries; children come
        /// from root.Nodes and their Tag entries, and nodes with no Tag are skipped.
        /// </summary>
        public string GetXmlString(ref TreeNode root, bool rootElement, bool bProcessChilds)
        {
            clsXMLCatalogEntry entry = null;

            TreeNode node = null;
            string sCatalogEntry = "";
            string sNewPrint;

            // select the root template or the default
            if (rootElement == true)
            {
                // The root template wraps the entry as a complete catalog; the plain template
                // holds a single entry.
                sNewPrint = clsXml.LoadTextResource(c_sXmlTemplateRoot);
            }
            else
            {
                sNewPrint = clsXml.LoadTextResource(c_sXmlTemplate);
            }
            sCatalogEntry = "";

            if (bProcessChilds == true)
            {
                // here we loop recursive for all childs, if needed.
                for (int child = 0; child < root.Nodes.Count; child++)
                {
                    node = root.Nodes[child];

                    if (node != null)
                    {
                        entry = (clsXMLCatalogEntry)node.Tag;
                        if (entry != null)
                        {
                            // Children are always rendered with the plain template, so only the
                            // top call can produce a root element.
                            sCatalogEntry = sCatalogEntry + entry.GetXmlString(ref node, false, bProcessChilds);
                        }
                    }
                }
            }


            // add name, description etc.
            sNewPrint = sNewPrint.Replace("{&PrintCatalogEntry}", sCatalogEntry);
            // Placeholders are replaced by plain text with no XML escaping, so a name or
            // description holding characters like < or & ends up in the output as it is.
            sNewPrint = sNewPrint.Replace("{&enabled}", System.Xml.XmlConvert.ToString(enabled));
            sNewPrint = sNewPrint.Replace("{&description}", description);
            sNewPrint = sNewPrint.Replace("{&name}", name);

            sNewPrint = sNewPrint.Replace("{&selectedDefault}", System.Xml.XmlConvert.ToString(selectedDefault));
            sNewPrint = sNewPrint.Replace("{&selectedForPrinting}", System.Xml.XmlConvert.ToString(selectedForPrinting));
            sNewPrint = sNewPrint.Replace("{&isPrintable}", System.Xml.XmlConvert.ToString(isPrintable));

            // Printing data
            sNewPrint = sNewPrint.Replace("{&externalPrintEngine}", PrintData.ExternalPrintEngine);
            sNewPrint = sNewPrint.Replace("{&ocxProgID}", PrintData.OCXProgId);
            // The enum name is written, such as "portrait"; makeFromNode only recognises
            // "landscape" and treats anything else as portrait.
            sNewPrint = sNewPrint.Replace("{&orientation}", PrintData.orientation.ToString());
            sNewPrint = sNewPrint.Replace("{&colorPrint}", System.Xml.XmlConvert.ToString(PrintData.colorPrint));

            // ModuleData    
            sNewPrint = sNewPrint.Replace("{&moduleData}", PrintData.ModuleData.moduleData);
            sNewPrint = sNewPrint.Replace("{&id}", PrintData.ModuleData.id);
            sNewPrint = sNewPrint.Replace("{&displayInterfacePtr}", PrintData.ModuleData.displayInterfacePtr);
            // The status enum name is written so Enum.Parse in makeFromNode can read it back.
            sNewPrint = sNewPrint.Replace("{&Status}", PrintData.ModuleStatus.Status.ToString());

            return sNewPrint;
        }

        /// <summary>
        /// Rewraps Xml String, call this, e.g. after change of values.
        /// </summary>
        public void RefreshXMLDefinition(ref TreeNode node, bool bProcessChilds)
        {
            string sXMLDefinition = "";
            TreeNode childNode = null;

            // Only the module entry gets the root template, so the catalog manager can handle its
            // definition as a complete catalog.
            if (ModulePrint != null)
            {
                // if our entry is a module, we need the root element, so we can process at catalog manager
                sXMLDefinition = GetXmlString(ref node, true, false);
            }
            else
            {
                sXMLDefinition = GetXmlString(ref node,  false, false);
            }

            // apply the new Def
            XMLDefinition = sXMLDefinition;
            // now set the xmlDefinition also to our childs
            if (bProcessChilds == true)
            {
                // Each child stores its own definition without its children, since bProcessChilds
                // is passed as false to GetXmlString.
                for (int child = 0; child < node.Nodes.Count; child++)
                {
                    childNode = node.Nodes[child];
                    if (childNode != null)
                    {
                        clsXMLCatalogEntry entry = (clsXMLCatalogEntry)childNode.Tag;
                        if (entry != null)
                        {
                            entry.RefreshXMLDefinition(ref childNode, bProcessChilds);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// Syncronize printCatalogEntries(Attributes) and Editors with given Status from Module
        /// as the state is not perfect represented in the Module Status (and we don't need it now)
        /// we base the calculation on the following asumption:
        ///
        /// 1) Initialized: there are print options modified. we can print.
        /// 2) PreProcessing: the print options are not editable
        /// 3) StatusInitialization: the print options are not editable
        /// 4) Printing: We are already printing and the global status updates are done from the print event
        ///
        /// </summary>
        public void SynchPrintCtalogEntry(EnumStatusType eStatus, ref bool bSecDef, ref bool bEnable)
        {
            // bSecDef is only set for the first two groups; for the finished or printing states it
            // keeps the caller's value.
            switch (eStatus)
            {
                case EnumStatusType.StatusUnknown:
                case EnumStatusType.StatusNotAvailable:
                case EnumStatusType.StatusError:
                case EnumStatusType.StatusInitialization:
                    {
                        bSecDef = false;
                        bEnable = false;
                        break;
                    }
                case EnumStatusType.StatusInitialized:
                    {
                        bSecDef = true;
                        bEnable = true;
                        break;
                    }
                case EnumStatusType.StatusPrintingCanceled:
                case EnumStatusType.StatusPrintingFinished:
                case EnumStatusType.StatusPrintingFinishedWithError:
                    {
                        bEnable = true;
                        break;
                    }
                case EnumStatusType.StatusPrinting:
                case EnumStatusType.StatusClose:
                    {
                        bEnable = false;
                        break;
                    }
                // Values not listed here leave both flags untouched.
                default:
                    {
                        return;
                    }
            }
        }

        /// <summary>
        /// copies all the content of obj to this. the only member which is not copied, is the CatalogEntries.
        /// These get never copied.
        /// </summary>
        /// <param name="obj"></param>
        public void Copy(ref clsXMLCatalogEntry obj)
        {
            if (obj != null)
            {
                this.description = obj.description;
                this.XMLDefinition = obj.XMLDefinition;
                // PrintData is a struct, so its members are copied by value; ModulePrint below is
                // a shared reference.
                this.PrintData = obj.PrintData;
                this.name = obj.name;
                this.enabled = obj.enabled;
                this.isPrintable = obj.isPrintable;
                this.selectedForPrinting = obj.selectedForPrinting;
                this.selectedDefault = obj.selectedDefault;
                this.ModulePrint = obj.ModulePrint;
            }
        }

        /// <summary>
        /// Looks for Name in the Children of our object
        /// </summary>
        public clsXMLCatalogEntry FindChild(string name)
        {
            clsXMLCatalogEntry catEntry = null;

            // Matches on ModuleData.id, not on the name field.
            for (int i = 0; i < CatalogEntries.Count; i++)
            {
                catEntry = (clsXMLCatalogEntry)CatalogEntries[i];
                if (catEntry.PrintData.ModuleData.id == name)
                {
                    break;
                }
                catEntry = null;
            }


            // If nothing matches, this returns null.
            return catEntry;
        }

        /// <summary>
        /// Looks for the first module referenced by the given node or one of its parents.
        /// </summary>
        public ISDKOCModulePrint GetParentModule(ref TreeNode nodeRoot)
        {
            TreeNode node = nodeRoot;

            ISDKOCModulePrint m = null;

            // Walks up from the given node, so the nearest module owner wins.
            while (node != null)
            {
                clsXMLCatalogEntry entry = (clsXMLCatalogEntry)node.Tag;
                if (entry != null)
                {
                    m = entry.ModulePrint;
                    if (m != null)
                    {
                        break;
                    }
                }
                node = node.Parent;
            }

            return m;
        }

        /// <summary>
        /// Construct inst. from a XML definition.
        /// </summary>
        /// <param name="node"></param>
        private void makeFromNode(XmlNode node)
        {
            if (node != null)
            {
                // The full source XML, children included, is kept until RefreshXMLDefinition
                // replaces it.
                this.XMLDefinition = node.OuterXml;

                // Get PrintCatalogEntry attributes, and keep them.
                name = clsXml.GetAttribute(node, "name", LocHelper.GetString("Label.Unknown"));
                description = clsXml.GetAttribute(node, "description", LocHelper.GetString("Label.Unknown"));
                // A missing boolean attribute defaults to false, unlike the field initializers,
                // which default to true for enabled, selectedDefault and isPrintable.
                enabled = System.Xml.XmlConvert.ToBoolean(clsXml.GetAttribute(node, "enabled", "false"));
                selectedDefault = System.Xml.XmlConvert.ToBoolean(clsXml.GetAttribute(node, "selectedDefault", "false"));
                selectedForPrinting = System.Xml.XmlConvert.ToBoolean(clsXml.GetAttribute(node, "selectedForPrinting", "false"));
                isPrintable = System.Xml.XmlConvert.ToBoolean(clsXml.GetAttribute(node, "isPrintable", "false"));

                // process default printing settings
                XmlNode printDataNode = clsXml.GetNode("PrintData", node);
                if (printDataNode != null)
                {
                    PrintData.colorPrint = System.Xml.XmlConvert.ToBoolean(clsXml.GetAttribute(printDataNode, "colorPrint", "false"));
                    PrintData.OCXProgId = clsXml.GetAttribute(printDataNode, "ocxProgID", "");
                    PrintData.ExternalPrintEngine = clsXml.GetAttribute(printDataNode, "externalPrintEngine", "");

                    PrintData.orientation = enumOrinentationType.portrait;
                    if (clsXml.GetAttribute(printDataNode, "orientation", "portrait") == "landscape")
                    {
                        PrintData.orientation = enumOrinentationType.landscape;
                    }

                    // ModuleData 
                    XmlNodeList moduleDataNodes = clsXml.GetNodes("ModuleData", printDataNode);
                    XmlNode statusNode = clsXml.GetNode("ModuleStatus", printDataNode);
                    if (moduleDataNodes != null)
                    {
                        // When there are several ModuleData elements, each one overwrites the
                        // last, so the last one wins.
                        PrintData.ModuleData.moduleData = "";
                        PrintData.ModuleData.id = "";
                        PrintData.ModuleData.displayInterfacePtr = "";


                        for (int i = 0; i < moduleDataNodes.Count; i++)
                        {
                            XmlNode moduleDataNode = moduleDataNodes[i];

                            if (moduleDataNode != null)
                            {
                                PrintData.ModuleData.moduleData = clsXml.GetAttribute(moduleDataNode, "moduleData", "");
                                PrintData.ModuleData.id = clsXml.GetAttribute(moduleDataNode, "id", "");
                                PrintData.ModuleData.displayInterfacePtr = clsXml.GetAttribute(moduleDataNode, "displayInterfacePtr", "");
                            }
                        }

                        // The status is read once, after the ModuleData loop.
                        if (statusNode != null)
                        {
                            try
                            {
                                PrintData.ModuleStatus.Status = (EnumStatusType)Enum.Parse(typeof(EnumStatusType), clsXml.GetAttribute(statusNode, "Status", ""));
                            }
                            catch
                            {
                                // A missing or unknown status name makes Enum.Parse throw, and
                                // the status falls back to unknown.
                                PrintData.ModuleStatus.Status = EnumStatusType.StatusUnknown;
                            }
                        }
                    }
                }

                // Only direct PrintCatalogEntry children are read; each one recurses through its
                // own constructor.
                XmlNodeList nodeList = node.SelectNodes("PrintCatalogEntry");

                if (nodeList != null)
                {
                    foreach (XmlNode childNode in nodeList)
                    {
                        clsXMLCatalogEntry xmlCat = new clsXMLCatalogEntry(childNode);
                        CatalogEntries.Add(xmlCat);
                    }
                }
            }

        }

        /// <summary>
        /// Portrait/Landscape.
        /// </summary>
        [System.ComponentModel.DefaultValue(enumOrinentationType.portrait)]
        [System.ComponentModel.Category("Paper settings")]
        public enumOrinentationType PaperOrientation
        {
            get { return PrintData.orientation;  }
            set { PrintData.orientation = value; }
        }

        /// <summary>
        /// Color/BW
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Color settings")]
        public bool ColorPrinting
        {
            get { return PrintData.colorPrint; }
            set { PrintData.colorPrint = value; }
        }

        /// <summary>
        /// Hidden from the property grid; it is another name for selectedForPrinting.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool Checked
        {
            get { return this.selectedForPrinting; }
            set { selectedForPrinting = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public bool Enabled
        {
            get { return this.enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// allows us to update the Property Grid.
        /// </summary>
        public void SetProperty(string Name, ref clsXMLCatalogEntry cat)
        {
            // Disabled entries ignore property-grid changes.
            if (!Enabled)
            {
                return;
            }

            // Only the named property is copied from cat; other names have no effect.
            if (Name == "ColorPrinting")
            {
                this.PrintData.colorPrint = cat.PrintData.colorPrint;
            }

            if (Name == "PaperOrientation")
            {
                this.PrintData.orientation = cat.PrintData.orientation;
            }
        }
    }
}
