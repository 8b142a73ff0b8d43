/*
 * Builds an A4 PDF that lists a line's markers in rows of 38 per page. An optional map image takes
 * the whole first page. Every page gets the same frame, logo, line details header, column header
 * band and a "page: n/N" footer. The markers are read in order through a counter kept across
 * pages, so each marker row appears once. The thread culture is switched to sk-SK while drawing
 * and put back before the document is returned.
 */
using MarkerDatabase.Models;
using MarkerDatabase.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace MarkerDatabase.ViewModels
{
    /// <summary>
    /// Zestava kompletna line pre PDF
    /// </summary>
    public class LinePrintPDF
    {
        public PdfDocument CreateDocument(List<MarkerLocal> lMarkers, TrasaLocal trasa, string pngImage)

        {
            int end = lMarkers.Count; // pocet markerov spolu
            int ipag = 0; // ktora ide stranka
            int Npage = 0; // pocet stran

            if (end > 0)
            {
                // Ceiling division by 38 rows per page: 38 markers give (38+37)/38 = 1 page, 39
                // give 76/38 = 2 pages.
                Npage = ((end + 37) / 38); // stran markerov vratane necelej
            }

            // The map is always page 0, so when it is present the marker pages start at the second
            // page.
            if (!string.IsNullOrEmpty(pngImage)) { Npage += 1; } // mapa je stranka naviac

            // correct culture

            System.Globalization.CultureInfo current = Thread.CurrentThread.CurrentCulture;
            string languageCode = "sk-SK";
            // The previous culture is kept in current and restored after the loop, so the caller's
            // thread culture does not change.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(languageCode);

            PdfDocument document = new PdfDocument();
            document.Info.Author = "Markerdatabase";

            #region stranky
            for (int p = 0; p < Npage; p++)
            {
                PdfPage page = document.AddPage();
                page.Size = PdfSharp.PageSize.A4;
                TrimMargins margins = new TrimMargins();
                margins.All = 0;
                page.TrimMargins = margins;

                // All coordinates below are in millimetres, so the 190 × 277 frame leaves 10 mm
                // borders inside the 210 × 297 A4 sheet.
                XGraphics gfx = XGraphics.FromPdfPage(page, PdfSharp.Drawing.XGraphicsUnit.Millimeter);

                XPen pen1 = new XPen(XColors.Black, 0.1);
                XRect rect = new XRect(10, 10, 190, 277);
                gfx.DrawRectangle(pen1, rect);

                XPdfFontOptions op = new XPdfFontOptions(PdfFontEncoding.Unicode, PdfFontEmbedding.Always);
                XFont font = new XFont("Verdana", 4, XFontStyleEx.Regular, op);
                XStringFormat format = new XStringFormat();
                format.Alignment = XStringAlignment.Near;
                format.LineAlignment = XLineAlignment.Center;

                Vstack vs = new Vstack();
                vs.gfx = gfx;
                vs.ofsetYdef = 6;

                int XZ = 0;
                // The logo is read by a relative path on every page, so it is looked up against
                // the process working directory.
                XImage image = XImage.FromFile("LogoMDB-b.png");
                double xpos = 12; double ypos = 12; double wx = 70; double hy = 30;
                gfx.DrawImage(image, xpos, ypos, wx, hy);
                image.Dispose();

                XFont head1 = new XFont("Verdana", 6, XFontStyleEx.Regular, op);
                XFont head2 = new XFont("Verdana", 4, XFontStyleEx.Regular, op);

                rect = new XRect(90, 12, 20, 6); gfx.DrawString("line : ", font, XBrushes.Black, rect, format);
                rect = new XRect(90, 20, 20, 6); gfx.DrawString("desc.: ", font, XBrushes.Black, rect, format);
                rect = new XRect(90, 26, 20, 6); gfx.DrawString("type : ", font, XBrushes.Black, rect, format);
                rect = new XRect(90, 32, 20, 6); gfx.DrawString("admin: ", font, XBrushes.Black, rect, format);
                rect = new XRect(90, 38, 20, 6); gfx.DrawString("       ", font, XBrushes.Black, rect, format);

                rect = new XRect(105, 12, 90, 6); gfx.DrawString(trasa.tracename, head1, XBrushes.Black, rect, format);
                rect = new XRect(105, 20, 90, 6); gfx.DrawString(trasa.description, font, XBrushes.Black, rect, format);
                rect = new XRect(105, 26, 90, 6); gfx.DrawString(trasa.linetype, head2, XBrushes.Black, rect, format);
                rect = new XRect(105, 32, 90, 6); gfx.DrawString(trasa.lineadmin, font, XBrushes.Black, rect, format);
                rect = new XRect(105, 38, 90, 6); gfx.DrawString(trasa.adminemail, font, XBrushes.Black, rect, format);

                XZ = 40;
                gfx.DrawLine(pen1, 10, XZ + 5, 200, XZ + 5);

                // Only the map page gets the single "Map view:" header; every other page gets the
                // six marker columns, whose widths 15+30+55+35+35+18 fill the 188 mm band.
                if (p == 0 && !string.IsNullOrEmpty(pngImage))
                {
                    vs.SetRect(11, XZ + 6, 188, 6);

                    gfx.DrawRectangle(XBrushes.LightGray, new XRect(11, XZ + 6, 188, 6));
                    vs.DrawTextH("Map view:", 150);
                }
                else
                {
                    vs.SetRect(11, XZ + 6, 188, 6);

                    gfx.DrawRectangle(XBrushes.LightGray, new XRect(11, XZ + 6, 188, 6));
                    vs.DrawTextH("row", 15);
                    vs.DrawTextH("marker ID", 30);
                    vs.DrawTextH("description", 55);
                    vs.DrawTextH("GPS Long", 35);
                    vs.DrawTextH("GPS Lat", 35);
                    vs.DrawTextH("Depth", 18);
                }
                gfx.DrawLine(pen1, 10, XZ + 12, 200, XZ + 12);

                XPen pen2 = new XPen(XColors.Black, 0.1);
                pen2.DashStyle = PdfSharp.Drawing.XDashStyle.Custom;
                pen2.DashPattern = new double[] { 4, 4, 1, 4 };
                // If the map file does not exist, page 0 keeps only its header and footer, and
                // markers still start on the next page.
                if (!string.IsNullOrEmpty(pngImage) && p == 0)
                {

                    if (File.Exists(pngImage))
                    {
                        XImage mapimage = XImage.FromFile(pngImage);

                        // Both ratios are kept so the image can be fitted by width or, if too
                        // tall, by height.
                        double ratioHW = Convert.ToDouble(mapimage.PixelHeight) / Convert.ToDouble(mapimage.PixelWidth); // correction for vertical or horizontal pictures

                        double ratioWH = Convert.ToDouble(mapimage.PixelWidth) / Convert.ToDouble(mapimage.PixelHeight); // correction for vertical or horizontal pictures

                        int imgW2 = 190;
                        int imgH2 = (int)(190 * ratioHW);

                        // The height is capped at 220 mm. For an 800 × 1200 px image, the height
                        // at 190 mm width is 285, so it becomes 220 high and (int)(220 × 0.667) =
                        // 146 wide. A 1000 × 800 px image stays 190 × 152.
                        if (imgH2 > 220)
                        {
                            imgH2 = 220;
                            imgW2 = (int)(220 * ratioWH);

                        }
                        gfx.DrawImage(mapimage, 10, XZ + 12, imgW2, imgH2);
                        XZ += 190;
                        mapimage.Dispose();
                    }
                }
                else
                {
                    int izz = XZ + 12;
                    // 38 rows of 6 mm from y 52 end at 280, exactly on the footer line drawn
                    // later.
                    for (int i = 0; i < 38; i++)
                    {
                        // ipag carries over from page to page, so the last page simply leaves its
                        // unused rows empty.
                        if (ipag < end)
                        {
                            MarkerLocal rr = lMarkers[ipag];

                            vs.SetRect(11, izz, 188, 6);
                            vs.DrawTextH(rr.rownumber, 15);
                            vs.DrawTextH(rr.markerid, 30);
                            vs.DrawTextH(rr.markerdesc, 55);


                            // A white 44 × 4 mm band is painted in the GPS area before the
                            // coordinate text is drawn over it.
                            gfx.DrawRectangle(XBrushes.White, new XRect(127, izz + 1, 44, 4));

                            vs.DrawTextH(rr.gpsdlzka2, 35);
                            vs.DrawTextH(rr.gpssirka2, 35);

                            // Depth goes through a different DrawTextH overload with two flags,
                            // unlike the other columns.
                            vs.DrawTextH(rr.depthS, false, true, 18);

                            izz = izz + 6;
                            ipag += 1;

                            // A dashed line with a 4-4-1-4 pattern closes each row at its lower
                            // edge.
                            gfx.DrawLine(pen2, 10, izz, 200, izz);
                        }

                    }
                }

                gfx.DrawLine(pen1, 10, 280, 200, 280); // posledny 280
                vs.SetRect(12, 281, 188, 6);

                // The footer shows the 1-based page number against the total, e.g. "page: 2/3".
                vs.DrawTextH("page: " + (p + 1).ToString() + "/" + Npage.ToString(), 188);

            }
            #endregion
            // The culture is restored only after every page is drawn, because text drawn in the
            // loop is meant to use sk-SK.
            Thread.CurrentThread.CurrentCulture = current;
            return document;
        }

    }
}
