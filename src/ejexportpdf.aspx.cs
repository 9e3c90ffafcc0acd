/*
 * Turns the report table that an earlier request left in the session into a downloadable PDF.
 * Page_Load picks the header language from Session["LangID"] and draws the header and each row
 * with WriteLine. It starts a new page whenever the next line would pass the bottom margin, then
 * sends the saved document as the whole response. ThaiFontResolver supplies the font bytes for
 * every face PdfSharp asks for.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

/// <summary>
/// Export PDF File of the E-Journal report: sends the report that ejinvoicelist keeps in Session["dtFrist"] as a PDF file.
/// </summary>
public class EjExportPdf : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// columns, both header arrays and widths are parallel: index c of each describes the same
    /// column, so all four need the same seven entries.
    /// </summary>
    private static readonly string[] columns = { "ReceiptNo", "DateBill", "TotalPrice", "DiscountPrice", "NetPrice", "FullTaxRefNo", "NumberFoPrintReceipt" };
    private static readonly string[] headersThai = { "เลขที่ใบเสร็จ", "วันที่ออกใบเสร็จ", "ราคารวม", "ส่วนลด", "ยอดสุทธิ", "ใบกำกับภาษีเต็มรูป", "จำนวนครั้งพิมพ์ซ้ำ" };
    private static readonly string[] headersEnglish = { "Receipt Number", "Receipt Date", "Total Price", "Discount", "Net", "Full Tax Invoice", "Print Number" };
    /// <summary>
    /// These widths in points sum to 535, so from the 30-point left edge the last column starts at
    /// 495 and the line ends at 565.
    /// </summary>
    private static readonly double[] widths = { 85, 70, 65, 60, 65, 120, 70 };

    protected void Page_Load(object sender, EventArgs e)
    {
        // The resolver is a process-wide static, so only the first request that finds none
        // installs it.
        if (GlobalFontSettings.FontResolver == null)
        {
            GlobalFontSettings.FontResolver = new ThaiFontResolver();
        }
        // A missing LangID converts to 0, so any value but 2 gives English headers.
        DataTable dt = Session["dtFrist"] as DataTable ?? new DataTable();
        string[] headers = Convert.ToInt32(Session["LangID"]) == 2 ? headersThai : headersEnglish;
        // Garuda is only the requested family: the resolver answers every family with the
        // configured Thai file.
        XFont font = new XFont("Garuda", 9, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));

        PdfDocument document = new PdfDocument();
        XGraphics gfx = null;
        double y = 0;
        // The i = -1 pass draws no row; it creates the first page and its header even when the
        // table has no rows.
        for (int i = -1; i < dt.Rows.Count; i++)
        {
            // A page starts at y 40 with the header, and rows follow 14 points apart; on a page
            // 842 points high, rows sit at 58, 72 and on, and the row that would start at 814
            // moves to a new page, so 54 rows fit per page.
            if (gfx == null || y > gfx.PageSize.Height - 40)
            {
                gfx = XGraphics.FromPdfPage(document.AddPage());
                y = 40;
                WriteLine(gfx, font, headers, y);
                y += 18;
            }
            if (i >= 0)
            {
                string[] cells = new string[columns.Length];
                for (int c = 0; c < columns.Length; c++)
                {
                    cells[c] = dt.Rows[i][columns[c]].ToString();
                }
                WriteLine(gfx, font, cells, y);
                y += 14;
            }
        }

        MemoryStream pdf = new MemoryStream();
        document.Save(pdf);
        Response.Clear();
        Response.ContentType = "application/pdf";
        Response.AddHeader("Content-Disposition", "attachment; filename=ejournal.pdf");
        Response.BinaryWrite(pdf.ToArray());
        Response.End();
    }

    /// <summary>
    /// x starts at 30 and advances by each column's width, so text longer than its width runs into
    /// the next column.
    /// </summary>
    private static void WriteLine(XGraphics gfx, XFont font, string[] cells, double y)
    {
        double x = 30;
        for (int c = 0; c < cells.Length; c++)
        {
            gfx.DrawString(cells[c], font, XBrushes.Black, x, y);
            x += widths[c];
        }
    }

    /// <summary>Every face of the report is the Thai TrueType font that Web.config's ThaiFontFile names.</summary>
    private class ThaiFontResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo("Thai");
        }

        /// <summary>
        /// The face name is ignored, and each call reads the file again from the ThaiFontFile path.
        /// </summary>
        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(ConfigurationManager.AppSettings["ThaiFontFile"]);
        }
    }
}
