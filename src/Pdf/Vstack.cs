/*
 * Draws rows or columns of text into a rectangle on a PdfSharp page, keeping a cursor that moves
 * down after each vertical cell and right after each horizontal one. The caller assigns gfx, calls
 * SetRect to place the rectangle and reset both cursors, and sets ofsetYdef or ofsetXdef for the
 * overloads that omit a step. Text is centered vertically in its cell and left-aligned, or
 * right-aligned when right is set.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using MarkerDatabase.Models;
using MarkerDatabase.Converters;

namespace MarkerDatabase.Pdf
{
    class Vstack
    {
        XPdfFontOptions options;
        XFont font;
        XFont fontB;
        public XGraphics gfx { get; set; }
        public void SetFont (XFont f1, XFont f2) { font = f1; fontB = f2; }
        public XStringFormat format { get; set; }
        public XStringFormat formatR { get; set; }
        public int posx { get; set; }
        public int posy { get; set; }
        public int height { get; set; }
        public int width { get; set; }
        /// <summary>
        /// Offsets from posy and posx; SetRect resets them to zero and the draw methods only add to
        /// them.
        /// </summary>
        public int aktY { get; set; }
        public int ofsetYdef { get; set; }

        public int aktX { get; set; }
        public int ofsetXdef { get; set; }
        public void SetRect(int x, int y, int w, int h)
        {
            posx = x;
            posy = y;
            width = w;
            height = h;
            aktY = 0;
            aktX = 0;
        }
        public void DrawText(string value,bool bold, bool right,int ofsetY)
        {
          // Each cell spans the full width and ofsetY in height; with SetRect(10, 20, 100, 50) and
          // a step of 6, the first line lands at y 20 and the next at 26.
          XRect rect = new XRect(posx,  posy+aktY, width, ofsetY);
          string s = "";
          // Null or empty text still draws an empty cell and advances the cursor, so later rows
          // keep their positions.
          if (!string.IsNullOrEmpty(value)) s = value;
          gfx.DrawString(s, bold ? fontB : font, XBrushes.Black,rect, right ? formatR : format);
          aktY += ofsetY;
        }
        public void DrawText (string value, bool bold, bool right)
        { DrawText(value, bold, right, ofsetYdef); }

        public void DrawText(string value, bool bold) { DrawText(value, bold, false, ofsetYdef); }
        public void DrawText(string value, int ofsetY) { DrawText(value, false, false, ofsetY); }
        public void DrawText(string value) { DrawText(value, false, false,ofsetYdef); }

        //horizontalny
        public void DrawTextH(string value, bool bold, bool right, int ofsetX)
        {
            // Horizontal cells take the rectangle's full height and ofsetX in width.
            XRect rect = new XRect(posx+ aktX, posy , ofsetX, height);
            string s = "";
            if (!string.IsNullOrEmpty(value)) s = value;
            gfx.DrawString(s, bold ? fontB : font, XBrushes.Black, rect, right ? formatR : format);
            aktX += ofsetX;
        }
        public void DrawTextH(string value, bool bold, bool right)
        { DrawTextH(value, bold, right, ofsetXdef); }

        public void DrawTextH(string value, bool bold) { DrawTextH(value, bold, false, ofsetXdef); }
        public void DrawTextH(string value, int ofsetX) { DrawTextH(value, false, false, ofsetX); }
        public void DrawTextH(string value) { DrawTextH(value, false, false, ofsetXdef); }

        public Vstack()
        {
            options = new XPdfFontOptions(PdfFontEncoding.Unicode, PdfFontEmbedding.Default);
            font = new XFont("Verdana", 4, XFontStyleEx.Regular, options);
            fontB = new XFont("Verdana", 4, XFontStyleEx.Bold, options);
            format = new XStringFormat();
            format.Alignment = XStringAlignment.Near;
            format.LineAlignment = XLineAlignment.Center;
            formatR = new XStringFormat();
            formatR.Alignment = XStringAlignment.Far;
            formatR.LineAlignment = XLineAlignment.Center;

        }

    }
}
