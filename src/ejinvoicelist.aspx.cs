/*
 * Serves a bilingual E-Journal report page. Each load fixes the staff and language in Session,
 * labels the controls, and opens a MySQL connection that stays in Coninit until OnUnload closes
 * it. It also re-selects the calendar dropdowns the user posted. The first request fills the shop
 * list from the staff's role access and fills the invoice-type list. Button1_Click runs CheckData,
 * which splits the chosen shops into two groups by a stored property value, queries receipts for
 * each group with different full-tax joins, merges and sorts the rows, and collapses them per
 * transaction in Managedt. GridView1_RowDataBound then turns cells into javascript links by column
 * position.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;

/// <summary>
/// Implements IRequiresSessionState so Session can be read and written on every request. State
/// between requests goes through Session and posted form fields.
/// </summary>
public class EjInvoiceList : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected Label lbQuestionHeader;
    protected Label lbBranch;
    protected DropDownList ddlShop;
    protected Label lbStartDate;
    protected Label lbInvoiceno;
    protected DropDownList DdlTypeFullTax;
    protected Label Label2;
    protected Label Label1;
    protected Label Label4;
    protected Label lbExportPDF;
    protected Label Label3;
    protected Label Label5;
    protected Button Button1;
    protected GridView GridView1;
    protected HtmlForm form1;

    /// <summary>
    /// Supplies Coninit through EstablishConnection and runs the shop-list query. CheckData runs
    /// its queries through getDB on the same connection.
    /// </summary>
    CDBUtil getInit = new CDBUtil();
    /// <summary>
    /// Replaced by a freshly opened connection in Page_Load on every request and closed in
    /// OnUnload.
    /// </summary>
    private MySqlConnection Coninit = new MySqlConnection();
    public string ShopDesc = "";
    /// <summary>
    /// Holds the alert script last built by Button1_Click or CheckData, just before it is
    /// registered.
    /// </summary>
    public string script = "";
    public DateTime tempDateS;
    public DateTime tempDateE;
    /// <summary>
    /// Collects the selectedIndex statements built in IntsetDate. It starts empty on each request
    /// because a new page object serves every request.
    /// </summary>
    public string scriptSetDate = "";
    public CDBUtil getDB = new CDBUtil();
    /// <summary>
    /// Collapsed report table returned by Managedt. It is also stored in Session under the same
    /// name.
    /// </summary>
    public DataTable dtFrist;
    private int selMonth;
    private int selYear;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Falls back to the DefaultStaffID app setting when Session has no staff. The second check
        // rejects the request with 403 only when that setting is also missing, and Response.End
        // stops the page there.
        if (Session["StaffID"] == null)
        {
            Session["StaffID"] = ConfigurationManager.AppSettings["DefaultStaffID"];
        }
        if (Session["StaffID"] == null)
        {
            Response.StatusCode = 403;
            Response.End();
        }

        // Language 2 is Thai and any other value is English, so a new session starts in Thai.
        if (Session["LangID"] == null)
        {
            Session["LangID"] = 2;
        }

        Int32 langID = Convert.ToInt32(Session["LangID"]);
        String staffid = Session["StaffID"].ToString();

        // setTheme runs before IntsetDate so the populatedropdown script is registered ahead of
        // the script that sets selectedIndex on those dropdowns.
        setTheme(langID);

        Coninit = getInit.EstablishConnection();

        // Runs on postbacks too, so the dates the user posted are selected again after the
        // calendars are rebuilt on the client.
        IntsetDate();  // วันที่

        // The lists are filled only on the first request, so a postback does not reset the user's
        // shop and type choice.
        if (!IsPostBack)
        {
            IntDdlShop(staffid); // Get Branch
            IntDdlTypeFullTax(); // Get TypeFullTax
        }
    }
    /// <summary>
    /// Sets every label, button and grid header in Thai when lang is 2 and in English otherwise.
    /// GridView1 must have at least seven columns because headers 0 to 6 are set by index. Both
    /// branches also register client script that fills calendars 3 and 4, which CheckData reads as
    /// start and end dates. That script passes '2' or '1' as the language.
    /// </summary>
    protected void setTheme(Int32 lang)
    {
        //The language of this page is: Thai

        if (lang == 2)
        {

            lbQuestionHeader.Text = "รายงาน E-Journal";
            lbBranch.Text = "สาขาทำการ";
            lbStartDate.Text = "วันที่เริ่มต้น";
            lbInvoiceno.Text = "รูปแบบการค้นหา";
            Label2.Text = "วันที่สิ้นสุด";
            Label1.Text = "หมายเลขใบเสร็จ";
            Label4.Text = "ถึง";
            Label3.Text = "หมายเลขใบกำกับภาษีเต็มรูปแบบ";
            Label5.Text = "ถึง";
            Button1.Text = "สร้างรายงาน";

            GridView1.Columns[0].HeaderText = "เลขที่ใบเสร็จ";
            GridView1.Columns[1].HeaderText = "วันที่ออกใบเสร็จ";
            GridView1.Columns[2].HeaderText = "ราคารวม";
            GridView1.Columns[3].HeaderText = "ส่วนลด";
            GridView1.Columns[4].HeaderText = "ยอดสุทธิ";
            GridView1.Columns[5].HeaderText = "ใบกำกับภาษีเต็มรูป";
            GridView1.Columns[6].HeaderText = "จำนวนครั้งพิมพ์ซ้ำ";
         
            // Label text is rendered as HTML, so this becomes a link that calls showExportPDF on
            // the client.
            lbExportPDF.Text = "<a href=\"javascript:showExportPDF()\">ออก PDF File</a>";

            // The key script_ref_name1 differs from IntsetDate's script_ref_name, so both scripts
            // are registered. A second script under an already used key would be ignored.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name1", "populatedropdown('day3', 'month3', 'year3', '2');populatedropdown('day4', 'month4', 'year4', '2');", true); // ปฎิทิน
        }
        else // The language of this page is: English
        {
            lbQuestionHeader.Text = "E-Journal Report";
            lbBranch.Text = "Shop";
            lbStartDate.Text = "Start Date";
            lbInvoiceno.Text = "Search";
            Label2.Text = "End Date";
            Label1.Text = "Receipt Number";
            Label4.Text = "To";
            Label3.Text = "Full Tax Invoice Number";
            Label5.Text = "To";
            Button1.Text = "Create Report";

            GridView1.Columns[0].HeaderText = "Receipt Number";
            GridView1.Columns[1].HeaderText = "Receipt Date";
            GridView1.Columns[2].HeaderText = "Total Price";
            GridView1.Columns[3].HeaderText = "Discount";
            GridView1.Columns[4].HeaderText = "Net";
            GridView1.Columns[5].HeaderText = "Full Tax Invoice";
            GridView1.Columns[6].HeaderText = "Print Number";
          
            lbExportPDF.Text = "<a href=\"javascript:showExportPDF()\">Export PDF File</a>";

            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name1", "populatedropdown('day3', 'month3', 'year3', '1');populatedropdown('day4', 'month4', 'year4', '1');", true); // ปฎิทิน
        }
    }

    /// <summary>
    /// Handles year, month and, where a field exists, day for each of four calendars. A value that
    /// is posted and parses as a 16-bit number is copied into Session, and a statement selecting it
    /// is appended to scriptSetDate. Missing or non-numeric fields are skipped. Any exception is
    /// swallowed, which only leaves the dropdowns at their defaults.
    /// </summary>
    private void IntsetDate()
    {
        try
        {
            if ((Request.Form["year1"] != null) && IsNumber(Request.Form["year1"]))
            {
                Session["year1"] = ConvertNumber(Request.Form["year1"]);
                // The year becomes an index relative to the current year through calSetDate.
                scriptSetDate += "byID('year1').selectedIndex = " + calSetDate(ConvertNumber(Session["year1"])) + " ; ";
            }
            if ((Request.Form["month1"] != null) && IsNumber(Request.Form["month1"]))
            {
                Session["month1"] = ConvertNumber(Request.Form["month1"]);
                // Months are shifted down by one because selectedIndex is zero-based: a posted
                // month 3 gives selectedIndex = 2.
                scriptSetDate += "byID('month1').selectedIndex = " + (ConvertNumber(Session["month1"]) - 1) + "; ";
            }
            if ((Request.Form["day1"] != null) && IsNumber(Request.Form["day1"]))
            {
                Session["day1"] = ConvertNumber(Request.Form["day1"]);
                // Unlike the month, the posted day is used as the index without shifting.
                scriptSetDate += "byID('day1').selectedIndex = " + ConvertNumber(Session["day1"]) + "; ";
            }
            if ((Request.Form["year2"] != null) && IsNumber(Request.Form["year2"]))
            {
                Session["year2"] = ConvertNumber(Request.Form["year2"]);
                scriptSetDate += "byID('year2').selectedIndex = " + calSetDate(ConvertNumber(Session["year2"])) + " ; ";
            }
            if ((Request.Form["month2"] != null) && IsNumber(Request.Form["month2"]))
            {
                Session["month2"] = ConvertNumber(Request.Form["month2"]);
                scriptSetDate += "byID('month2').selectedIndex = " + (ConvertNumber(Session["month2"]) - 1) + "; ";
            }
            // Second Calendar------------------------
            if ((Request.Form["year3"] != null) && IsNumber(Request.Form["year3"]))
            {
                Session["year3"] = ConvertNumber(Request.Form["year3"]);
                scriptSetDate += "byID('year3').selectedIndex = " + calSetDate(ConvertNumber(Session["year3"])) + " ; ";
            }
            if ((Request.Form["month3"] != null) && IsNumber(Request.Form["month3"]))
            {
                Session["month3"] = ConvertNumber(Request.Form["month3"]);
                scriptSetDate += "byID('month3').selectedIndex = " + (ConvertNumber(Session["month3"]) - 1) + "; ";
            }
            if ((Request.Form["day3"] != null) && IsNumber(Request.Form["day3"]))
            {
                Session["day3"] = ConvertNumber(Request.Form["day3"]);
                scriptSetDate += "byID('day3').selectedIndex = " + ConvertNumber(Session["day3"]) + "; ";
            }
            if ((Request.Form["year4"] != null) && IsNumber(Request.Form["year4"]))
            {
                Session["year4"] = ConvertNumber(Request.Form["year4"]);
                scriptSetDate += "byID('year4').selectedIndex = " + calSetDate(ConvertNumber(Session["year4"])) + " ; ";
            }
            if ((Request.Form["month4"] != null) && IsNumber(Request.Form["month4"]))
            {
                Session["month4"] = ConvertNumber(Request.Form["month4"]);
                scriptSetDate += "byID('month4').selectedIndex = " + (ConvertNumber(Session["month4"]) - 1) + "; ";
            }
            if ((Request.Form["day4"] != null) && IsNumber(Request.Form["day4"]))
            {
                Session["day4"] = ConvertNumber(Request.Form["day4"]);
                scriptSetDate += "byID('day4').selectedIndex = " + ConvertNumber(Session["day4"]) + "; ";
            }

            // Second Calendar---------------------
            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name", scriptSetDate, true);
        }
        catch (Exception ex)
        {
        }
    }
    /// <summary>
    /// Returns true only when the value's text parses as a 16-bit integer, -32768 to 32767. Null,
    /// empty, decimal or larger text returns false, because the exception from ToString or ToInt16
    /// is caught.
    /// </summary>
    public bool IsNumber(object TestValue)
    {
        try
        {
            Convert.ToInt16(TestValue.ToString());
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    /// <summary>
    /// Parses like IsNumber but returns the value widened to Int32, or 0 on any failure. For
    /// example "12" gives 12, while "abc" and "40000" both give 0.
    /// </summary>
    public Int32 ConvertNumber(object TestValue)
    {
        Int32 temp = 0;
        try
        {
            temp = Convert.ToInt16(TestValue.ToString());
            return temp;
        }
        catch (Exception ex)
        {
            return temp;
        }
    }
    /// <summary>
    /// Normalises a comma-separated ID list. Each trimmed part is parsed as a long with invariant
    /// culture and the parts are rejoined with commas, so ' 3, 07,12' becomes '3,7,12'. An empty
    /// string or a non-numeric part throws FormatException, and a too-large number throws
    /// OverflowException. When called from CheckData, either one ends up as the alert in
    /// Button1_Click.
    /// </summary>
    private static string ToIdList(string value)
    {
        return string.Join(",", value.Split(',')
            .Select(s => long.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture))
            .ToArray());
    }
    /// <summary>
    /// Maps a year to an index with the current year at 8. The current year gives 8, two years
    /// earlier gives 6, and one year later gives 9.
    /// </summary>
    private int calSetDate(int date)
    {
        return 8 + (date - DateTime.Now.Year);
    }

    /// <summary>
    /// เพิ่มรายการ ใบกำกับ
    /// </summary>
    protected void IntDdlTypeFullTax()
    {
        Int32 langID = Convert.ToInt32(Session["LangID"]);
        DdlTypeFullTax.DataValueField = "TypeFullTaxID";
        DdlTypeFullTax.DataTextField = "TypeFullTaxName";
        // No DataSource is assigned in this method, so the three fixed items inserted below make
        // up the list. Only value '2' changes the query, in ckUserData; '-1' and '1' add no
        // filter.
        DdlTypeFullTax.DataBind();
        if (langID == 2) //The language of this page is: Thai
        {
            // Items go in at fixed positions 0 to 2, so the values are in the same order in both
            // languages.
            DdlTypeFullTax.Items.Insert(0, "แสดงทั้งหมด"); // Line 0: All group
            DdlTypeFullTax.Items[0].Value = "-1";

            DdlTypeFullTax.Items.Insert(1, "ใบกำกับภาษีอย่างย่อ");
            DdlTypeFullTax.Items[1].Value = "1";

            DdlTypeFullTax.Items.Insert(2, "ใบกำกับภาษีเต็มรูปแบบ");
            DdlTypeFullTax.Items[2].Value = "2";
        }
        else
        {
            DdlTypeFullTax.Items.Insert(0, "All");
            DdlTypeFullTax.Items[0].Value = "-1";

            DdlTypeFullTax.Items.Insert(1, "Tax Invoice");
            DdlTypeFullTax.Items[1].Value = "1";

            DdlTypeFullTax.Items.Insert(2, "Full Tax Invoice");
            DdlTypeFullTax.Items[2].Value = "2";
        }
    }

    /// <summary>
    /// สาขา
    /// </summary>
    protected void IntDdlShop(string staffid)
    {
        string shopID = "";
        int countShopAll = 0;
        string query = "";

        #region begin query

        // Selects shop product levels that are flagged IsShop '1', not deleted and not ID 1. The
        // shop must also appear in staffaccess for a role held by the given staff ID.
        query = "SELECT * FROM  productlevel WHERE productlevelid <> 1 AND IsShop = '1' AND  Deleted ='0' AND productlevelid IN(";
        query += "\r\n	SELECT productlevelid";
        query += "\r\n	FROM staffaccess";
        query += "\r\n	WHERE 1=1";
        query += "\r\n	AND staffroleid IN(";
        query += "\r\n		SELECT staffroleid FROM staffs WHERE staffid = " + staffid;
        query += "\r\n	)";
        query += "\r\n)";

        #endregion

        // The bind below needs the ProductLevelID and ProductLevelName columns from this result.
        DataTable dtShopComputerByGroup = getInit.List(query, Coninit);
        ddlShop.DataSource = dtShopComputerByGroup;
        ddlShop.DataValueField = "ProductLevelID";
        ddlShop.DataTextField = "ProductLevelName";
        ddlShop.DataBind();

        #region Loop for show all shop,all computer
        // Joins every listed shop ID with commas, so shops 3, 7 and 12 give '3,7,12'.
        for (int i = 0; i < dtShopComputerByGroup.Rows.Count; i++)
        {
            countShopAll++;
            if (countShopAll != 1)
            {
                shopID += ",";
            }
            shopID += dtShopComputerByGroup.Rows[i]["ProductLevelID"].ToString();
        }

        // 'All Shop' is added only when there are two or more shops, and its value is the whole
        // list, which ToIdList accepts. With one shop, that shop is the only choice. With none,
        // SelectedValue is empty and ToIdList throws when a report is requested.
        if (countShopAll > 1)
        {
            ddlShop.Items.Insert(0, "All Shop");
            ddlShop.Items[0].Value = shopID;
        }
        #endregion
    }

    /// <summary>
    /// Any exception from CheckData shows up as a browser alert. This covers bad posted dates or
    /// shop lists, a missing form field and database errors.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {

        int langID = Convert.ToInt32(Session["LangID"]);
        try
        {
            CheckData();
        }
        catch (Exception exc)
        {
            if (langID == 2) //The language of this page is: Thai
            {
                // Apostrophes are stripped from the message so it cannot close the JavaScript
                // string literal early.
                script = "alert('เกิดข้อผิดพลาด" + exc.Message.Replace("'", "") + "');";
            }
            else // The language of this page is: English
            {
                script = "alert('Error " + exc.Message.Replace("'", "") + "');";
            }
            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name_alert", script, true);
        }
    }

    /// <summary>
    /// Works in a fixed order: build the dates and filter, split the selected shops into two
    /// groups, query each group that has shops, merge, sort, collapse and bind. The check for an
    /// empty filter comes after the shop lookup, so that lookup runs even when the report is
    /// refused.
    /// </summary>
    protected void CheckData()
    {
        string query = "";
        string filter = "";
        string sFirst = "";
        string sEnd = "";
        string WhereShopID_Debug = "";
        string WhereShopID_Release = "";

        int langID = Convert.ToInt32(Session["LangID"]);

         DataTable dtDebug = new DataTable();
         DataTable dtRelease = new DataTable();
         DataTable dt = new DataTable();
        DataTable newDT = new DataTable();

        DataRow[] rowsDebug = null;
        DataRow[] rowsRelease = null;

        #region Date select
        // Builds 'year-MM-DD' from calendar 3 (start) and calendar 4 (end), with month and day
        // zero-padded, so month 3 and day 7 give '-03-07'. A bad year becomes 0 through
        // ConvertNumber. A non-numeric month or day makes Convert.ToInt16 throw, while a missing
        // one converts to 0 and gives '00'.
        sFirst = ConvertNumber(Request.Form["year3"]) + "-" + string.Format("{0:00}", Convert.ToInt16(Request.Form["month3"])) + "-" + string.Format("{0:00}", Convert.ToInt16(Request.Form["day3"]));
        sEnd = ConvertNumber(Request.Form["year4"]) + "-" + string.Format("{0:00}", Convert.ToInt16(Request.Form["month4"])) + "-" + string.Format("{0:00}", Convert.ToInt16(Request.Form["day4"]));
        #endregion

        // Trim is called on each posted text box, so a field absent from the post throws
        // NullReferenceException here.
        string WhereQueryGetData = ckUserData(Request.Form["txtInvoiceno"].Trim(), Request.Form["txtToInvoiceno"].Trim()
                                            , Request.Form["txtInvoiceFullno"].Trim(), Request.Form["txtToInvoiceFullno"].Trim()
                                            , sFirst, sEnd);

        // Where ShopID
        query = "SELECT * FROM productlevel AS p";
        // Joins each selected shop to its programpropertyvalue row for ProgramTypeID 4 and
        // PropertyID 1. A shop without that row falls out of both groups below and is not
        // reported.
        query += "\r\n JOIN programpropertyvalue AS v ON(v.KeyID = p.ProductLevelID AND ProgramTypeID=4 AND PropertyID=1)";
        query += "\r\n WHERE p.ProductLevelID IN(" + ToIdList(ddlShop.SelectedValue) + ")";

        dt = getDB.List(query, Coninit);

        //Check Location Shop For Debug
        filter = "PropertyValue = 1 OR PropertyValue = 5";
        // Shops whose property value is 1 or 5 form the first group, which is queried against
        // eprintfulltaxinvoicedetail. Every other value goes to the second group.
        rowsDebug = dt.Select(filter);
        // GetUpperBound(0) is -1 for an empty array, so this means at least one row. For example,
        // shops 4, 6 and 9 with values 1, 3 and 5 give '4,9' here and '6' in the second group.
        if (rowsDebug.GetUpperBound(0) >= 0)
        {
            for (int j = 0; j < rowsDebug.Length; j++)
            {
                if (j != 0)
                {
                    WhereShopID_Debug += ",";
                }
                WhereShopID_Debug += rowsDebug[j]["ProductLevelID"].ToString();
            }
        }

        //Check Location Shop For Release
        filter = "PropertyValue <> 1 AND PropertyValue <> 5";
        rowsRelease = dt.Select(filter);
        if (rowsRelease.GetUpperBound(0) >= 0)
        {
            for (int j = 0; j < rowsRelease.Length; j++)
            {
                if (j != 0)
                {
                    WhereShopID_Release += ",";
                }
                WhereShopID_Release += rowsRelease[j]["ProductLevelID"].ToString();
            }
        }

        // An empty filter means ckUserData added no clause. The alert is then registered and the
        // method returns before any receipt query or grid bind.
        if (WhereQueryGetData == "")
        {
            if (langID == 2) //The language of this page is: Thai
            {
                script = "alert('กรุณาตรวจสอบหรือกรอก ข้อมูลให้ถูกต้อง');";
            }
            else // The language of this page is: English
            {
                script = "alert('Please check your information.');";
            }
            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name_alert", script, true);
            return;
        }

        #region Debug
        //Debug
        if (rowsDebug.GetUpperBound(0) >= 0)
        {
            #region begin query
            // Lists each receipt in the group's shops and date range. It is left-joined to its
            // full-tax links with FullTaxStatus 2 and then to eprintfulltaxinvoicedetail. A
            // receipt with several linked invoices yields one row per invoice, and one with none
            // yields a single row with NULL invoice columns. The outer query applies the shop list
            // again and appends the user filter, whose clauses refer to tmp and to aliases defined
            // here, such as FullTaxReceiptNo.
            query = "SELECT * FROM";
            query += "\r\n (";
            query += "\r\n 	SELECT t1.TransactionID,t1.ComputerID,t1.ShopID,t1.SaleDate,t1.ReceiptNumber";
            query += "\r\n 	,CASE t2.FullTaxStatus WHEN 5 THEN CONCAT('cancel - ','') ELSE IFNULL('','-')  END AS FullTaxNo";
            query += "\r\n 	,t1.NoOfReprintBill,0 AS IsCancelForCreateFullTax,t1.IsVoidReceipt";
            // NetAmt is the grand total minus VAT, so 107 with VAT 7 gives 100. DateConv is the
            // sale date as day-month-year text, and it is what Managedt puts in DateBill.
            query += "\r\n 	,DATE_FORMAT(t1.SaleDate,'%d-%m-%Y') AS DateConv, (t1.GrandTotalPrice - t1.transactionVat ) AS NetAmt";
            query += "\r\n 	,t1.TotalItem  ,t1.TotalPrice,t1.TotalDiscount,t1.TransactionVAT,t1.GrandTotalPrice";
            query += "\r\n 	,0 AS IsManualFullTax,t1.HasFullTaxInvoice,";
            query += "\r\n 	t3.FullTaxInvoiceID,t3.FullTaxInvoiceReceiptNumber AS FullTaxReceiptNo,t3.NoOfReprintBill AS FullTaxNoOfReprintBill,t3.FullTaxInvoiceComputerID";
            query += "\r\n 	FROM eprintreceipttransactiondetail t1";
            query += "\r\n 	LEFT JOIN orderfulltaxinvoicelink t2 ON t1.TransactionID = t2.TransactionID AND t1.ComputerID = t2.ComputerID AND t1.ShopID=t2.ShopID AND FullTaxStatus=2";
            query += "\r\n 	LEFT JOIN eprintfulltaxinvoicedetail t3 ON t2.FullTaxInvoiceID = t3.FullTaxInvoiceID AND t2.FullTaxInvoiceComputerID = t3.FullTaxInvoiceComputerID AND t2.ShopID = t3.ShopID";
            query += "\r\n    WHERE 1=1";
            query += "\r\n    AND t1.ShopID IN(" + WhereShopID_Debug + ")";
            query += "\r\n    AND t1.SaleDate BETWEEN '" + sFirst + "' AND '" + sEnd + "'";
            query += "\r\n )AS tmp";
            query += "\r\n where 1=1";
            query += "\r\n and tmp.ShopID in(" + WhereShopID_Debug + ")";
            query += WhereQueryGetData;
            // Rows from one t1 receipt share its sale date and number, so this order keeps them
            // next to each other for Managedt.
            query += "\r\n order by tmp.saledate,tmp.ReceiptNumber,tmp.fulltaxinvoiceid  \r\n";
            #endregion

            dtDebug = getDB.List(query, Coninit);
        }
        #endregion

        #region Release
        //Release
        if (rowsRelease.GetUpperBound(0) >= 0)
        {
            #region begin query
            query = "SELECT * FROM";
            query += "\r\n (";
            query += "\r\n 	SELECT t1.TransactionID,t1.ComputerID,t1.ShopID,t1.SaleDate,t1.ReceiptNumber";
            query += "\r\n 	,CASE t2.FullTaxStatus WHEN 5 THEN CONCAT('cancel - ','') ELSE IFNULL('','-')  END AS FullTaxNo";
            query += "\r\n 	,t1.NoOfReprintBill,0 AS IsCancelForCreateFullTax,t1.IsVoidReceipt";
            query += "\r\n 	,DATE_FORMAT(t1.SaleDate,'%d-%m-%Y') AS DateConv, (t1.GrandTotalPrice - t1.transactionVat ) AS NetAmt";
            query += "\r\n 	,t1.TotalItem  ,t1.TotalPrice,t1.TotalDiscount,t1.TransactionVAT,t1.GrandTotalPrice";
            query += "\r\n 	,0 AS IsManualFullTax,t1.HasFullTaxInvoice,";
            // Here the full-tax number is composed from parts. It takes the documenttype header,
            // the month padded to 2 digits, the year padded to 4, a '/', and ReceiptID padded to
            // 6. Month 3 and ReceiptID 15 give header + '03' + year + '/000015'. A missing
            // documenttype row makes the header NULL, and MySQL CONCAT then returns NULL.
            query += "\r\n 	t3.FullTaxInvoiceID,t3.FullTaxInvoiceComputerID,CAST(CONCAT(t4.DocumentTypeHeader,RIGHT(CONCAT('0',t3.ReceiptMonth),2),RIGHT(CONCAT('000',t3.ReceiptYear),4),'/',RIGHT(CONCAT('00000',t3.ReceiptID),6)) AS CHAR) AS FullTaxReceiptNo,t3.NoPrintFullTax AS FullTaxNoOfReprintBill";
            query += "\r\n 	FROM eprintreceipttransactiondetail t1";
            query += "\r\n 	LEFT JOIN orderfulltaxinvoicelink t2 ON t1.TransactionID = t2.TransactionID AND t1.ComputerID = t2.ComputerID AND t1.ShopID=t2.ShopID AND FullTaxStatus=2";
            // Unlike the first group's query, the invoice row must also match the receipt's own
            // transaction and computer.
            query += "\r\n 	LEFT JOIN ordertransactionfulltaxinvoice t3 ON t2.FullTaxInvoiceID = t3.FullTaxInvoiceID AND t2.FullTaxInvoiceComputerID = t3.FullTaxInvoiceComputerID AND t2.TransactionID = t3.TransactionID AND t2.ComputerID = t3.ComputerID AND t2.ShopID = t3.ShopID";
            // The header comes from the LangID 2 row with ShopID 0 for the computer that closed
            // the invoice, whatever the page language.
            query += "\r\n 	LEFT JOIN documenttype AS t4 ON t3.DocType = t4.DocumentTypeID AND t3.CloseComputerID = t4.ComputerID AND t4.ShopID = 0 AND t4.LangID = 2 AND t4.deleted = 0";
            query += "\r\n    WHERE 1=1";
            query += "\r\n    AND t1.ShopID IN(" + WhereShopID_Release + ")";
            query += "\r\n    AND t1.SaleDate BETWEEN '" + sFirst + "' AND '" + sEnd + "'";
            query += "\r\n )AS tmp";
            query += "\r\n where 1=1";
            query += "\r\n and tmp.ShopID in(" + WhereShopID_Release + ")";
            query += WhereQueryGetData;
            query += "\r\n order by tmp.saledate,tmp.ReceiptNumber,tmp.fulltaxinvoiceid  \r\n";
            #endregion

            dtRelease = getDB.List(query, Coninit);
        }
        #endregion

        //Merge For DataTable
        newDT.Merge(dtDebug);
        // Merging into an empty table takes on the columns of the merged-in tables. A group that
        // was not queried adds an empty DataTable.
        newDT.Merge(dtRelease);
        DataView dv = new DataView(newDT);
        // Each group's rows arrive sorted, but the groups are only appended one after the other.
        // This sort restores the single order that Managedt needs.
        dv.Sort = "saledate ASC,ReceiptNumber ASC,fulltaxinvoiceid ASC";

        dtFrist = Managedt(dv.ToTable());
        // Stored in Session as well as bound, so the collapsed table outlives this request.
        Session["dtFrist"] = dtFrist;

        GridView1.DataSource = dtFrist;
        GridView1.DataBind();

    }
    /// <summary>
    /// Collapses adjacent rows that share a TransactionID into one row. Their FullTaxNo,
    /// fulltaxinvoiceid and IsManualFullTax values are joined with ', ', and every other field
    /// comes from the last row of the run. Only neighbouring rows are grouped, so the input must
    /// keep each receipt's rows together. An empty input returns a table with no columns and no
    /// rows.
    /// </summary>
    private DataTable Managedt(DataTable dt)
    {
        DataTable newDT = new DataTable();

        if (dt.Rows.Count > 0)
        {
            string fullTaxNo = "";
            string fulltaxinvoiceid = "";
            string isManualFullTax = "";

            // GridView1_RowDataBound reads this column order by position: 0 Transactionid, 1
            // Computerid, 3 ReceiptNo, 9 NumberFoPrintReceipt, 10 IsCancelForCreateFullTax, 11
            // Fulltaxinvoiceid, 13 FullTaxRefNo, 14 HasFullTaxInvoice, 15
            // FullTaxNumberFoPrintReceipt, 16 FullTaxInvoiceComputerID, 17 IsVoidReceipt. Columns
            // added by name alone hold strings.
            newDT.Columns.Add("Transactionid");
            newDT.Columns.Add("Computerid");
            newDT.Columns.Add("Shopid");
            newDT.Columns.Add("ReceiptNo");
            newDT.Columns.Add("DateBill");
            newDT.Columns.Add("TotalPrice");
            newDT.Columns.Add("DiscountPrice");
            newDT.Columns.Add("NetPrice");
            newDT.Columns.Add("FullTaxNo");
            newDT.Columns.Add("NumberFoPrintReceipt");
            newDT.Columns.Add("IsCancelForCreateFullTax");
            newDT.Columns.Add("Fulltaxinvoiceid");
            newDT.Columns.Add("IsManualFullTax");
            newDT.Columns.Add("FullTaxRefNo");
            newDT.Columns.Add("HasFullTaxInvoice");
            newDT.Columns.Add("FullTaxNumberFoPrintReceipt");
            newDT.Columns.Add("FullTaxInvoiceComputerID");
            newDT.Columns.Add("IsVoidReceipt");

            DataRow drNew = newDT.NewRow();
            newDT.Rows.Add(drNew);

            // Row 0 is seeded with the first transaction so the loop's first comparison matches.
            // 'TransactionID' finds the 'Transactionid' column because DataTable column lookup
            // falls back to a case-insensitive match.
            newDT.Rows[0]["TransactionID"] = dt.Rows[0]["Transactionid"].ToString();
            newDT.Rows[0]["FullTaxNo"] = dt.Rows[0]["FullTaxNo"].ToString();
            newDT.Rows[0]["Fulltaxinvoiceid"] = dt.Rows[0]["fulltaxinvoiceid"].ToString();

            int ColAtt = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Take input transactions A, A, B. At i=0 and i=1 the rows match A and accumulate.
                // At i=2 the ID differs, so row 0 is completed from input row 1 and output row 1
                // is started for B. The block after the loop then completes B.
                if (dt.Rows[i]["TransactionID"].ToString().Equals(newDT.Rows[ColAtt]["Transactionid"].ToString()))
                {
                    // The separator is chosen by whether fullTaxNo is still empty, and that one
                    // choice is applied to all three accumulated strings.
                    if (fullTaxNo == "")
                    {
                        fullTaxNo += dt.Rows[i]["FullTaxNo"].ToString();
                        fulltaxinvoiceid += dt.Rows[i]["fulltaxinvoiceid"].ToString();
                        isManualFullTax += dt.Rows[i]["IsManualFullTax"].ToString();
                    }
                    else
                    {
                        fullTaxNo += ", " + dt.Rows[i]["FullTaxNo"].ToString();
                        fulltaxinvoiceid += ", " + dt.Rows[i]["fulltaxinvoiceid"].ToString();
                        isManualFullTax += ", " + dt.Rows[i]["IsManualFullTax"].ToString();
                    }

                }
                else
                {
                    // i is at least 1 in this branch because input row 0 always matches the seeded
                    // row, so i-1 is the last row of the finished run.
                    newDT.Rows[ColAtt]["Computerid"] = dt.Rows[i - 1]["ComputerID"].ToString();
                    newDT.Rows[ColAtt]["Shopid"] = dt.Rows[i - 1]["ShopID"].ToString();
                    newDT.Rows[ColAtt]["ReceiptNo"] = dt.Rows[i - 1]["ReceiptNumber"].ToString();
                    newDT.Rows[ColAtt]["DateBill"] = dt.Rows[i - 1]["DateConv"].ToString();
                    newDT.Rows[ColAtt]["TotalPrice"] = dt.Rows[i - 1]["TotalPrice"].ToString();
                    newDT.Rows[ColAtt]["DiscountPrice"] = dt.Rows[i - 1]["TotalDiscount"].ToString();
                    newDT.Rows[ColAtt]["NetPrice"] = dt.Rows[i - 1]["GrandTotalPrice"].ToString();
                    newDT.Rows[ColAtt]["FullTaxNo"] = fullTaxNo;
                    newDT.Rows[ColAtt]["Fulltaxinvoiceid"] = fulltaxinvoiceid;
                    newDT.Rows[ColAtt]["IsManualFullTax"] = isManualFullTax;
                    newDT.Rows[ColAtt]["NumberFoPrintReceipt"] = dt.Rows[i - 1]["NoOfReprintBill"].ToString();
                    newDT.Rows[ColAtt]["IsCancelForCreateFullTax"] = dt.Rows[i - 1]["IsCancelForCreateFullTax"].ToString();
                    newDT.Rows[ColAtt]["FullTaxRefNo"] = dt.Rows[i - 1]["FullTaxReceiptNo"].ToString();
                    newDT.Rows[ColAtt]["HasFullTaxInvoice"] = dt.Rows[i - 1]["HasFullTaxInvoice"].ToString();
                    newDT.Rows[ColAtt]["FullTaxNumberFoPrintReceipt"] = dt.Rows[i - 1]["FullTaxNoOfReprintBill"].ToString();
                    newDT.Rows[ColAtt]["FullTaxInvoiceComputerID"] = dt.Rows[i - 1]["FullTaxInvoiceComputerID"].ToString();
                    newDT.Rows[ColAtt]["IsVoidReceipt"] = dt.Rows[i - 1]["IsVoidReceipt"].ToString();
                    ColAtt++;

                    drNew = newDT.NewRow();
                    newDT.Rows.Add(drNew);

                    newDT.Rows[ColAtt]["TransactionID"] = dt.Rows[i]["Transactionid"].ToString();
                    // Assignment rather than append, so the new run starts its lists from its own
                    // first row.
                    fullTaxNo = dt.Rows[i]["FullTaxNo"].ToString();
                    fulltaxinvoiceid = dt.Rows[i]["fulltaxinvoiceid"].ToString();
                    isManualFullTax = dt.Rows[i]["IsManualFullTax"].ToString();

                }
            }

            // Completes the run that is still open when the loop ends, because the loop only
            // completes a run when the next ID differs.
            newDT.Rows[ColAtt]["Computerid"] = dt.Rows[dt.Rows.Count - 1]["ComputerID"].ToString();
            newDT.Rows[ColAtt]["Shopid"] = dt.Rows[dt.Rows.Count - 1]["ShopID"].ToString();
            newDT.Rows[ColAtt]["ReceiptNo"] = dt.Rows[dt.Rows.Count - 1]["ReceiptNumber"].ToString();
            newDT.Rows[ColAtt]["DateBill"] = dt.Rows[dt.Rows.Count - 1]["DateConv"].ToString();
            newDT.Rows[ColAtt]["TotalPrice"] = dt.Rows[dt.Rows.Count - 1]["TotalPrice"].ToString();
            newDT.Rows[ColAtt]["DiscountPrice"] = dt.Rows[dt.Rows.Count - 1]["TotalDiscount"].ToString();
            newDT.Rows[ColAtt]["NetPrice"] = dt.Rows[dt.Rows.Count - 1]["GrandTotalPrice"].ToString();
            newDT.Rows[ColAtt]["FullTaxNo"] = fullTaxNo;
            newDT.Rows[ColAtt]["Fulltaxinvoiceid"] = fulltaxinvoiceid;
            newDT.Rows[ColAtt]["IsManualFullTax"] = isManualFullTax;
            newDT.Rows[ColAtt]["NumberFoPrintReceipt"] = dt.Rows[dt.Rows.Count - 1]["NoOfReprintBill"].ToString();
            newDT.Rows[ColAtt]["IsCancelForCreateFullTax"] = dt.Rows[dt.Rows.Count - 1]["IsCancelForCreateFullTax"].ToString();
            newDT.Rows[ColAtt]["FullTaxRefNo"] = dt.Rows[dt.Rows.Count - 1]["FullTaxReceiptNo"].ToString();
            newDT.Rows[ColAtt]["HasFullTaxInvoice"] = dt.Rows[dt.Rows.Count - 1]["HasFullTaxInvoice"].ToString();
            newDT.Rows[ColAtt]["FullTaxNumberFoPrintReceipt"] = dt.Rows[dt.Rows.Count - 1]["FullTaxNoOfReprintBill"].ToString();
            newDT.Rows[ColAtt]["FullTaxInvoiceComputerID"] = dt.Rows[dt.Rows.Count - 1]["FullTaxInvoiceComputerID"].ToString();
            newDT.Rows[ColAtt]["IsVoidReceipt"] = dt.Rows[dt.Rows.Count - 1]["IsVoidReceipt"].ToString();
        }

        return newDT;
    }
    /// <summary>
    /// Returns SQL text to append to the outer WHERE; each clause starts with a newline and 'and'
    /// and refers to the tmp alias. An empty result means no clause applied. Typed numbers go
    /// through MySqlHelper.EscapeString before being quoted.
    /// </summary>
    protected string ckUserData(string Inno, string ToInno, string InnoFull, string ToInnoFull, string Sdate, string Edate)
    {
        string tmp = "";

        // Both dates must be non-blank for the date clause to be added.
        if ((Sdate.Trim() != "" && Edate.Trim() != ""))
        {
            tmp += "\r\n and tmp.saledate between '" + Sdate + "'";
            tmp += " and '" + Edate + "'";
        }

        // A start number alone matches receipts that contain it anywhere. Start and end together
        // compare as strings, so 'R10' sorts before 'R9'. An end number without a start is
        // ignored.
        if (Inno != "" && ToInno == "")
        {
            tmp += "\r\n and tmp.ReceiptNumber LIKE '%" + MySqlHelper.EscapeString(Inno) + "%'";
        }
        else if (Inno != "" && ToInno != "")
        {
            tmp += "\r\n and tmp.ReceiptNumber >= '" + MySqlHelper.EscapeString(Inno) + "' and tmp.ReceiptNumber <= '" + MySqlHelper.EscapeString(ToInno) + "'";
        }

        if (InnoFull != "" && ToInnoFull == "")
        {
            tmp += "\r\n and tmp.FullTaxReceiptNo  like '%" + MySqlHelper.EscapeString(InnoFull) + "%'";
        }
        else if (InnoFull != "" && ToInnoFull != "")
        {
            tmp += "\r\n and tmp.FullTaxReceiptNo  >= '" + MySqlHelper.EscapeString(InnoFull) + "' and tmp.FullTaxReceiptNo  <= '" + MySqlHelper.EscapeString(ToInnoFull) + "'";
        }
        else if (DdlTypeFullTax.SelectedItem.Value == "2")
        {
            tmp += "and tmp.FullTaxReceiptNo is not null ";
        }
        return tmp;
    }



    // Gridview 
    protected void GridView1_RowDataBound(Object sender, GridViewRowEventArgs e)
    {
        // Only data rows change. Cell texts are replaced with HTML built from Managedt's columns
        // by position, so those positions must stay in step with the column order there.
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Highlights the row under the mouse and resets it to white when the mouse leaves.
            e.Row.Attributes["onmouseover"] = "this.style.background = '#CCCCCC';";
            e.Row.Attributes["onmouseout"] = "this.style.background = '#FFFFFF';";
            string tmp;
            string hasFullTaxInvoice;
            string detailArgs;

            // tmp is the inside of a quoted argument list, joined with "','" and wrapped in
            // show('...'). Transaction 15 on computer 3 with cancel flag 0 renders
            // show('15','3','0','0'). The third argument becomes 2 when IsVoidReceipt is '1'.
            tmp = ((DataRowView)e.Row.DataItem).Row.ItemArray[0] + "','" + ((DataRowView)e.Row.DataItem).Row.ItemArray[1] + "','0','" + ((DataRowView)e.Row.DataItem).Row.ItemArray[10];
            if (((DataRowView)e.Row.DataItem).Row.ItemArray[17].ToString() == "1")
            {
                tmp = ((DataRowView)e.Row.DataItem).Row.ItemArray[0] + "','" + ((DataRowView)e.Row.DataItem).Row.ItemArray[1] + "','2','" + ((DataRowView)e.Row.DataItem).Row.ItemArray[10];
            }
            e.Row.Cells[0].Text = "<a href=\"javascript:show('" + tmp + "')\">" + ((DataRowView)e.Row.DataItem).Row.ItemArray[3].ToString() + "</a>";

            hasFullTaxInvoice = ((DataRowView)e.Row.DataItem).Row.ItemArray[14].ToString();
            // GridView renders an empty bound cell as '&nbsp;', so this tests that cell 5 has a
            // value. With HasFullTaxInvoice '1', the cell becomes a show link with the invoice ID,
            // invoice computer, mode 3, cancel flag and invoice reprint count, and it displays
            // FullTaxRefNo.
            if (!e.Row.Cells[5].Text.Equals("&nbsp;") && hasFullTaxInvoice == "1")
            {
                tmp = ((DataRowView)e.Row.DataItem).Row.ItemArray[11] + "','" + ((DataRowView)e.Row.DataItem).Row.ItemArray[16] + "','3','" + ((DataRowView)e.Row.DataItem).Row.ItemArray[10] + "','" + ((DataRowView)e.Row.DataItem).Row.ItemArray[15];
                e.Row.Cells[5].Text = "<a href=\"javascript:show('" + tmp + "')\">" + (((DataRowView)e.Row.DataItem).Row.ItemArray[13].ToString()) + "</a>";
            }
            else if (hasFullTaxInvoice == "0" && ((DataRowView)e.Row.DataItem).Row.ItemArray[13].ToString() != "")
            {
                e.Row.Cells[5].Text = ((DataRowView)e.Row.DataItem).Row.ItemArray[13].ToString();
            }
            else
            {
                e.Row.Cells[5].Text = "-";
            }

            // Any cell 6 text other than '0' becomes a showDetail link. It carries the
            // transaction, the computer and the receipt reprint count, with the count passed twice
            // and also shown as the link text.
            if (!e.Row.Cells[6].Text.Equals("0"))
            {
                detailArgs = ((DataRowView)e.Row.DataItem).Row.ItemArray[0] + "','" + ((DataRowView)e.Row.DataItem).Row.ItemArray[1] + "','" + ((DataRowView)e.Row.DataItem).Row.ItemArray[9] + "','" + ((DataRowView)e.Row.DataItem).Row.ItemArray[9];
                e.Row.Cells[6].Text = " <a href=\"javascript:showDetail('" + detailArgs + "')\">" + (((DataRowView)e.Row.DataItem).Row.ItemArray[9].ToString()) + "</a>";
            }
            else
            {
                e.Row.Cells[6].Text = "-";
            }
        }
    }

    /// <summary>
    /// Closes the connection that Page_Load opened, after the base unload has run.
    /// </summary>
    protected override void OnUnload(EventArgs e)
    {
        base.OnUnload(e);
        Coninit.Close();
    }
}
