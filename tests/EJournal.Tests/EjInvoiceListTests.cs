/*
 * Drives ejinvoicelist.aspx and ejexportpdf.aspx over HTTP on a local site, after DataSet has
 * piped data.sql into the ejournal database through the mariadb client. PageClient plays one
 * browser: Open or CreateReport fills Html, and Rows and StartupScript parse that last page, so
 * they must follow a request. xUnit builds a new test-class instance, and with it a new PageClient
 * and cookie jar, for every test, so each test runs in its own session.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace EJournal.Tests;

/// <summary>Loads data.sql into the site's database once, before the tests.</summary>
public class DataSet
{
    public DataSet()
    {
        // A non-zero exit fails every test in the class, since the fixture is built before any of
        // them runs.
        var mariadb = Process.Start(new ProcessStartInfo("mariadb", "ejournal") { RedirectStandardInput = true })!;
        mariadb.StandardInput.Write(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.sql")));
        mariadb.StandardInput.Close();
        mariadb.WaitForExit();
        Assert.Equal(0, mariadb.ExitCode);
    }
}

/// <summary>A user's browser on the page: keeps the session cookie and posts the form back with its hidden fields.</summary>
public class PageClient
{
    public const string Url = "http://127.0.0.1:8080/ejinvoicelist.aspx";
    /// <summary>
    /// The cookie container keeps the session cookie, which carries the report table from
    /// CreateReport to the export request.
    /// </summary>
    readonly HttpClient http = new(new HttpClientHandler { CookieContainer = new CookieContainer() });
    public string Html = "";

    public string Open() => Html = http.GetStringAsync(Url).Result;

    public HttpResponseMessage GetResponse(string url) => http.GetAsync(url).Result;

    /// <summary>Create Report for January 2026 over All Shop, with the given fields changed.</summary>
    public string CreateReport(params (string Name, string Value)[] changes)
    {
        // A post needs the hidden state fields of an earlier page, so a client that has loaded
        // nothing fetches the page first.
        if (Html == "") Open();
        // Defaults: "2,3" is the All Shop option, -1 the first type option, and the range runs
        // from 1-1-2026 to 31-1-2026; Button1 with its label is the pressed submit button.
        var form = new Dictionary<string, string>
        {
            ["ddlShop"] = "2,3", ["DdlTypeFullTax"] = "-1",
            ["day3"] = "1", ["month3"] = "1", ["year3"] = "2026", ["day4"] = "31", ["month4"] = "1", ["year4"] = "2026",
            ["txtInvoiceno"] = "", ["txtToInvoiceno"] = "", ["txtInvoiceFullno"] = "", ["txtToInvoiceFullno"] = "",
            ["Button1"] = "สร้างรายงาน",
        };
        // Copies each hidden field whose name is two underscores and capitals, such as
        // __VIEWSTATE, decoding the entities the page put in the attribute.
        foreach (Match hidden in Regex.Matches(Html, "name=\"(__[A-Z]+)\" id=\"__[A-Z]+\" value=\"([^\"]*)\""))
            form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
        // The caller's changes are applied last, so they override both the defaults and the hidden
        // fields.
        foreach (var (name, value) in changes) form[name] = value;
        var response = http.PostAsync(Url, new FormUrlEncodedContent(form)).Result;
        // Html is updated before the status check, so a failed post still leaves the returned page
        // to inspect.
        Html = response.Content.ReadAsStringAsync().Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return Html;
    }

    /// <summary>The grid's data rows, each as its seven cells' inner HTML, keyed by the receipt number.</summary>
    public Dictionary<string, string[]> Rows() =>
        Regex.Matches(Html, "<tr onmouseover.*?</tr>", RegexOptions.Singleline)
            .Select(row => Regex.Matches(row.Value, "<td>(.*?)</td>").Select(cell => cell.Groups[1].Value.Trim()).ToArray())
            .ToDictionary(cells => Regex.Replace(cells[0], "<.*?>", ""));

    /// <summary>
    /// Captures the first inline script from its populatedropdown call to the CDATA end, or an
    /// empty string when there is none.
    /// </summary>
    public string StartupScript() =>
        Regex.Match(Html, @"<script type=""text/javascript"">//<!\[CDATA\[\s*(populatedropdown.*?)//\]\]>", RegexOptions.Singleline).Groups[1].Value;
}

public class EjInvoiceListTests : IClassFixture<DataSet>
{
    readonly PageClient page = new();

    [Fact]
    public void OpeningThePageShowsThaiLabelsTheStaffsShopsAndTheInvoiceTypes()
    {
        var html = page.Open();
        Assert.Contains("<span id=\"lbQuestionHeader\">รายงาน E-Journal</span>", html);
        Assert.Contains("<input type=\"submit\" name=\"Button1\" value=\"สร้างรายงาน\"", html);
        Assert.Contains("javascript:showExportPDF()\">ออก PDF File</a>", html);
        var shops = Regex.Match(html, "<select name=\"ddlShop\".*?</select>", RegexOptions.Singleline).Value;
        Assert.Equal(new[] { "2,3:All Shop", "2:Debug Shop", "3:Release Shop" },
            Regex.Matches(shops, "<option value=\"(.*?)\">(.*?)</option>").Select(m => m.Groups[1].Value + ":" + m.Groups[2].Value));
        var types = Regex.Match(html, "<select name=\"DdlTypeFullTax\".*?</select>", RegexOptions.Singleline).Value;
        Assert.Equal(new[] { "-1:แสดงทั้งหมด", "1:ใบกำกับภาษีอย่างย่อ", "2:ใบกำกับภาษีเต็มรูปแบบ" },
            Regex.Matches(types, "<option value=\"(.*?)\">(.*?)</option>").Select(m => m.Groups[1].Value + ":" + m.Groups[2].Value));
        Assert.StartsWith("populatedropdown('day3', 'month3', 'year3', '2');populatedropdown('day4', 'month4', 'year4', '2');", page.StartupScript());
    }

    [Fact]
    public void CreateReportOverAllShopListsTheReceiptsOfBothKindsOfShopInThePeriod()
    {
        page.CreateReport();
        var headers = Regex.Matches(page.Html, "<th scope=\"col\">(.*?)</th>").Select(m => m.Groups[1].Value);
        Assert.Equal(new[] { "เลขที่ใบเสร็จ", "วันที่ออกใบเสร็จ", "ราคารวม", "ส่วนลด", "ยอดสุทธิ", "ใบกำกับภาษีเต็มรูป", "จำนวนครั้งพิมพ์ซ้ำ" }, headers);
        var rows = page.Rows();
        Assert.Equal(new[] { "D0001", "D0002", "D0003", "R0001", "R0002", "R0003" }, rows.Keys);
        Assert.Equal(new[] { "<a href=\"javascript:show('101','1','0','0')\">D0001</a>", "05-01-2026", "100.00", "0.00", "100.00", "-", "-" }, rows["D0001"]);
    }

    [Fact]
    public void AReceiptWithTwoFullTaxInvoicesIsOneRowLinkingItsInvoiceAndReprints()
    {
        page.CreateReport(("ddlShop", "2"));
        var row = page.Rows()["D0002"];
        Assert.Matches(@"^<a href=""javascript:show\('\d+','1','3','0','1'\)"">DF0012</a>$", row[5]);
        Assert.Equal("<a href=\"javascript:showDetail('102','1','2','2')\">2</a>", row[6]);
    }

    [Fact]
    public void AVoidReceiptLinksToShowWithTwo()
    {
        page.CreateReport(("ddlShop", "2"));
        Assert.Equal("<a href=\"javascript:show('103','1','2','0')\">D0003</a>", page.Rows()["D0003"][0]);
    }

    [Fact]
    public void CreateReportForOneReleaseShopShowsItsDocumentNumbersLinkedOnlyWhereTheReceiptHasIt()
    {
        page.CreateReport(("ddlShop", "3"));
        var rows = page.Rows();
        Assert.Equal(new[] { "R0001", "R0002", "R0003" }, rows.Keys);
        Assert.Equal("<a href=\"javascript:show('7','1','3','0','0')\">FT012026/000007</a>", rows["R0001"][5]);
        Assert.Equal("FT012026/000008", rows["R0003"][5]);
        Assert.Equal("-", rows["R0002"][5]);
    }

    [Theory]
    [InlineData("0002", "", "", "", "D0002 R0002")]
    [InlineData("D0002", "R0001", "", "", "D0002 D0003 R0001")]
    [InlineData("", "", "000008", "", "R0003")]
    [InlineData("", "", "DF0011", "FT012026/000007", "D0002 R0001")]
    public void TheNumberFiltersNarrowTheReport(string receipt, string toReceipt, string fullTax, string toFullTax, string expected)
    {
        page.CreateReport(("txtInvoiceno", receipt), ("txtToInvoiceno", toReceipt), ("txtInvoiceFullno", fullTax), ("txtToInvoiceFullno", toFullTax));
        Assert.Equal(expected.Split(' '), page.Rows().Keys);
    }

    [Fact]
    public void TypeFullTaxInvoiceListsOnlyReceiptsWithOne()
    {
        page.CreateReport(("DdlTypeFullTax", "2"));
        Assert.Equal(new[] { "D0002", "R0001", "R0003" }, page.Rows().Keys);
    }

    [Fact]
    public void AfterAPostTheDateSelectsAreSetBackToThePostedDates()
    {
        page.CreateReport(("day3", "5"), ("month3", "3"), ("year3", "2025"), ("day4", "20"), ("month4", "12"));
        // The expected year index is 8 + year − current year, so in 2030 year3 (2025) is 3 and
        // year4 (2026) is 4; month indexes start at 0 (March is 2), and the day itself is the
        // index (5, 20).
        var year = 8 + 2025 - DateTime.Now.Year;
        Assert.Contains($"byID('year3').selectedIndex = {year} ; byID('month3').selectedIndex = 2; byID('day3').selectedIndex = 5; "
            + $"byID('year4').selectedIndex = {year + 1} ; byID('month4').selectedIndex = 11; byID('day4').selectedIndex = 20;", page.StartupScript());
    }

    [Fact]
    public void ABlankStartDayAnswersWithTheErrorAlertBesideTheDateScriptAndNoRows()
    {
        page.CreateReport(("day3", ""));
        // day4 keeps its default 31, and the alert follows the date script in the same block.
        Assert.Matches(@"byID\('day4'\)\.selectedIndex = 31; .*alert\('เกิดข้อผิดพลาด", page.StartupScript());
        Assert.Empty(page.Rows());
    }

    [Fact]
    public void ExportPdfSendsTheReportWithThaiHeadersAndAnswersBeforeAnyReport()
    {
        const string export = "http://127.0.0.1:8080/ejexportpdf.aspx";
        // This request comes before any report, so the session holds no table and the export falls
        // back to an empty one.
        Assert.Equal("application/pdf", page.GetResponse(export).Content.Headers.ContentType?.MediaType);
        page.CreateReport(("ddlShop", "3"));
        var response = page.GetResponse(export);
        Assert.Equal("application/pdf", response.Content.Headers.ContentType?.MediaType);
        var file = Path.GetTempFileName();
        File.WriteAllBytes(file, response.Content.ReadAsByteArrayAsync().Result);
        // pdftotext -layout keeps each line's cells on one line separated by spaces, which the
        // patterns below rely on.
        var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", $"-layout {file} -") { RedirectStandardOutput = true })!;
        var text = pdftotext.StandardOutput.ReadToEnd();
        Assert.Matches("เลขที่ใบเสร็จ +วันที่ออกใบเสร็จ +ราคารวม +ส่วนลด +ยอดสุทธิ +ใบกำกับภาษีเต็มรูป +จำนวนครั้งพิมพ์ซ้ำ", text);
        Assert.Matches(@"R0001 +10-01-2026 +300\.00 +0\.00 +300\.00 +FT012026/000007 +1", text);
        Assert.Contains("R0002", text);
        Assert.Contains("R0003", text);
    }
}
