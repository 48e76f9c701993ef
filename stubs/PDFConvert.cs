// Stand-in for the PdfToImage.PDFConvert wrapper of Ghostscript's library: it runs
// Ghostscript's command-line program `gs` (Debian package ghostscript) to render the pages.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace PdfToImage
{
    public class PDFConvert
    {
        /// <summary>One file a page, the page number put just before the extension.</summary>
        public bool OutputToMultipleFile;
        /// <summary>Scales each page to fit the Width x Height output size.</summary>
        public bool FitPage;
        /// <summary>The gs device, such as png16m, jpeg or tiffg4.</summary>
        public string OutputFormat;
        public int ResolutionX;
        public int ResolutionY;
        /// <summary>0 leaves the bound unset, so all pages are converted.</summary>
        public int FirstPageToConvert;
        public int LastPageToConvert;
        public int JPEGQuality;
        /// <summary>Output size in pixels; 0 leaves it unset.</summary>
        public int Width;
        public int Height;

        /// <summary>
        /// Renders inputFile to outputFile; throws with gs's own message when gs fails.
        /// </summary>
        public void Convert(string inputFile, string outputFile)
        {
            StringBuilder args = new StringBuilder("-q -dNOPAUSE -dBATCH -dSAFER -dPDFSTOPONERROR -sDEVICE=" + OutputFormat);
            if (ResolutionX > 0 && ResolutionY > 0)
                args.Append(" -r" + ResolutionX + "x" + ResolutionY);
            if (Width > 0 && Height > 0)
                args.Append(" -g" + Width + "x" + Height);
            if (FitPage)
                args.Append(" -dPDFFitPage");
            if (FirstPageToConvert > 0)
                args.Append(" -dFirstPage=" + FirstPageToConvert);
            if (LastPageToConvert > 0)
                args.Append(" -dLastPage=" + LastPageToConvert);
            if (JPEGQuality > 0)
                args.Append(" -dJPEGQ=" + JPEGQuality.ToString(CultureInfo.InvariantCulture));
            if (OutputToMultipleFile)
                outputFile = Path.Combine(Path.GetDirectoryName(outputFile), Path.GetFileNameWithoutExtension(outputFile) + "%d" + Path.GetExtension(outputFile));
            args.Append(" \"-sOutputFile=" + outputFile + "\" \"" + inputFile + "\"");

            ProcessStartInfo start = new ProcessStartInfo("gs", args.ToString());
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process gs = Process.Start(start))
            {
                var error = gs.StandardError.ReadToEndAsync();
                string output = gs.StandardOutput.ReadToEnd();
                gs.WaitForExit();
                if (gs.ExitCode != 0)
                    throw new Exception("gs failed (exit code " + gs.ExitCode + "): " + (output + error.Result).Trim());
            }
        }
    }
}
