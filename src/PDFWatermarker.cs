using System;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Drawing;


namespace PDFUtilitiesNew
{
	//**********************************************************
	// PDFWatermarker
	//**********************************************************
	class PDFWatermarker
    {
		/******************************************************************
         * Method: WatermarkPDF
         * Purpose: Public method used to add a text and/or image watermark
         *          to a named PDF file.
         * Inputs: Filepath to input PDF, Output file path, user password
         *         for the PDF.
         * Inputs: r,g,b - color of text watermark
         *         FontSize - font size of text watermark
         *           Angle - Angle in degrees to rotate the watermark
         *            position - Position of text or image watermark
         *                       on the page
         *         watermarkText - Text used in watermark
         *         ImageFile - Filepath for the image file
         *           If both options are set then the text watermark
         *           is applied first and the image watermark on top.
         * Returns: "" if successful, text of error message on error.
         ******************************************************************/        
        public static string WatermarkPDF(string filepath, string outputFile,
                    string password, int r, int g, int b, float fontSize,
                     float angle, string position, string watermarkText,
                       string imageFile)
        {
            // The reader opens the source here, and the one opened inside AddWatermarkImage later
            // is separate.
            PdfReader   reader = null;
            string      tempOutputfile = null;
   
            try
            {
                if( String.IsNullOrEmpty(password) )
                    reader = new PdfReader(filepath);
                else
                    reader = new PdfReader(filepath, System.Text.Encoding.Default.GetBytes(password));

                // If both a text watermark and an image watermark have been requested
                // write the text watermark to a temporary file beside the output file.
                // Then apply the image watermark to that temporary file.

                tempOutputfile = outputFile;
                // The non-short-circuit & evaluates both sides, so a null text or image path is
                // compared as not empty and both steps run.
                if ((watermarkText!= String.Empty) & (imageFile!= String.Empty))
                {
                    // The intermediate file sits beside the output with "[temp]" added to its
                    // name, so "out.pdf" gives "out[temp].pdf" in the same folder.
                    tempOutputfile = Path.Combine(Path.GetDirectoryName(outputFile), Path.GetFileNameWithoutExtension(outputFile) + "[temp].pdf");
                }

                // The text pass reads from the reader opened above and writes to tempOutputfile.
                // That is the final output when no image is given.
                if (watermarkText != String.Empty)
                   AddWatermark(reader, r, g, b, fontSize,angle, position, watermarkText, tempOutputfile);

                // Close the reader not required for writing.
                reader.Close();
                // The reader must be closed before the image pass opens its own reader on the
                // temporary file.
                reader.Dispose();
                reader = null;

                // Change filepath to the location where the first watermark
                // was applied, otherwise the second watermark will be applied
                // to the original (not with the first) and the first watermark
                // will be overwritten.

                if ((watermarkText != String.Empty) & (imageFile != String.Empty))
                {
                    // The image pass reads the text-watermarked temporary file rather than the
                    // original. Without this, the text watermark would be lost.
                    filepath = tempOutputfile;
                }

                // If only an image is given, filepath still points at the original input, and the
                // image is stamped straight onto it.
                if (imageFile != String.Empty)
                {
                    // The same password is used to open the temporary file. This rests on the text
                    // pass keeping the encryption of the source.
                    AddWatermarkImage(filepath, password, outputFile, imageFile, position, angle);

                    // Delete the temp file if one was created.
                    if (watermarkText != String.Empty)
                        File.Delete(filepath);

                }

                return "";

            }
            catch (Exception err)
            {
                // Every failure is turned into a returned message, and the method never throws. An
                // empty string is the only success signal.
                return "Error-Count not watermark PDF " + Path.GetFileName(filepath) + " " + err.Message;
            }
            finally
            {
                // A reader left open by a failed text pass is closed, and the temporary file of a
                // failed run with both watermarks is removed.
                if (reader != null) reader.Close();
                if (tempOutputfile != null && tempOutputfile != outputFile) Program.DeleteFile(tempOutputfile);
            }

        }


		/******************************************************************
         * Method: AddWatermarkImage
         * Purpose: Writes an image watermark to the PDF specified
         * Inputs:
         *   filepath - File containing the PDF to apply the watermark to
         *   password - user password for the PDF
         *   outputFile - Where to save the completed PDF file.
         *     imageFile - Image file describing watermark
         *         position - Where to position the watermark
         *            angle - Angle to orient the watermark
         ******************************************************************/
        private static void AddWatermarkImage(string filepath, string password, string outputFile, string imageFile,
                                                                  string position, float angle)
        {
            System.Drawing.Image image = null;
            System.Drawing.Image imgNotRotated;

            // The image is loaded only when the path is not empty, so an empty path leaves image
            // null for the GetInstance call.
            if( imageFile != String.Empty)
            {
                imgNotRotated = System.Drawing.Image.FromFile(imageFile);
                // The bitmap is rotated before it goes into the PDF, so the placement below uses
                // the rotated bounding box.
                image = RotateImageHelper.RotateImage(imgNotRotated, angle);
                imgNotRotated.Dispose();
            }

            PdfReader   reader = null;
            if( String.IsNullOrEmpty(password) )
                reader = new PdfReader(filepath);
            else
                reader = new PdfReader(filepath, System.Text.Encoding.Default.GetBytes(password));

            // Save the modified PDF back to a PDF
            FileStream output = new FileStream(outputFile, FileMode.Create);
            PdfStamper stamper = new PdfStamper(reader, output);

            // We will loop through each page of our PDF and add our image watermark
            MemoryStream imagePng = new MemoryStream();
            image.Save(imagePng, System.Drawing.Imaging.ImageFormat.Png);
            image.Dispose();
            iTextSharp.text.Image imagePdf = iTextSharp.text.Image.GetInstance(imagePng.ToArray());
            // PDF page numbers start at 1.
            for (int i = 1; i <= reader.NumberOfPages; i++)
            {
                // The rotation-aware size keeps landscape-rotated pages measured in the
                // orientation the viewer shows.
                iTextSharp.text.Rectangle pageRectangle = reader.GetPageSizeWithRotation(i);

                // Truncation to int means Width / 2 uses integer division. For example, a width of
                // 101 gives an offset of 50.
                int Width = (int)imagePdf.Width;
                int Height = (int)imagePdf.Height;


                // SetAbsolutePosition places the image's lower-left corner. Each branch subtracts
                // the width or height to align the other edges. The margin is 12 points from the
                // sides and bottom and 24 from the top.
                if (position == "Middle Center")
                {
                    float centerX = (pageRectangle.Left + pageRectangle.Right) / 2;
                    float centerY = (pageRectangle.Bottom + pageRectangle.Top) / 2;

                    imagePdf.SetAbsolutePosition(centerX - (Width / 2),
                                          centerY - (Height / 2));
                }
                else if (position == "Middle Left")
                {
                    // The left edge of the image, inset 12 points.
                    float leftX = (pageRectangle.Left) + 12;
                    float centerY = (pageRectangle.Bottom + pageRectangle.Top) / 2;

                    imagePdf.SetAbsolutePosition(leftX,
                                          centerY - (Height / 2));
                }
                else if (position == "Middle Right")
                {
                    float rightX = (pageRectangle.Right) - 12;
                    float centerY = (pageRectangle.Bottom + pageRectangle.Top) / 2;

                    // The right edge of the image ends 12 points inside the page's right edge.
                    imagePdf.SetAbsolutePosition(rightX - Width,
                                          centerY - (Height / 2));
                }
                else if (position == "Top Left")
                {
                    float leftX = (pageRectangle.Left) + 12;
                    float topY = (pageRectangle.Top) - 2 * 12;

                    imagePdf.SetAbsolutePosition(leftX, topY - Height);
                }
                else if (position == "Top Right")
                {
                    float rightX = (pageRectangle.Right ) - 12;
                    float topY = (pageRectangle.Top ) - 2 * 12;

                    imagePdf.SetAbsolutePosition(rightX - Width, topY - Height);
                }
                else if (position == "Top Center")
                {
                    float centerX = (pageRectangle.Left + pageRectangle.Right) / 2;
                    float topY = (pageRectangle.Top ) - 2 * 12;

                    imagePdf.SetAbsolutePosition(centerX - (Width / 2), topY - Height);
                }
                else if (position == "Bottom Left")
                {
                    float leftX = (pageRectangle.Left) + 12;
                    float bottomY = (pageRectangle.Bottom) + 12;

                    imagePdf.SetAbsolutePosition(leftX, bottomY);
                }
                else if (position == "Bottom Right")
                {
                    float rightX = (pageRectangle.Right) - 12;
                    float bottomY = (pageRectangle.Bottom) + 12;

                    imagePdf.SetAbsolutePosition(rightX - Width, bottomY);
                }
                else if (position == "Bottom Center")
                {
                    float centerX = (pageRectangle.Left + pageRectangle.Right) / 2;
                    float bottomY = (pageRectangle.Bottom) + 12;

                    imagePdf.SetAbsolutePosition(centerX - (Width/2), bottomY);
                }


                // Insert watermark
                PdfContentByte overContent = stamper.GetOverContent(i);                
                // The over-content layer draws the image above the existing page content. When
                // text was applied first, the image lands on top of it.
                overContent.AddImage(imagePdf);              
              
            }

            // Close the stamper writer output
            // Flatten fields
            // To not let the forms work
            stamper.FormFlattening = true;

            // Closing the stamper writes and finishes the output file.
            stamper.Close();
            output.Close();


            reader.Close();
            reader.Dispose();
            reader = null;

        }

        /// <summary>
        /// Adds a watermark to a page in a PDF.
        /// </summary>
        private static void AddWaterMarkText(PdfContentByte pdfData, string watermarkText, BaseFont font,
                                 float fontSize, float angle, BaseColor color, string position,
                                  iTextSharp.text.Rectangle realPageSize)
        {
            // Convert the angle from degrees to radians. 
            double      a = angle * Math.PI / 180;


            // Partial opacity lets the page content show through the watermark.
            PdfGState gState = new PdfGState();
            gState.FillOpacity = 0.35f;
            gState.StrokeOpacity = 0.3f;


            // Save and restore limit the opacity, colour and font changes to this watermark, so
            // later drawing on the page is unaffected.
            pdfData.SaveState();
            pdfData.SetGState(gState);
            pdfData.SetColorFill(color);
            pdfData.BeginText();
            pdfData.SetFontAndSize(font, fontSize);
            
            // Length of text being rotated.
            float lengthOfText = font.GetWidthPoint(watermarkText, fontSize);

            // ShowTextAligned with ALIGN_CENTER takes the centre of the text's baseline as the
            // anchor. Each branch computes a centre point.
            if (position == "Middle Center")
            {
                float centerX = (realPageSize.Left + realPageSize.Right) / 2;
                float centerY = (realPageSize.Bottom + realPageSize.Top) / 2;

                pdfData.ShowTextAligned(iTextSharp.text.Element.ALIGN_CENTER,
                                       watermarkText, centerX, centerY,
                                       angle);
            }
            else if (position == "Middle Left")
            {
                // Half the horizontal extent of the rotated text plus 12 points keeps its left end
                // inside the margin. For example, 200 points of text at 0 degrees puts the centre
                // 112 points from the left.
                float centerX = (realPageSize.Left) + (float)(Math.Cos(a) * lengthOfText) / 2+12;
                float centerY = (realPageSize.Bottom + realPageSize.Top) / 2;

                pdfData.ShowTextAligned(iTextSharp.text.Element.ALIGN_CENTER,
                                       watermarkText, centerX, centerY,
                                       angle);
            }
            else if (position == "Middle Right")
            {
                float centerX = (realPageSize.Right) - (float)(Math.Cos(a) * lengthOfText) / 2 - 12;
                float centerY = (realPageSize.Bottom + realPageSize.Top) / 2;

                pdfData.ShowTextAligned(iTextSharp.text.Element.ALIGN_CENTER,
                                       watermarkText, centerX, centerY,
                                       angle);
            }
            else if (position == "Top Left")
            {
                float centerX = (realPageSize.Left) + (float)(Math.Cos(a) * lengthOfText) / 2 + 12;
                // Half the vertical rise of the rotated text, plus 24 points, keeps its upper end
                // below the top. At 90 degrees and 200 points of text, this is 124 points down.
                float topY = (realPageSize.Top) - (float)(Math.Sin(a) * lengthOfText) / 2 - 2*12;

                pdfData.ShowTextAligned(iTextSharp.text.Element.ALIGN_CENTER,
                                       watermarkText, centerX, topY,
                                       angle);
            }
            else if (position == "Top Right")
            {
                float centerX = (realPageSize.Right) -  (float)(Math.Cos(a) * lengthOfText) / 2 - 12;
                float topY = (realPageSize.Top) - (float)(Math.Sin(a) * lengthOfText) / 2 - 2 *12;

                pdfData.ShowTextAligned(iTextSharp.text.Element.ALIGN_CENTER,
                                       watermarkText, centerX, topY,
                                       angle);
            }
            else if (position == "Top Center")
            {
                float centerX = (realPageSize.Left + realPageSize.Right) / 2;
                float topY = (realPageSize.Top) - (float)(Math.Sin(a) * lengthOfText) / 2 - 2 * 12;

                pdfData.ShowTextAligned(iTextSharp.text.Element.ALIGN_CENTER,
                                       watermarkText, centerX, topY,
                                       angle);
            }
            else if (position == "Bottom Left")
            {
                
                float centerX = (realPageSize.Left) + (float)(Math.Cos(a) * lengthOfText) / 2 + 12;
                // At an angle of 0 the sine term is zero, and the baseline sits 12 points above
                // the bottom.
                float bottomY = (realPageSize.Bottom) + (float)(Math.Sin(a) * lengthOfText) / 2 + 12;

                pdfData.ShowTextAligned(iTextSharp.text.Element.ALIGN_CENTER,
                                       watermarkText, centerX, bottomY,
                                       angle);
            }
            else if (position == "Bottom Right")
            {
                float centerX = (realPageSize.Right) - (float)(Math.Cos(a) * lengthOfText) / 2 -12;
                float bottomY = (realPageSize.Bottom) + (float)(Math.Sin(a) * lengthOfText) / 2 + 12;

                pdfData.ShowTextAligned(iTextSharp.text.Element.ALIGN_CENTER,
                                       watermarkText, centerX, bottomY,
                                       angle);
            }
            else if (position == "Bottom Center")
            {
                float centerX = (realPageSize.Left + realPageSize.Right) / 2;
                float bottomY = (realPageSize.Bottom) + (float)(Math.Sin(a) * lengthOfText) / 2 + 12;

                pdfData.ShowTextAligned(iTextSharp.text.Element.ALIGN_CENTER,
                                       watermarkText, centerX, bottomY,
                                       angle);
            }
            // Every BeginText needs a matching EndText before the state is restored.
            pdfData.EndText();
            pdfData.RestoreState();
        }

		/******************************************************************
         * Method: AddWatermark (Text)
         * Purpose: Writes a text watermark to each page of the PDF specified
         * Inputs:
         *   reader - iTextSharp.text.pdf.PdfReader that contains
         *           the PDF to apply the watermark to
         *   r,g,b - color of text watermark
         *   FontSize - font size of text watermark
         *   Angle - Angle to orient the waterwark.
         *   position - Where to position the watermark.
         *   watermarkText - Text used in watermark
         *   outputFile - Where to save the completed PDF file.
         ******************************************************************/
        private static void AddWatermark(PdfReader reader, int r, int g,int b, float fontSize,
                                           float angle, string position, string watermarkText,
                                            string outputFile)
        {                                          
            // Creating a new PDF from the existing one
            using (MemoryStream memoryStream = new MemoryStream(10240))
            {
                // Save the modified PDF back to a PDF
                using (PdfStamper stamper = new PdfStamper(reader, memoryStream))
                {
                    // Select Helvetica as a font type.
                    // We will use this font to create our watermark
                    BaseFont font = BaseFont.CreateFont(BaseFont.HELVETICA, System.Text.Encoding.ASCII.EncodingName, BaseFont.NOT_EMBEDDED);

                    // Loop through each page of the PDF and add the watermark
                    int pageCount = reader.NumberOfPages;
                    // The loop runs over pages 1 to NumberOfPages.
                    for (int i = 1; i <= pageCount; i++)
                    {
                        // Getting the page size to decide where to put our text watermark
                        iTextSharp.text.Rectangle pageRectangle = reader.GetPageSizeWithRotation(i);

                        // Add watermark text
                        // Getting the PdfContentByte object from the Pdfstamper using the GetOverContent
                        // method. The return type is iTextSharp.text.pdf.PdfContentByte
                        PdfContentByte pdfData = stamper.GetOverContent(i);

                        // A new colour is built for each page from components in the 0–255 range.
                        AddWaterMarkText(pdfData, watermarkText, font, fontSize, angle,
                                   new BaseColor(r,g,b), position, pageRectangle);
                    }

                    // Closing inside the using block flushes the stamper into memoryStream before
                    // ToArray. Disposing afterwards does not write the document twice.
                    stamper.Close();
                }

                // Write the new PDF as a byte array
                System.IO.File.WriteAllBytes(outputFile, memoryStream.ToArray());
            }
        }
    }
}
