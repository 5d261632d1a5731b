/*
 * Tests the catalog entry model and the XML helpers without any module scan. Each test turns a
 * PrintCatalogEntry string, built by the Support helpers Entry and Catalog, into a
 * clsXMLCatalogEntry or loads it through clsXml, then checks the values read back. Together they
 * cover rendering back to XML, fallbacks for missing attributes, the status rules for selection
 * and enabling, validation of text, file and resource input, and the namespace-aware node helpers.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using SDKOCPrintGUI.Classes;
using SDKOCPrintGUI.Classes.Data;
using Xunit;
using static SDKOCPrintGUI.Tests.Support;

namespace SDKOCPrintGUI.Tests
{
	public class CatalogTests
	{
		/// <summary>
		/// Wraps the first PrintCatalogEntry element in document order, so for a nested string the
		/// outer entry is taken and its children become CatalogEntries.
		/// </summary>
		private static clsXMLCatalogEntry Parse(string xml)
		{
			return new clsXMLCatalogEntry(clsXml.GetNode("//PrintCatalogEntry", clsXml.CreateXmlDoc(xml)));
		}

		[Fact]
		public void CatalogEntryRendersBackToTheSameValues()
		{
			// Replace swaps the four print-data attributes, as Entry writes them, for non-default
			// values, so the round trip proves each one is read and written rather than defaulted.
			string xml = Entry("A", "Module A", Entry("A1", "Part 1", enabled: false, status: "StatusPrinting"), selectedDefault: true)
				.Replace("colorPrint=\"false\" ocxProgID=\"\" externalPrintEngine=\"\" orientation=\"portrait\"",
					"colorPrint=\"true\" ocxProgID=\"Some.Control\" externalPrintEngine=\"engine.exe\" orientation=\"landscape\"");
			clsXMLCatalogEntry entry = Parse(xml);
			TreeNode node = new TreeNode("A");
			node.Tag = entry;
			// The child entry is reached only through the node, so the rendered XML must still
			// carry the disabled A1 with its Printing status, as checked below.
			node.Nodes.Add(new TreeNode("A1") { Tag = entry.CatalogEntries[0] });

			clsXMLCatalogEntry back = Parse(entry.GetXmlString(ref node, false, true));

			// Expected and actual values sit in two parallel arrays so one assertion reports any
			// mismatch; data-A is the moduleData that Entry writes for id A.
			Assert.Equal(new object[] { "A", "Module A", true, true, false, true, true, "Some.Control", "engine.exe", enumOrinentationType.landscape, "data-A", "A", EnumStatusType.StatusInitialized },
				new object[] { back.name, back.description, back.enabled, back.selectedDefault, back.selectedForPrinting, back.isPrintable,
					back.PrintData.colorPrint, back.PrintData.OCXProgId, back.PrintData.ExternalPrintEngine, back.PrintData.orientation,
					back.PrintData.ModuleData.moduleData, back.PrintData.ModuleData.id, back.PrintData.ModuleStatus.Status });
			clsXMLCatalogEntry child = (clsXMLCatalogEntry)back.CatalogEntries[0];
			Assert.False(child.enabled);
			Assert.Equal(EnumStatusType.StatusPrinting, child.PrintData.ModuleStatus.Status);

			// RefreshXMLDefinition renders the module node as a root element with id A and no
			// nested entries, while the child node's tag receives its own definition starting at
			// its own element.
			entry.ModulePrint = new TestModule("");
			entry.RefreshXMLDefinition(ref node, true);
			XmlDocument rendered = clsXml.CreateXmlDoc(entry.XMLDefinition);
			Assert.Equal("A", rendered.DocumentElement.GetAttribute("id"));
			Assert.Empty(clsXml.GetNodes("//PrintCatalogEntry/PrintCatalogEntry", rendered));
			Assert.StartsWith("<PrintCatalogEntry name=\"A1\"", ((clsXMLCatalogEntry)node.Nodes[0].Tag).XMLDefinition);
		}

		[Fact]
		public void MissingAttributesAndUnknownStatusFallBack()
		{
			clsXMLCatalogEntry entry = Parse("<PrintCatalogEntry><PrintData><ModuleData id=\"A\" /><ModuleStatus Status=\"Sleeping\" /></PrintData></PrintCatalogEntry>");

			// Each missing value falls back: description to the localized Label.Unknown text,
			// enabled to false, orientation to portrait, and the unmatched Status text Sleeping to
			// StatusUnknown.
			Assert.Equal(LocHelper.GetString("Label.Unknown"), entry.description);
			Assert.False(entry.enabled);
			Assert.Equal(enumOrinentationType.portrait, entry.PaperOrientation);
			Assert.Equal(EnumStatusType.StatusUnknown, entry.PrintData.ModuleStatus.Status);
		}

		[Fact]
		public void CatalogEntryHelpersFindCopyAndSet()
		{
			clsXMLCatalogEntry entry = Parse(Entry("A", "Module A", Entry("A1", "Part 1") + Entry("A2", "Part 2", enabled: false)));
			Assert.Equal("Part 2", entry.FindChild("A2").description);
			Assert.Null(entry.FindChild("A3"));

			// The copy constructor takes over the description but not the children.
			clsXMLCatalogEntry copy = new clsXMLCatalogEntry(ref entry);
			Assert.Equal("Module A", copy.description);
			Assert.Empty(copy.CatalogEntries);

			entry.ColorPrinting = true;
			clsXMLCatalogEntry enabledChild = (clsXMLCatalogEntry)entry.CatalogEntries[0];
			clsXMLCatalogEntry disabledChild = entry.FindChild("A2");
			// SetProperty copies the named property from the given parent, but only onto the
			// enabled child; the disabled A2 keeps false.
			enabledChild.SetProperty("ColorPrinting", ref entry);
			disabledChild.SetProperty("ColorPrinting", ref entry);
			Assert.True(enabledChild.ColorPrinting);
			Assert.False(disabledChild.ColorPrinting);

			TestModule module = new TestModule("");
			// GetParentModule finds the module on the tag of the node one level above the leaf.
			TreeNode root = new TreeNode("A") { Tag = new clsXMLCatalogEntry { ModulePrint = module } };
			TreeNode leaf = new TreeNode("A1") { Tag = enabledChild };
			root.Nodes.Add(leaf);
			Assert.Same(module, enabledChild.GetParentModule(ref leaf));
		}

		[Theory]
		[InlineData(EnumStatusType.StatusError, false, false)]
		[InlineData(EnumStatusType.StatusInitialized, true, true)]
		[InlineData(EnumStatusType.StatusPrintingFinished, null, true)]
		[InlineData(EnumStatusType.StatusPrinting, null, false)]
		public void StatusDecidesSelectionAndEnabling(EnumStatusType status, bool? selected, bool enabled)
		{
			bool bSelected = true;
			// bEnabled starts opposite to the expected value, so the assertion shows it was
			// written; a null expected selection means the status leaves bSelected at its starting
			// true, e.g. StatusPrinting keeps it true and sets bEnabled false.
			bool bEnabled = !enabled;
			new clsXMLCatalogEntry().SynchPrintCtalogEntry(status, ref bSelected, ref bEnabled);
			Assert.Equal(selected ?? true, bSelected);
			Assert.Equal(enabled, bEnabled);

			XmlNode node = clsXml.CreateXmlDoc(Entry("A", "A")).DocumentElement;
			// The clsXml version writes the same rules into the selectedDefault and enabled
			// attributes; where selection is left alone, the test expects false.
			new clsXml().SynchPrintCtalogEntry(status, ref node);
			Assert.Equal(XmlConvert.ToString(selected ?? false), clsXml.GetAttribute(node, "selectedDefault", ""));
			Assert.Equal(XmlConvert.ToString(enabled), clsXml.GetAttribute(node, "enabled", ""));
		}

		[Fact]
		public void LoadValidateXmlReadsTextFilesAndResources()
		{
			clsXml xml = new clsXml();
			// XmlAsText validates catalog text against the schema resource named by c_sXmlSchema
			// and keeps the loaded XML in ResourceXmlFile.
			Assert.True(xml.LoadValidateXml(clsXMLCatalogEntry.c_sXmlSchema, Entry("A", "A"), clsXml.enumXmlLoadingType.XmlAsText));
			Assert.Equal("A", clsXml.CreateXmlDoc(xml.ResourceXmlFile).DocumentElement.GetAttribute("name"));

			string schema = Path.GetTempFileName();
			string catalog = Path.GetTempFileName();
			// For XmlAsFile both arguments are paths, so the schema resource text and a catalog
			// are first written to temporary files.
			File.WriteAllText(schema, clsXml.LoadTextResource(clsXMLCatalogEntry.c_sXmlSchema));
			File.WriteAllText(catalog, Catalog("B", Entry("B", "B")));
			Assert.True(xml.LoadValidateXml(schema, catalog, clsXml.enumXmlLoadingType.XmlAsFile));
			Assert.StartsWith("<PrintCatalog id=\"B\">", xml.ResourceXmlFile);

			// The schema read as a resource is well-formed but no catalog.
			Assert.False(xml.LoadValidateXml(clsXMLCatalogEntry.c_sXmlSchema, clsXMLCatalogEntry.c_sXmlSchema, clsXml.enumXmlLoadingType.XmlAsResource));
			Assert.Contains("***Validation error", xml.ValidationResult);
			Assert.StartsWith("<xs:schema", clsXml.LoadResourceXml(clsXMLCatalogEntry.c_sXmlSchema));
			// An enabled value of maybe fails validation, and a schema name that matches no
			// resource is reported by name.
			Assert.False(xml.LoadValidateXml(clsXMLCatalogEntry.c_sXmlSchema, Entry("A", "A").Replace("enabled=\"true\"", "enabled=\"maybe\""), clsXml.enumXmlLoadingType.XmlAsText));
			Assert.Contains("***Validation error", xml.ValidationResult);
			Assert.False(xml.LoadValidateXml("no.such.schema", Entry("A", "A"), clsXml.enumXmlLoadingType.XmlAsText));
			Assert.Contains("no.such.schema", xml.ValidationResult);

			// Malformed XML gives an Xml error rather than a validation error, and a missing
			// schema file is reported by its path.
			Assert.False(xml.LoadValidateXml(clsXMLCatalogEntry.c_sXmlSchema, "<PrintCatalogEntry>", clsXml.enumXmlLoadingType.XmlAsText));
			Assert.Contains("***Xml error", xml.ValidationResult);
			Assert.False(xml.LoadValidateXml(schema + ".missing", catalog, clsXml.enumXmlLoadingType.XmlAsFile));
			Assert.Contains(".missing", xml.ValidationResult);
			File.Delete(schema);
			File.Delete(catalog);
		}

		[Fact]
		public void XmlHelpersReadAndWriteNodes()
		{
			// Unknown resource names give empty strings, while malformed text makes CreateXmlDoc
			// throw.
			Assert.Equal("", clsXml.LoadResourceXml("no.such.resource"));
			Assert.Equal("", clsXml.LoadTextResource("no.such.resource"));
			Assert.Throws<XmlException>(delegate { clsXml.CreateXmlDoc("<open>"); });

			// The element lies in the c_uriSchema namespace, which the helpers query through the x
			// prefix, so an unprefixed //e finds nothing and the unbound y prefix gives null
			// rather than an exception.
			XmlDocument doc = clsXml.CreateXmlDoc("<r xmlns=\"" + clsXml.c_uriSchema + "\"><e a=\"x&amp;y\" /></r>");
			XmlNode e = clsXml.GetNode("//x:e", doc);
			// GetAttribute returns the attribute in its escaped form, or the given default when it
			// is missing; SetAttribute changes an existing attribute but adds no new one, as
			// OuterXml shows.
			Assert.Equal("x&amp;y", clsXml.GetAttribute(e, "a", "none"));
			Assert.Equal("none", clsXml.GetAttribute(e, "b", "none"));
			clsXml.SetAttribute(e, "a", "1");
			clsXml.SetAttribute(e, "b", "2");
			Assert.Equal("<e a=\"1\" xmlns=\"" + clsXml.c_uriSchema + "\" />", e.OuterXml);
			Assert.Equal(1, clsXml.GetNodes("//x:e", doc).Count);
			Assert.Null(clsXml.GetNode("//e", doc));
			Assert.Null(clsXml.GetNode("//y:e", doc));
		}
	}
}
