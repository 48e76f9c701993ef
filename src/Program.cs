/*
 * Runs one PDF job from a command line. Main passes the first argument as the command name and the
 * rest to Run. Run chooses the job by name and argument count together, and parses each argument
 * into the type that job expects. A job returns "" on success or an error message. Run returns
 * null for the usage text. DeleteFile removes a file only when it exists.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PDFUtilitiesNew
{
    class Program
    {
        const string Usage = @"usage: PDFUtilities.exe COMMAND ARGS...   (bools are true/false, """" is an empty value)
  delete    password file outputFile emptyPages pageRanges pagesEvery pagesEveryValue oddPages evenPages containingText textToContain
  rotate    password file outputFile pageRanges pagesEvery pagesEveryValue oddPages evenPages containingText textToContain angle
  split     password file outputDir emptyPages emptyPagesValue pageRanges pagesEvery pagesEveryValue oddPages evenPages containingText textToContain splitBookmarks bookmarksLevel
  html      file password outputFile
  rtf       file password outputFile
  text      file password outputFile
  image     file outputDir format width height dpi quality oneImage fitPage pageRanges
  watermark file outputFile password r g b fontSize angle position watermarkText imageFile
  wordcount password listFile outputFile";

        /// <summary>
        /// Runs one job: prints a returned error message and exits 1, or exits 0 on success.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // With no arguments at all, Run is never called and result stays null, so a bare start
            // prints the usage.
            string result = args.Length > 0 ? Run(args[0], args.Skip(1).ToArray()) : null;
            if (result == null)
            {
                Console.Error.WriteLine(Usage);
                return 1;
            }
            // An empty string is how every job reports success; any other text is that job's error
            // message.
            if (result != "")
            {
                Console.Error.WriteLine(result);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Calls the job named by command with its arguments in the method's own order; null for
        /// an unknown command or a wrong number of arguments.
        /// </summary>
        internal static string Run(string command, string[] a)
        {
            // The key joins the name and the count, so "split" with 14 arguments becomes "split
            // 14". A known name with the wrong count, such as "html 2", falls to default before
            // any a[i] is read.
            switch (command + " " + a.Length)
            {
                case "delete 11":
                    // bool.Parse and int.Parse throw on text they cannot read, such as "yes". That
                    // exception leaves Run instead of producing the usage.
                    return PDFPageDeleter.DeletePDFPages(a[0], a[1], a[2], bool.Parse(a[3]), a[4], bool.Parse(a[5]), int.Parse(a[6]), bool.Parse(a[7]), bool.Parse(a[8]), bool.Parse(a[9]), a[10]);
                case "rotate 11":
                    return PDFRotator.RotatePDFPages(a[0], a[1], a[2], a[3], bool.Parse(a[4]), int.Parse(a[5]), bool.Parse(a[6]), bool.Parse(a[7]), bool.Parse(a[8]), a[9], int.Parse(a[10]));
                case "split 14":
                    return PDFSplitter.SplitPDFPages(a[0], a[1], a[2], bool.Parse(a[3]), int.Parse(a[4]), a[5], bool.Parse(a[6]), int.Parse(a[7]), bool.Parse(a[8]), bool.Parse(a[9]), bool.Parse(a[10]), a[11], bool.Parse(a[12]), int.Parse(a[13]));
                // The html, rtf and text jobs take the file before the password. Delete, rotate,
                // split and wordcount take the password first.
                case "html 3":
                    return PDFToHTMLConverter.ConvertPDFToHTML(a[0], a[1], a[2]);
                case "rtf 3":
                    return PDFToRTFConverter.ConvertPDFToRTF(a[0], a[1], a[2]);
                case "text 3":
                    return PDFToTextConverter.ConvertPDFToText(a[0], a[1], a[2]);
                case "image 10":
                    return PDFToJPGConverter.ConvertPDFToJPG(a[0], a[1], int.Parse(a[2]), int.Parse(a[3]), int.Parse(a[4]), int.Parse(a[5]), int.Parse(a[6]), bool.Parse(a[7]), bool.Parse(a[8]), a[9]);
                case "watermark 11":
                    // fontSize and angle are parsed with the invariant culture, so "30.5" reads
                    // the same whatever the machine's decimal separator.
                    return PDFWatermarker.WatermarkPDF(a[0], a[1], a[2], int.Parse(a[3]), int.Parse(a[4]), int.Parse(a[5]),
                        float.Parse(a[6], CultureInfo.InvariantCulture), float.Parse(a[7], CultureInfo.InvariantCulture), a[8], a[9], a[10]);
                case "wordcount 3":
                    return PDFWordCounter.CountPDFWords(a[0], a[1], a[2]);
                // This is reached both by unknown names and by known names with the wrong argument
                // count. Main prints the usage for both.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Removes a file left over from an earlier run; a missing file is not an error.
        /// </summary>
        public static void DeleteFile(string path)
        {
            // Checking first means a path that was never written is skipped quietly.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
