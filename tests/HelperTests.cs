/*
 * Tests the helper classes on their own. It covers localized text lookup with its fallbacks and
 * the splitting of name=value lists. It also runs PostScript and PDF conversion through the
 * Ghostscript build found under stubs/gs, and checks the trace file that LogHelper writes only
 * while the registry sets trace mode 3.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using SDKOCPrintGUI.Classes;
using SDKOCPrintGUI.Classes.PDFConverter;
using Xunit;

namespace SDKOCPrintGUI.Tests
{
	public class HelperTests
	{
		[Fact]
		public void LocHelperGivesEnglishTextAndFallsBack()
		{
			Assert.Equal("Paper jam", LocHelper.GetString(LocHelper.c_sLabelPrinterStatus_PAPER_JAM));
			// An unknown key yields the fixed not-found text, and with language id de this label
			// still comes back in English; finally restores en for the other tests.
			Assert.Equal("Label not found!", LocHelper.GetString("Label.NoSuchKey"));
			LocHelper.LanguageId = "de";
			try
			{
				Assert.Equal("Initialized", LocHelper.GetString(LocHelper.c_sLabelModuleStatus_StatusInitialized));
			}
			finally
			{
				LocHelper.LanguageId = "en";
			}
		}

		[Fact]
		public void NamedParameterListFindsValuesAndCountsElements()
		{
			clsNamedParameterList list = new clsNamedParameterList("printer=HP;copies=2;tray=1", ";");
			Assert.Equal("2", list.GetNamedParameter("copies"));
			Assert.Equal("1", list.GetNamedParameter("tray"));
			Assert.Equal("", list.GetNamedParameter("duplex"));
			Assert.Equal(3, list.NumberOfElements);
			// The separator string acts as a set of characters: splitting on both ';' and ','
			// leaves an empty piece between them, so three elements are counted.
			Assert.Equal(3, new clsNamedParameterList("a=1;,b=2", ";,").NumberOfElements);
		}

		[Fact]
		public void PDFConverterConvertsAndMergesThroughGhostscript()
		{
			string dir = Path.Combine(Path.GetTempPath(), "pdfconverter-test");
			Directory.CreateDirectory(dir);
			string ps = Path.Combine(dir, "in.ps");
			File.WriteAllText(ps, "%!PS\n/Helvetica findfont 20 scalefont setfont 72 720 moveto (Page) show showpage\n");
			clsPDFConverter converter = new clsPDFConverter(GhostscriptPath());
			string output;

			// Each call passes output as the assertion message, so a Ghostscript failure shows its
			// text.
			Assert.True(converter.convertPsToPDF(ps, Path.Combine(dir, "out.pdf"), out output), output);
			Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(dir, "out.pdf")));
			Assert.True(converter.convertPDFToPs(Path.Combine(dir, "out.pdf"), Path.Combine(dir, "back.ps"), out output), output);
			Assert.StartsWith("%!PS", File.ReadAllText(Path.Combine(dir, "back.ps")));
			// runMerge takes one argument string, output file first and then the inputs; merging
			// the one-page file twice gives two pages.
			Assert.True(converter.runMerge(Path.Combine(dir, "merged.ps") + " " + ps + " " + ps, out output), output);
			Assert.Contains("%%Pages: 2", File.ReadAllText(Path.Combine(dir, "merged.ps")));

			// More output than a pipe buffer holds.
			string chatty = Path.Combine(dir, "chatty.ps");
			// Prints 30000 lines; the conversion runs on a background thread with a 60 second
			// limit, so a converter stuck on a full output pipe fails the test instead of hanging
			// it.
			File.WriteAllText(chatty, "%!PS\n1 1 30000 { = } for showpage\n");
			bool converted = false;
			Thread run = new Thread(delegate() { string o; converted = converter.convertPsToPDF(chatty, Path.Combine(dir, "chatty.pdf"), out o); });
			run.IsBackground = true;
			run.Start();
			Assert.True(run.Join(60000), "converter finished");
			Assert.True(converted);

			// A missing input is reported with Ghostscript's undefinedfilename error, an empty
			// path fails, and a directory without Ghostscript fails with a non-empty message.
			Assert.False(converter.convertPsToPDF(Path.Combine(dir, "missing.ps"), Path.Combine(dir, "none.pdf"), out output));
			Assert.Contains("undefinedfilename", output);
			Assert.False(converter.convertPsToPDF("", Path.Combine(dir, "none.pdf"), out output));
			Assert.False(new clsPDFConverter(dir).convertPsToPDF(ps, Path.Combine(dir, "none.pdf"), out output));
			Assert.NotEqual("", output);
			Directory.Delete(dir, true);
		}

		private static string GhostscriptPath()
		{
			// Walks up from the test's base directory to the first folder holding stubs/gs.
			DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "gs")))
			{
				dir = dir.Parent;
			}
			return Path.Combine(dir.FullName, "stubs", "gs");
		}

		[Fact]
		public void LogHelperTracesOnlyInMode3()
		{
			string module = "SDKOCPrintGUITests";
			string trace = typeof(Logging.LogHelper).Assembly.Location;
			// The trace file sits beside the assembly, with its three-letter extension replaced by
			// trc.
			trace = trace.Substring(0, trace.Length - 3) + "trc";
			Logging.LogHelper.RegisterLogHelper("SOFTWARE\\", module);
			Logging.LogHelper.NewLog("SOFTWARE\\", module);
			try
			{
				Logging.LogHelper.AddLog("while off");
				Assert.False(File.Exists(trace));

				// Tracing starts once the Mode value under the module's Trace key is 3; before
				// that no file is written.
				Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + module + "\\Trace", true).SetValue("Mode", 3);
				Logging.LogHelper.AddLog("plain line");
				Logging.LogHelper.AddLog("catalog <PrintCatalog id=\"A\"><PrintCatalogEntry name=\"A\" /></PrintCatalog>");
				// A write that fails leaves the file free for the next line.
				Logging.LogHelper.AddLog(null);
				Logging.LogHelper.AddLog("after a failed write");
			}
			finally
			{
				Logging.LogHelper.UnRegisterLogHelper();
			}
			Logging.LogHelper.AddLog("after unregister");

			string[] lines = File.ReadAllLines(trace);
			// Six lines: the plain one, the catalog message split into its text and three indented
			// XML lines, and the line after the null write; nothing is written after
			// unregistering.
			Assert.Equal(6, lines.Length);
			Assert.EndsWith("| plain line", lines[0]);
			Assert.EndsWith("| catalog ", lines[1]);
			int margin = lines[1].IndexOf('|');
			// XML in a message moves under the margin set by the position of '|' in the first
			// line, and each nested element is indented four more spaces.
			Assert.Equal(new string(' ', margin) + "<PrintCatalog id=\"A\">", lines[2]);
			Assert.Equal(new string(' ', margin + 4) + "<PrintCatalogEntry name=\"A\" />", lines[3]);
			Assert.Equal(new string(' ', margin) + "</PrintCatalog>", lines[4]);
			Assert.EndsWith("| after a failed write", lines[5]);
			File.Delete(trace);
		}
	}
}
