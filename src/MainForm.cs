/*
 * Builds one document from command-line arguments, writes it out in a chosen format, then closes.
 * The constructor checks the argument count, and when exactly four arguments arrive GetCmdParam
 * fills the four path and format fields through GetPiece. The Load handler then runs CreateOutput,
 * which loads the template, strips the ".Body" word, appends the RTF content and saves or exports
 * according to the format field. Each step is traced through DebugLog2, which appends timestamped
 * lines to Log\DebugLog.txt under the startup folder once VerifyFileExists has made sure the
 * folder exists.
 */
#region

using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;

#endregion

namespace UseWordTemplate
{
    public class MainForm : Form
    {
        #region Fields (4)

        /// <summary>
        /// Each of these four fields stays empty unless GetCmdParam finds a matching argument, and
        /// CreateOutput reads them without checking.
        /// </summary>
        private string TemplateFile = string.Empty;
        private string RTFFile = string.Empty;
        private string OutputFile = string.Empty;
        private string OutputFormat = string.Empty;

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the text after the first '=' up to the first comma, e.g. "/OutputFormat=PDF,x"
        /// gives "PDF" and "/RTFFile=" gives "". With no '=' at all, IndexOf yields -1, so the
        /// whole string is split instead.
        /// </summary>
        public static string GetPiece(string str)
        {
            int length = str.Length;
            int equalsIndex = str.IndexOf("=");


            if (length == equalsIndex + 1)
            {
                return "";
            }
            else
            {
                string value = str.Substring(equalsIndex + 1);
                string[] pieces;
                pieces = value.Split(',');
                if (pieces.Length > 0)
                    return pieces[0];
                else
                    return str.Substring(equalsIndex + 1);
            }
        }

        #endregion

        #region Constructors (1)

        public MainForm(string[] args)
        {
            InitializeComponent();
            // Logging starts before the count check, so every run writes at least this line when
            // the log folder is usable.
            DebugLog2("Length:" + args.Length);
            // With no arguments the designer's minimized, taskbar-hidden window is switched back
            // to normal, but Load still runs CreateOutput with empty fields and then closes.
            if (args.Length < 1)
            {
                ShowInTaskbar = true;
                WindowState = FormWindowState.Normal;
                return;
            }
            // Source Template File-Name
            // Source RTF File-Name
            // Destination File-Name
            // Destination File Format: PDF, RTF, WORD, DOCX
            if (args.Length == 4)
            {
                // Argument order does not matter, since each argument is tested against every key;
                // any nonzero count other than four leaves all four fields empty.
                DebugLog2("args.Length == 4");
                GetCmdParam(args);
            }
        }
        private void GetCmdParam(string[] ArgsStr)
        {
            // Cmd Parameters: /TemplateFile=... /RTFFile=... /OutputFile=... /OutputFormat=PDF
            for (int i = 0; i < ArgsStr.Length; i++)
            {
                DebugLog2("GetCmdParam: " + ArgsStr[i].ToUpper());

                // Keys match case-insensitively by prefix while values keep their case;
                // "/OUTPUTFILE" does not match "/OutputFormat=PDF" because the two differ at "FI"
                // versus "FO". A repeated key overwrites the earlier value.
                if (ArgsStr[i].ToUpper().StartsWith("/TEMPLATEFILE"))
                {
                    TemplateFile = GetPiece(ArgsStr[i]);
                    
                }
                if (ArgsStr[i].ToUpper().StartsWith("/RTFFILE"))
                {
                    RTFFile = GetPiece(ArgsStr[i]);
                    
                }
                if (ArgsStr[i].ToUpper().StartsWith("/OUTPUTFILE"))
                {
                    OutputFile = GetPiece(ArgsStr[i]);

                }
                if (ArgsStr[i].ToUpper().StartsWith("/OUTPUTFORMAT"))
                {
                    OutputFormat = GetPiece(ArgsStr[i]);
                    
                }
            }

        }
        #endregion

        #region Private Methods

        
        // Main Code
        private void Form1_Load(object sender, EventArgs e)
        {
            // CreateOutput catches its own errors, so Close runs after a single attempt whether or
            // not output was written.
            CreateOutput();
            Close();
        }

        private void CreateOutput()
        {
            // Every failure, including a missing template or RTF, is caught here, so nothing
            // propagates to Load; it is logged and the exit code tells the caller.
            try
            {
                DebugLog2("TemplateFile:" + TemplateFile);
                richEditControl1.LoadDocumentTemplate(TemplateFile);
                // Runs after the template loads and before the RTF is appended, so only ".Body"
                // words in the template are removed, never text from the RTF.
                richEditControl1.Document.ReplaceAll(".Body", "", SearchOptions.WholeWord);


                DebugLog2("RTFFile:" + RTFFile);
                // The RTF content is added at the end of the document, after whatever remains of
                // the template.
                richEditControl1.Document.AppendDocumentContent(RTFFile, DocumentFormat.Rtf);


                // The match is case-sensitive: "pdf" or any unknown format hits no case, so
                // nothing is written and the exit code is not set.
                switch (OutputFormat)
                {
                    case "PDF":
                        DebugLog2("OutputFile:" + OutputFile);
                        richEditControl1.ExportToPdf(OutputFile);
                        DebugLog2(OutputFormat);
                        break;
                    case "RTF":
                        DebugLog2("OutputFile:" + OutputFile);
                        richEditControl1.SaveDocument(OutputFile, DocumentFormat.Rtf);
                        DebugLog2(OutputFormat);
                        break;
                    case "WORD":
                        DebugLog2("OutputFile:" + OutputFile);
                        richEditControl1.SaveDocument(OutputFile, DocumentFormat.Doc);
                        DebugLog2(OutputFormat);
                        break;
                    case "DOCX":
                        DebugLog2("OutputFile:" + OutputFile);
                        richEditControl1.SaveDocument(OutputFile, DocumentFormat.OpenXml);
                        DebugLog2(OutputFormat);
                        break;
                }
            }
            catch (Exception ex)
            {
                DebugLog2("ERROR:" + ex.Message);
                Environment.ExitCode = 1;
            }
        }

        // Debug Log
        void DebugLog2(string message)
        {
            string logFolder = Path.Combine(Application.StartupPath, "Log");
            // If the folder cannot be created the message is dropped without any error;
            // AppendAllText creates DebugLog.txt on the first write.
            if (VerifyFileExists("DebugLog.txt", logFolder))
            {
                File.AppendAllText(Path.Combine(logFolder, "DebugLog.txt"), DateTime.Now + " " + message + Environment.NewLine);
            }
        }

        // Check If Folder/File Exists Or Not
        bool VerifyFileExists(string LogFileName, string FileLocation)
        {
            string logFile = string.Format(@"{0}\{1}", FileLocation, LogFileName);
            bool noErrors = true;

            try
            {
                // The folder is created only when neither the file nor the folder exists; the
                // result is false only when CreateDirectory throws, not when the file is absent.
                if (!File.Exists(logFile) && !Directory.Exists(FileLocation))
                {
                    Directory.CreateDirectory(FileLocation);
                }
            }
            catch (Exception)
            {
                noErrors = false;
            }

            return noErrors;
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        ///     True if managed resources should be disposed;
        ///     otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.richEditControl1 = new DevExpress.XtraRichEdit.RichEditControl();
            this.SuspendLayout();
            // 
            // richEditControl1
            // 
            this.richEditControl1.EnableToolTips = true;
            this.richEditControl1.Location = new System.Drawing.Point(12, 12);
            this.richEditControl1.Name = "richEditControl1";
            this.richEditControl1.Options.Bookmarks.AllowNameResolution = false;
            this.richEditControl1.Size = new System.Drawing.Size(226, 117);
            this.richEditControl1.TabIndex = 0;
            this.richEditControl1.Text = "richEditControl1";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(250, 141);
            this.Controls.Add(this.richEditControl1);
            this.Name = "MainForm";
            this.ShowInTaskbar = false;
            this.Text = "Create Output";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private IContainer components;
        /// <summary>
        /// Hosts the document that CreateOutput loads, edits and saves or exports.
        /// </summary>
        private RichEditControl richEditControl1;
    }
}
