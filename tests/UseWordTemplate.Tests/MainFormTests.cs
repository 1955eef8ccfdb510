/*
 * Tests the built UseWordTemplate.exe by running it under Mono with a template t.rtf and a body
 * b.rtf in a fresh temp folder. They then check the exit code, the output file's leading bytes,
 * the text of an RTF output and the last line of the program's debug log. MainForm.GetPiece is
 * also called directly. Because xUnit creates a new instance for each test, every test gets its
 * own folder and freshly written inputs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace UseWordTemplate.Tests
{
    // Runs the built program as a caller does; one class, so LibreOffice never runs twice at once.
    public class MainFormTests
    {
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public MainFormTests()
        {
            // Both inputs contain .Body once, and the RTF case expects exactly one .Body in the
            // output.
            File.WriteAllText(Path.Combine(folder, "t.rtf"), @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Dear reader\par .Body\par}");
            File.WriteAllText(Path.Combine(folder, "b.rtf"), @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Body text .Body\par}");
        }

        void Run(string args, int exitCode = 0)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UseWordTemplate.exe");
            // The working directory is the temp folder, so the relative file names in the
            // arguments resolve there.
            using (Process program = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { WorkingDirectory = folder, UseShellExecute = false }))
            {
                program.WaitForExit();
                Assert.Equal(exitCode, program.ExitCode);
            }
        }

        [Theory]
        [InlineData("PDF", "out.pdf", "%PDF")]
        [InlineData("RTF", "out.rtf", @"{\rtf1")]
        [InlineData("WORD", "out.doc", "\u00D0\u00CF\u0011\u00E0")]
        [InlineData("DOCX", "out.docx", "PK")]
        public void WritesEachFormat(string format, string output, string start)
        {
            Run("/TemplateFile=t.rtf /RTFFile=b.rtf /OutputFile=" + output + " /OutputFormat=" + format);
            // Code page 28591 maps each byte to one char, so binary outputs such as .doc and .pdf
            // can be checked by their first bytes as a string.
            string written = File.ReadAllText(Path.Combine(folder, output), Encoding.GetEncoding(28591));
            Assert.StartsWith(start, written);
            if (format == "RTF")
            {
                Assert.Contains("Dear reader", written);
                Assert.Contains("Body text", written);
                Assert.Single(Regex.Matches(written, @"\.Body").Cast<Match>());
            }
        }

        [Theory]
        [InlineData(@"/OutputFile=C:\out.pdf,x", @"C:\out.pdf")]
        [InlineData("/OutputFile=", "")]
        [InlineData("/OutputFile", "/OutputFile")]
        public void GetPieceTakesTheValue(string argument, string value)
        {
            // The cases show GetPiece returning the text after '=' up to a comma, an empty string
            // for a bare '=', and the whole argument when there is no '='.
            Assert.Equal(value, MainForm.GetPiece(argument));
        }

        [Fact]
        public void SwitchNamesMatchByPrefixIgnoringCase()
        {
            Run("/templatefile=t.rtf /rtffile=b.rtf /outputfile=out.rtf /outputformat=RTF");
            Assert.True(File.Exists(Path.Combine(folder, "out.rtf")));
        }

        // The last line of the debug log tells why nothing was written; an error exits with 1.
        [Theory]
        [InlineData("/TemplateFile=t.rtf /RTFFile=b.rtf /OutputFile=out.pdf", "ERROR:Could not find file ''.", 1)]
        [InlineData("/TemplateFile=t.rtf /RTFFile=b.rtf /OutputFile=out.pdf /OutputFormat=pdf", "RTFFile:b.rtf", 0)]
        [InlineData("/TemplateFile=none.rtf /RTFFile=b.rtf /OutputFile=out.pdf /OutputFormat=PDF", "ERROR:Could not find file 'none.rtf'.", 1)]
        public void WritesNothing(string args, string logEnd, int exitCode)
        {
            // Without /OutputFormat the error names an empty file and the exit code is 1. A
            // lowercase pdf writes nothing but exits 0, with the log ending at the RTFFile line. A
            // missing template exits 1.
            Run(args, exitCode);
            Assert.False(File.Exists(Path.Combine(folder, "out.pdf")));
            // The log lies beside the exe, not in the temp folder, so earlier runs share it and
            // only its last line is checked.
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "DebugLog.txt");
            Assert.EndsWith(logEnd, File.ReadAllLines(log).Last());
        }
    }
}
