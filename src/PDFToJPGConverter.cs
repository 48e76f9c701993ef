/*
 * Renders PDF pages to image files with PdfToImage.PDFConvert. It runs one conversion per
 * comma-separated page range, or a single conversion when no range is given. It first clears
 * outputDir and maps selectedFormat to an output type and file extension through parallel lists.
 * For each range it then sets up a fresh converter with resolution, size, quality and page bounds
 * before converting. Success returns an empty string, failure a message.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using PDFUtilitiesNew;
using PdfToImage;
using System;

namespace PDFUtilitiesNew
{
    class PDFToJPGConverter
    {
        public static string ConvertPDFToJPG(string inputFilepath, string outputDir, int selectedFormat, int iwidth, int iheight, int idpi, int iquality, bool oneImage, bool fitPage, string pageRanges)
        {
            try
            {
                // Each file already in outputDir, whatever its name, is passed to
                // Program.DeleteFile.
                if (Directory.Exists(outputDir))
                {
                    string[] oldFiles = Directory.GetFiles(outputDir);
                    foreach (string oldFile in oldFiles)
                    {
                        Program.DeleteFile(oldFile);
                    }
                }
                // The lists stay index-aligned because each block adds one entry to each, so 0 is
                // PNG, 1 JPEG and 12 PNG Monochrome. A selectedFormat outside 0 to 12 throws, and
                // the error string is returned.
                List<string> listOutputFormat = new List<string>();
                List<string> listOutputType = new List<string>();
                List<string> listOutputExt = new List<string>();



                listOutputFormat.Add("PNG");
                listOutputType.Add("png16m");
                listOutputExt.Add("png");

                listOutputFormat.Add("JPEG");
                listOutputType.Add("jpeg");
                listOutputExt.Add("jpg");

                // Adding the extension before the type does not break alignment, since each list
                // still gains one entry per block.
                listOutputFormat.Add("BMP");
                listOutputExt.Add("bmp");
                listOutputType.Add("bmp16m");

                listOutputFormat.Add("PCX");
                listOutputExt.Add("pcx");
                listOutputType.Add("pcx24b");

                listOutputFormat.Add("PSD");
                listOutputExt.Add("psd");
                listOutputType.Add("psdrgb");

                listOutputFormat.Add("TIFF G4 FAX Encoding");
                listOutputType.Add("tiffg4");
                listOutputExt.Add("tif");

                listOutputFormat.Add("TIFF LZW Compression");
                listOutputType.Add("tifflzw");
                listOutputExt.Add("tif");

                listOutputFormat.Add("TIFF 24 Bit uncompressed");
                listOutputType.Add("tiff24nc");
                listOutputExt.Add("tif");

                listOutputFormat.Add("JPEG Grayscale");
                listOutputType.Add("jpeggray");
                listOutputExt.Add("jpg");

                listOutputFormat.Add("PNG Grayscale");
                listOutputType.Add("pnggray");
                listOutputExt.Add("png");

                listOutputFormat.Add("PNG 256 Colors (8-bit)");
                listOutputType.Add("png256");
                listOutputExt.Add("png");

                listOutputFormat.Add("PNG 16 Colors (4-bit)");
                listOutputType.Add("png16");
                listOutputExt.Add("png");

                listOutputFormat.Add("PNG Monochrome");
                listOutputType.Add("pngmono");
                listOutputExt.Add("png");

                string outputFileType = listOutputType[selectedFormat];
                string ext = listOutputExt[selectedFormat];


                //if page range has been specified by user
                string[] ranges = null;
                // An empty string means one pass over the whole document; a null pageRanges passes
                // this test and fails at Split.
                if (pageRanges != string.Empty)
                {
                    ranges = pageRanges.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                }

                int loop = 1;
                if (ranges != null)
                {
                    loop = ranges.Length;
                }

                for (int i = 0; i < loop; i++)
                {
                    // Each pass builds its own converter, so no setting carries over between
                    // ranges.
                    PdfToImage.PDFConvert pdfconverter = new PdfToImage.PDFConvert();


                    if (oneImage)
                    {
                        pdfconverter.OutputToMultipleFile = false;
                    }
                    else
                    {
                        pdfconverter.OutputToMultipleFile = true;
                    }


                    pdfconverter.FitPage = fitPage;


                    //set the image type
                    pdfconverter.OutputFormat = outputFileType;

                    //set image dpi
                    pdfconverter.ResolutionX = idpi;
                    pdfconverter.ResolutionY = idpi;

                    //set pdf conversion page range
                    int pageRange1 = 0;
                    int pageRange2 = 0;
                    if (ranges != null)
                    {
                        // Entries are a single page or an a-b span, as in "3" or "3-5".
                        if (ranges[i].IndexOf("-") >= 0)
                        {
                            string[] pageRangesArray2 = ranges[i].Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                            pageRange1 = int.Parse(pageRangesArray2[0]);
                            pageRange2 = int.Parse(pageRangesArray2[1]);
                        }
                        else
                        {
                            //only one page has been selected
                            pageRange1 = int.Parse(ranges[i]);
                            pageRange2 = pageRange1;
                        }
                    }


                    // Without ranges both bounds stay 0, and the converter's page bounds are left
                    // unset.
                    if (pageRange1 != 0 || pageRange2 != 0)
                    {
                        pdfconverter.FirstPageToConvert = pageRange1;
                        pdfconverter.LastPageToConvert = pageRange2;
                    }

                    pdfconverter.JPEGQuality = iquality;


                    //specify width / height of the output image.
                    if (iwidth != 0 || iheight != 0)
                    {
                        pdfconverter.Width = iwidth;
                        pdfconverter.Height = iheight;
                    }

                    // For input report.pdf, PNG and range "3-5", the output is report.pdf.From
                    // Page 3..png in outputDir; with no range the page part reads 1.
                    string outfilename = Path.Combine(outputDir, Path.GetFileName(inputFilepath) + ".From Page " + (pageRange1 == 0 ? "1" : pageRange1.ToString()));
                    string fileEXT = ".." + ext;
                    string outputFile = outfilename + fileEXT;
                    pdfconverter.Convert(inputFilepath, outputFile);
                }
                return "";
            }
            catch (Exception ex)
            {
                return "Error could not convert PDF to JPG  " + ex.Message;
            }

        }
    }
}
