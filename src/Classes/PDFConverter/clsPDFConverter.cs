/*
 * Converts PostScript to PDF, PDF to PostScript, and runs a PostScript merge by starting the
 * Ghostscript console program gswin32c.exe from the given install folder's bin as a hidden child
 * process. The constructor derives the bin, lib and fonts paths from the install folder. Each
 * public method fills an argument template's {in}, {out}, {lib} and {fonts} placeholders and
 * passes the command line to runProcess. runProcess reports success only when the process starts
 * and exits with code zero, and on failure adds stderr or the exception message to the returned
 * text.
 */
using System;

namespace SDKOCPrintGUI.Classes.PDFConverter
{
    public class clsPDFConverter
    {
        private string m_gsPath;
        private string m_gsPathBin;
        private string m_gsPathFont;
        private string m_gsPathLib;

        private string m_ApplPstopdfApp;
        private string m_ApplPdftopsApp;
        private string m_ApplPstopdf = "gswin32c.exe";
        private string m_ApplPdftops = "gswin32c.exe";

        /// <summary>
        /// Both conversion templates quote the output path; PDF2PS also quotes {in}, while PS2PDF
        /// leaves {in} bare and runs with -dNOSAFER instead of -dSAFER.
        /// </summary>
        private const string c_sOptionsPDF2PS = "-q -I\"{lib}\";\"{fonts}\" -sOutputFile#\"{out}\" -dNOPAUSE -dBATCH -dSAFER -sDEVICE#pswrite \"{in}\"";
        private const string c_sOptionsPS2PDF = "-q -I\"{lib}\";\"{fonts}\" -sOutputFile#\"{out}\" -dNOPAUSE -dBATCH -dNOSAFER -sDEVICE#pdfwrite {in}";
        /// <summary>
        /// There is no {out} placeholder: runMerge's single input string becomes the -sOutputFile
        /// value, and without -q Ghostscript's progress text reaches standard output.
        /// </summary>
        private const string c_sOptionsMergePS = "-I\"{lib}\";\"{fonts}\" -dNOCACHE -dNOPAUSE -sDEVICE=pswrite -dBATCH -sOutputFile={in}";

        public clsPDFConverter(string gsPath)
        {
            m_gsPath = gsPath;
            // Paths are joined with a backslash, so gsPath should not end in one; for example,
            // gsPath "X" gives "X\bin".
            m_gsPathBin = gsPath + "\\bin";
            m_gsPathLib = gsPath + "\\lib";
            m_gsPathFont = gsPath + "\\fonts";

            // Both directions resolve to the same executable, so only the argument template
            // decides which conversion runs.
            m_ApplPstopdfApp = m_gsPathBin + "\\" + m_ApplPstopdf;
            m_ApplPdftopsApp = m_gsPathBin + "\\" + m_ApplPdftops;
        }

        public bool convertPsToPDF(string thePathToPSFile, string thePathToPDFFile, out string StdOutStream)
        {
            StdOutStream = "";
            // An empty path returns false without starting a process; a null path throws here
            // instead.
            if (thePathToPDFFile.Equals("") || thePathToPSFile.Equals(""))
                return false;

            bool bSuccess = this.runConvert(thePathToPSFile, thePathToPDFFile, m_ApplPstopdfApp, false, out StdOutStream);

            return bSuccess;
        }

        public bool convertPDFToPs(string thePathToPDFFile, string thePathToPsFile, out string StdOutStream)
        {
            StdOutStream = "";
            if (thePathToPDFFile.Equals("") || thePathToPsFile.Equals(""))
                return false;


            // Arguments go in source-then-target order, so the PDF path fills {in}.
            bool bSuccess = this.runConvert(thePathToPDFFile, thePathToPsFile, m_ApplPdftopsApp, true, out StdOutStream);

            return bSuccess;
        }

        public bool runMerge(string input, out string StdOutStream)
        {
            StdOutStream = string.Empty;
            string args = c_sOptionsMergePS;
            
            // The input is inserted unchanged, with no quotes added around it.
            args = args.Replace("{in}", input);
            args = args.Replace("{lib}", m_gsPathLib);
            args = args.Replace("{fonts}", m_gsPathFont);

            bool bSuccess = this.runProcess(args,  m_ApplPdftopsApp, out StdOutStream);

            return bSuccess;
        }

        private bool runConvert(string input, string output, string cmd, bool bPDF2PS, out string StdOutStream)
        {
            StdOutStream = string.Empty;
            string args = string.Empty;
            if (bPDF2PS == true)
            {
                args = c_sOptionsPDF2PS;
            }
            else
            {
                args = c_sOptionsPS2PDF;
            }
            args = args.Replace("{in}", input);
            // Quotes are stripped from the output path because the template already wraps {out} in
            // quotes. {in} is inserted unchanged, so callers must quote it themselves for the
            // PS-to-PDF template.
            args = args.Replace("{out}", output == null ? null : output.Replace("\"", ""));
            args = args.Replace("{lib}", m_gsPathLib);
            args = args.Replace("{fonts}", m_gsPathFont);

            bool bSuccess = this.runProcess(args, cmd, out StdOutStream);
            
            return bSuccess;
        }


        /// <summary>
        /// returns <b>true</b> if successful.
        /// fills Errr and Output messages, so a client can read it from e.g. the console
        /// returns <b>false</b> if not successful.
        /// </summary>
        private bool runProcess(string args, string cmd, out string StdOutStream)
        {
            StdOutStream = string.Empty;
            bool bSuccess = false;
            try 
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();

                process.StartInfo.FileName = cmd;
                process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.Arguments = args;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.WorkingDirectory = m_gsPathBin;
               
                // Start's result is the initial success value, and a nonzero exit code later
                // overrides it.
                bSuccess = process.Start();
                // Both streams are read while the process runs, stderr on another thread, so the
                // converter never blocks on a full pipe buffer.
                System.Threading.Tasks.Task<string> StdErrTask = process.StandardError.ReadToEndAsync();
                StdOutStream = process.StandardOutput.ReadToEnd();
                // The wait comes after stdout has been read to its end, so the process can finish
                // writing before this call returns.
                process.WaitForExit();

                // Result blocks until the stderr read started above has completed.
                string StdErrStream = StdErrTask.Result;

                if (process.ExitCode != 0) 
                {
                    bSuccess = false;
                }

                // Stderr is appended, after a newline, only when the run failed, so a successful
                // run returns standard output alone.
                if (bSuccess == false)
                {
                    StdOutStream += "\n";
                    StdOutStream += StdErrStream;
                }
                process.Close();
                process = null;
            }

            catch (Exception e) 
            {
                // Any failure to start the process or read its output ends here, for example a
                // missing executable. The message is appended to whatever output was already
                // captured.
                StdOutStream += e.Message;
                bSuccess = false;
            }

            return bSuccess;
        }

        private void say(string s)
        {
        }
    }
}
