// Stand-in for the DevExpress rich edit control, with only the members UseWordTemplate calls.
// The document is held as RTF text; .doc, .docx and .pdf files are read and written by
// converting through LibreOffice (soffice --headless --convert-to).

using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.XtraRichEdit
{
    /// <summary>
    /// Keeps the whole document as one RTF string, Document.Rtf, which loading, ReplaceAll,
    /// appending and saving each read or rewrite in the order they are called.
    /// </summary>
    public enum DocumentFormat { Rtf, Doc, OpenXml }

    public class RichEditControl : Control
    {
        public bool EnableToolTips { get; set; }
        public RichEditControlOptions Options { get; } = new RichEditControlOptions();
        public Document Document { get; } = new Document();

        public void LoadDocumentTemplate(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Could not find file '" + fileName + "'.", fileName);
            bool rtf = Path.GetExtension(fileName).Equals(".rtf", StringComparison.OrdinalIgnoreCase);
            Document.Rtf = File.ReadAllText(rtf ? fileName : Convert(fileName, "rtf"));
        }

        public void SaveDocument(string fileName, DocumentFormat format)
        {
            if (format == DocumentFormat.Rtf)
                File.WriteAllText(fileName, Document.Rtf);
            else
                SaveConverted(fileName, format == DocumentFormat.Doc ? "doc" : "docx");
        }

        public void ExportToPdf(string fileName)
        {
            SaveConverted(fileName, "pdf");
        }

        void SaveConverted(string fileName, string extension)
        {
            string rtfFile = Path.Combine(NewTempFolder(), "document.rtf");
            File.WriteAllText(rtfFile, Document.Rtf);
            File.Copy(Convert(rtfFile, extension), fileName, true);
        }

        // Converts a file with LibreOffice into a new temp folder and returns the new file's path.
        static string Convert(string fileName, string extension)
        {
            string folder = NewTempFolder();
            var start = new ProcessStartInfo("soffice",
                $"--headless --convert-to {extension} --outdir \"{folder}\" \"{Path.GetFullPath(fileName)}\"")
            { UseShellExecute = false };
            using (Process soffice = Process.Start(start))
                soffice.WaitForExit();
            string result = Path.Combine(folder, Path.GetFileNameWithoutExtension(fileName) + "." + extension);
            if (!File.Exists(result))
                throw new IOException("LibreOffice could not convert '" + fileName + "' to " + extension + ".");
            return result;
        }

        static string NewTempFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }
    }

    public class RichEditControlOptions
    {
        public BookmarkOptions Bookmarks { get; } = new BookmarkOptions();
    }

    public class BookmarkOptions
    {
        public bool AllowNameResolution { get; set; }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum SearchOptions { None, WholeWord }

    public class Document
    {
        internal string Rtf = @"{\rtf1}";

        public int ReplaceAll(string searchString, string replaceString, SearchOptions options)
        {
            string pattern = Regex.Escape(searchString);
            if (options == SearchOptions.WholeWord)
                pattern = @"(?<!\w)" + pattern + @"(?!\w)";
            int count = 0;
            // This replaces matches anywhere in the raw RTF markup, control words included, unlike
            // DevExpress, which searches only the document's visible text.
            Rtf = Regex.Replace(Rtf, pattern, m => { count++; return replaceString; }, RegexOptions.IgnoreCase);
            return count;
        }

        // Adds the body of an RTF file at the end, on a new paragraph: its outer {\rtf1 ... } and
        // header groups are dropped and the rest is put in one group before the last closing brace.
        public void AppendDocumentContent(string fileName, DocumentFormat format)
        {
            // The format argument is ignored and the file is always parsed as RTF, unlike
            // DevExpress, which reads the file in the format given.
            string body = File.ReadAllText(fileName).Trim();
            body = body.Substring(0, body.Length - 1).Substring(body.IndexOf(@"{\rtf1") + 6);
            foreach (string header in new[] { @"{\fonttbl", @"{\colortbl", @"{\stylesheet", @"{\info" })
                body = DropGroup(body, header);
            Rtf = Rtf.Insert(Rtf.LastIndexOf('}'), @"\par{" + body + "}");
        }

        static string DropGroup(string rtf, string start)
        {
            int first = rtf.IndexOf(start), depth = 0;
            if (first < 0)
                return rtf;
            for (int i = first; i < rtf.Length; i++)
            {
                if (rtf[i] == '\\')
                    i++;
                else if (rtf[i] == '{')
                    depth++;
                else if (rtf[i] == '}' && --depth == 0)
                    return rtf.Remove(first, i + 1 - first);
            }
            return rtf.Remove(first);
        }
    }
}
