/*
 * Loads an XML document from an embedded resource, a file or a string, validates it against an XML
 * Schema read from the matching source, and keeps a text log of the outcome. Static helpers read
 * and write attributes, run namespace-aware XPath queries and load embedded resources.
 * LoadValidateXml first resets the log and error flag, then opens the schema stream and builds a
 * validating reader. It then reads the schema and the document, while
 * xmlValidator_ValidationEventHandler collects validation problems into the same shared fields.
 * Only a run without errors replaces the stored document text. GetNode and GetNodes rely on
 * InitializeXMLNSManager, which binds the prefix x to c_uriSchema, so XPath over catalog elements
 * must use that prefix.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;

namespace SDKOCPrintGUI.Classes
{
    /// <summary>
    /// Summary description for clsXml.
    /// </summary>
    [ComVisible(false)]
    public class clsXml
    {
        /// <summary>
        /// Selects where LoadValidateXml takes both the schema and the document from; for XmlAsText
        /// the schema still comes from a resource.
        /// </summary>
        public enum enumXmlLoadingType
        {
            XmlAsResource,
            XmlAsFile,
            XmlAsText
        }

        /// <summary>
        /// Namespace bound to the prefix x by InitializeXMLNSManager, so XPath passed to GetNode or
        /// GetNodes names catalog elements as x:name.
        /// </summary>
        public const string c_uriSchema = @"http://www.zenbefen.biz/XMLPrintCatalog.xsd";

        // Xml Strings
        private string m_sXml;

        /// <summary>
        /// Log built by the last LoadValidateXml call: section banners, each XML, schema or
        /// validation error with its message, and finally the validation type. After an early
        /// failure it holds only the exception message.
        /// </summary>
        public string ValidationResult
        {
            get { return this.m_sParseResult; }
        }

        /// <summary>
        /// Serialized document from the last successful LoadValidateXml. A failed call leaves the
        /// previous value, and it is null before any success.
        /// </summary>
        public string ResourceXmlFile
        {
            get { return this.m_sXml; }
        }

        private string m_sParseResult = "";
        /// <summary>
        /// Set by any caught exception or validation event during LoadValidateXml; once true it
        /// forces the result to false.
        /// </summary>
        private bool m_bHasErrors = false;

        public clsXml()
        {
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// Returns true only when the schema and document both load and no validation event was
        /// raised. XmlSchemaPath and XmlFile are resource names for XmlAsResource and file paths
        /// for XmlAsFile. For XmlAsText the schema is still a resource name, but XmlFile is the XML
        /// markup itself.
        /// </summary>
        public bool LoadValidateXml(string XmlSchemaPath,
            string XmlFile,
            enumXmlLoadingType LoadingType)
        {
            XmlSchema schema;
            XmlValidatingReader reader = null;
            XmlDocument doc = null;
            bool bSuccess = false;

            // Reset so the flag or log from an earlier call does not carry into this one.
            this.m_bHasErrors = false;
            this.m_sParseResult = "";

            Assembly asmbl = System.Reflection.Assembly.GetExecutingAssembly();

            Stream xmlEntryPointsSchemaStream = null;
            Stream fs = null;

            // Read Schema        
            try
            {
                // A missing resource name gives a null stream rather than an exception; it is
                // reported like a missing schema file.
                if (LoadingType == enumXmlLoadingType.XmlAsResource || LoadingType == enumXmlLoadingType.XmlAsText)
                {
                    xmlEntryPointsSchemaStream =
                        asmbl.GetManifestResourceStream(XmlSchemaPath);
                    if (xmlEntryPointsSchemaStream == null)
                    {
                        throw new FileNotFoundException("Could not find the schema resource " + XmlSchemaPath + ".");
                    }
                }
                // The schema file is opened read-only with FileShare.Read, so other readers can
                // open it at the same time.
                if (LoadingType == enumXmlLoadingType.XmlAsFile)
                {
                    xmlEntryPointsSchemaStream = new FileStream(XmlSchemaPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
            }
            catch (Exception ex)
            {
                this.m_sParseResult = ex.Message;
                this.m_bHasErrors = true;
                return false;
            }



            try
            {
                if (LoadingType == enumXmlLoadingType.XmlAsResource)
                {
                    fs = asmbl.GetManifestResourceStream(XmlFile);
                    reader = new XmlValidatingReader(fs, XmlNodeType.Element, null);
                }
                if (LoadingType == enumXmlLoadingType.XmlAsText)
                {
                    // This constructor overload treats the string as XML content to parse, not as
                    // a path.
                    reader = new XmlValidatingReader(XmlFile, XmlNodeType.Element, null);
                }
                if (LoadingType == enumXmlLoadingType.XmlAsFile)
                {
                    fs = new FileStream(XmlFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                    reader = new XmlValidatingReader(fs, XmlNodeType.Element, null);
                }
            }
            catch (Exception ex)
            {
                this.m_sParseResult = ex.Message;
                this.m_bHasErrors = true;
                // The schema stream opened above is closed here because this early return skips
                // the cleanup further down.
                if (xmlEntryPointsSchemaStream != null)
                {
                    xmlEntryPointsSchemaStream.Close();
                }
                return false;
            }

            // A resolver with nothing preloaded and no fallback keeps the parser from fetching
            // external DTDs, entities or schemas while reading. (Mono, unlike .NET, ignores the
            // added schema when the resolver is null.)
            reader.XmlResolver = new System.Xml.Resolvers.XmlPreloadedResolver(System.Xml.Resolvers.XmlKnownDtds.None);
            // Validation problems are reported through this handler instead of being thrown, so
            // reading goes on and every error is logged. The second subscription covers errors
            // raised while the schema set compiles.
            reader.ValidationEventHandler += new ValidationEventHandler(xmlValidator_ValidationEventHandler);
            reader.Schemas.ValidationEventHandler += new ValidationEventHandler(xmlValidator_ValidationEventHandler);

            try
            {
                // Read Schemas
                //
                // add XmlEntryPointSchema                                    
                this.m_sParseResult += "Loading Schema\r\n--------------------------\r\n";
                // With a null handler, XmlSchema.Read throws XmlSchemaException or XmlException on
                // a malformed schema, and the catches below log it.
                schema = XmlSchema.Read(xmlEntryPointsSchemaStream, null);

                reader.Schemas.Add(schema);
                // Schema validation is switched on after the schema is added and before any node
                // is read.
                reader.ValidationType = ValidationType.Schema;

                // read it
                this.m_sParseResult += "Validation Started\r\n--------------------------\r\n";
                doc = new XmlDocument();
                // Loading pulls every node through the validating reader, and that is when
                // validation events fire.
                doc.Load(reader);

                bSuccess = true;
            }
            catch (XmlException ex1)
            {
                // XmlException covers malformed markup in the schema or the document; only this
                // type and XmlSchemaException are caught here.
                m_sParseResult += "***Xml error\r\n";
                this.m_sParseResult += string.Format("  Message:{0}\r\n", ex1.Message);
                this.m_bHasErrors = true;
            }
            catch (XmlSchemaException ex2)
            {
                m_sParseResult += "***Xml error\r\n";
                this.m_sParseResult += string.Format("  Message:{0}\r\n", ex2.Message);
                this.m_bHasErrors = true;
            }

            this.m_sParseResult += "Validation finished\r\n--------------------------\r\n";
            this.m_sParseResult = this.m_sParseResult + "Validation Type was:" + reader.ValidationType.ToString();

            // Both streams are closed whether or not validation succeeded; for XmlAsText, fs stays
            // null.
            if (fs != null)
            {
                fs.Close();
                fs = null;
            }
            if (xmlEntryPointsSchemaStream != null)
            {
                xmlEntryPointsSchemaStream.Close();
                xmlEntryPointsSchemaStream = null;
            }

            // A document can load fully and still carry validation errors from the handler, so the
            // flag, not bSuccess alone, decides the result.
            if (m_bHasErrors)
            {
                bSuccess = false;
            }
            else
            {
                if (doc != null)
                {
                    m_sXml = doc.OuterXml;
                }
            }

            doc = null;
            return bSuccess;
        }

        /// <summary>
        /// Handles problems from both the schema set and the document, warnings included. Every
        /// call marks the run as failed, so even a warning-severity event makes LoadValidateXml
        /// return false.
        /// </summary>
        private void xmlValidator_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            m_bHasErrors = true;
            m_sParseResult += "***Validation error\r\n";
            m_sParseResult += string.Format("  Severity:{0}\r\n", e.Severity);
            m_sParseResult += string.Format("  Message:{0}\r\n", e.Message);
        }

        #region Static Methods

        /// <summary>
        /// get the value pair content of a attribute in a xml snippet
        /// </summary>
        /// <param name="node">node where to look in - </param>
        /// <param name="id">identifier of the attribute</param>
        /// <param name="defaultValue">if attribute isnt available this value is returned</param>
        /// <returns></returns>
        public static string GetAttribute(XmlNode node, string id, string defaultValue)
        {
            //set default ret value
            string s = defaultValue;
            // A null node, a node without attributes or a missing attribute all give defaultValue.
            // InnerXml returns the escaped form, so a value a&b comes back as "a&amp;b".
            try
            {
                //try to read value
                XmlNode xNode = node.Attributes.GetNamedItem(id);
                if (xNode != null)
                {
                    s = xNode.InnerXml;
                }
            }
            catch { }
            return s;
        }

        /// <summary>
        /// store the value pair content of a attribute in a xml node
        /// </summary>
        /// <param name="node">node where to look in - </param>
        /// <param name="id">identifier of the attribute</param>
        /// <param name="Value">value of the attribute</param>
        public static void SetAttribute(XmlNode node,
            string id,
            string Value)
        {
            // Only an attribute that already exists is changed; a missing one is not created. A
            // null node, or one without attributes, is ignored without an error.
            try
            {
                //try to read value
                XmlNode xNode = node.Attributes.GetNamedItem(id);
                if (xNode != null)
                {
                    xNode.Value = Value;
                }
            }
            catch { }
        }

        /// <summary>
        /// retrieve a node
        /// </summary>
        /// <param name="XPath">xpath statement that identifies the node</param>
        /// <param name="node">document in which to search</param>
        /// <returns>the found node</returns>
        public static XmlNode GetNode(string XPath, XmlNode node)
        {
            XmlNode nodeReturn = null;
            // InitializeXMLNSManager runs outside the try, so an exception from it reaches the
            // caller; a bad XPath expression only yields null.
            XmlNamespaceManager nsmgr = InitializeXMLNSManager(node);
            if (nsmgr != null)
            {
                try
                {
                    // Returns the first match in document order, or null when nothing matches.
                    nodeReturn = node.SelectSingleNode(XPath, nsmgr);
                }
                catch { }
            }
            return (nodeReturn);
        }

        /// <summary>
        /// Writes the status into the selectedDefault and enabled attributes as "true" or "false"
        /// (XmlConvert form). The finished and canceled states enable the entry but clear its
        /// selection.
        /// </summary>
        public void SynchPrintCtalogEntry(SDKOCPrintGUI.Classes.Data.EnumStatusType eStatus,
            ref XmlNode node)
        {
            // synch the options of the xml entry with the active state of the related
            // instance
            if (node != null)
            {
                // Both flags stay false for any status not named below.
                bool bSelected = false;
                bool bEnabled = false;
                switch (eStatus)
                {
                    case SDKOCPrintGUI.Classes.Data.EnumStatusType.StatusUnknown:
                    case SDKOCPrintGUI.Classes.Data.EnumStatusType.StatusNotAvailable:
                    case SDKOCPrintGUI.Classes.Data.EnumStatusType.StatusError:
                    case SDKOCPrintGUI.Classes.Data.EnumStatusType.StatusInitialization:
                        bSelected = false; bEnabled = false;
                        break;
                    case SDKOCPrintGUI.Classes.Data.EnumStatusType.StatusInitialized:
                        // For example, StatusInitialized writes selectedDefault="true" and
                        // enabled="true", while StatusPrintingFinished writes "false" and "true".
                        bSelected = true; bEnabled = true;
                        break;
                    case SDKOCPrintGUI.Classes.Data.EnumStatusType.StatusPrintingCanceled:
                    case SDKOCPrintGUI.Classes.Data.EnumStatusType.StatusPrintingFinished:
                    case SDKOCPrintGUI.Classes.Data.EnumStatusType.StatusPrintingFinishedWithError:
                        bEnabled = true;
                        break;
                    case SDKOCPrintGUI.Classes.Data.EnumStatusType.StatusPrinting:
                    case SDKOCPrintGUI.Classes.Data.EnumStatusType.StatusClose:
                        bEnabled = false;
                        break;
                }

                try
                {
                    // SetAttribute only updates attributes the node already has, so a node lacking
                    // either attribute keeps it absent.
                    SetAttribute(node, "selectedDefault", XmlConvert.ToString(bSelected));
                    SetAttribute(node, "enabled", XmlConvert.ToString(bEnabled));
                }
                catch { }
            }
        }

        /// <summary>
        /// Uses the same namespace setup as GetNode but returns all matches. Null comes back only
        /// when the XPath fails; no match gives an empty list.
        /// </summary>
        public static XmlNodeList GetNodes(string XPath, XmlNode node)
        {
            XmlNodeList nodeReturn = null;
            XmlNamespaceManager nsmgr = InitializeXMLNSManager(node);
            if (nsmgr != null)
            {
                try
                {
                    nodeReturn = node.SelectNodes(XPath, nsmgr);
                }
                catch { }
            }
            return (nodeReturn);
        }

        /// <summary>
        /// Returns the outer markup of the root element of an embedded resource, or an empty string
        /// when the resource is missing or its XML cannot be read.
        /// </summary>
        public static string LoadResourceXml(string id)
        {
            string ret = "";
            Stream inStream = null;
            Assembly asmbl = System.Reflection.Assembly.GetExecutingAssembly();
            try
            {
                inStream = asmbl.GetManifestResourceStream(id);
                if (inStream != null)
                {
                    XmlTextReader xReader = new XmlTextReader(inStream);
                    // Skips the declaration, comments and whitespace before the root, so
                    // ReadOuterXml returns just the root element and its content.
                    xReader.MoveToContent();
                    ret = xReader.ReadOuterXml();
                    inStream.Close();
                    inStream = null;
                }
            }
            catch
            {
                ret = "";
            }
            return (ret);
        }

        /// <summary>
        /// Returns the text of an embedded resource as decoded by StreamReader (UTF-8 unless a byte
        /// order mark says otherwise), or an empty string when the resource is missing or reading
        /// fails.
        /// </summary>
        public static string LoadTextResource(string id)
        {
            string ret = "";
            Stream inStream = null;
            Assembly asmbl = System.Reflection.Assembly.GetExecutingAssembly();
            try
            {
                inStream = asmbl.GetManifestResourceStream(id);
                if (inStream != null)
                {
                    StreamReader xReader = new StreamReader(inStream);
                    ret = xReader.ReadToEnd();
                    inStream.Close();
                    inStream = null;
                }
            }
            catch
            {
                ret = "";
            }
            return (ret);
        }

        public static XmlDocument CreateXmlDoc(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver stops LoadXml from fetching external DTDs or entities; malformed
            // input throws XmlException to the caller.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            return (doc);
        }

        /// <summary>
        /// The name table comes from the node itself when it is an XmlDocument, whose OwnerDocument
        /// is null, and from its owning document otherwise. Either way, prefix lookups share the
        /// names the document already uses.
        /// </summary>
        public static XmlNamespaceManager InitializeXMLNSManager(XmlNode doc)
        {
            XmlNamespaceManager ret = null;
            if (doc.OwnerDocument == null)
            {
                ret = new XmlNamespaceManager(((XmlDocument)doc).NameTable);
            }
            else
            {
                ret = new XmlNamespaceManager(doc.OwnerDocument.NameTable);
            }

            if (ret != null)
            {
                ret.AddNamespace("x", c_uriSchema);
            }
            return (ret);
        }
        #endregion Static Methods
    }
}
