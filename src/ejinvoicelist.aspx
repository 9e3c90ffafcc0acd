<%@ Page Language="C#" AutoEventWireup="true" Inherits="EjInvoiceList" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>E-Journal</title>
    <script type="text/javascript">
        function byID(id) {
            return document.getElementById(id);
        }

        // Fills a day, month and year select: day index = the day (index 0 blank), month index = month - 1,
        // year index 8 = this year; values are the numbers that the page reads. Today is selected.
        function populatedropdown(dayId, monthId, yearId, langId) {
            var months = langId == '2'
                ? ['มกราคม', 'กุมภาพันธ์', 'มีนาคม', 'เมษายน', 'พฤษภาคม', 'มิถุนายน', 'กรกฎาคม', 'สิงหาคม', 'กันยายน', 'ตุลาคม', 'พฤศจิกายน', 'ธันวาคม']
                : ['January', 'February', 'March', 'April', 'May', 'June', 'July', 'August', 'September', 'October', 'November', 'December'];
            var today = new Date();
            var day = byID(dayId), month = byID(monthId), year = byID(yearId);
            day.options.length = 0;
            month.options.length = 0;
            year.options.length = 0;
            day.options.add(new Option('', ''));
            for (var d = 1; d <= 31; d++) {
                day.options.add(new Option(d, d));
            }
            for (var m = 0; m < 12; m++) {
                month.options.add(new Option(months[m], m + 1));
            }
            for (var y = today.getFullYear() - 8; y <= today.getFullYear(); y++) {
                year.options.add(new Option(y, y));
            }
            day.selectedIndex = today.getDate();
            month.selectedIndex = today.getMonth();
            year.selectedIndex = 8;
        }

        function showExportPDF() {
            window.open('ejexportpdf.aspx');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h2><asp:Label ID="lbQuestionHeader" runat="server" /></h2>
        <table>
            <tr>
                <td><asp:Label ID="lbBranch" runat="server" /></td>
                <td colspan="3"><asp:DropDownList ID="ddlShop" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lbStartDate" runat="server" /></td>
                <td><select id="day3" name="day3"></select><select id="month3" name="month3"></select><select id="year3" name="year3"></select></td>
                <td><asp:Label ID="Label2" runat="server" /></td>
                <td><select id="day4" name="day4"></select><select id="month4" name="month4"></select><select id="year4" name="year4"></select></td>
            </tr>
            <tr>
                <td><asp:Label ID="lbInvoiceno" runat="server" /></td>
                <td colspan="3"><asp:DropDownList ID="DdlTypeFullTax" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label1" runat="server" /></td>
                <td><input type="text" id="txtInvoiceno" name="txtInvoiceno" /></td>
                <td><asp:Label ID="Label4" runat="server" /></td>
                <td><input type="text" id="txtToInvoiceno" name="txtToInvoiceno" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label3" runat="server" /></td>
                <td><input type="text" id="txtInvoiceFullno" name="txtInvoiceFullno" /></td>
                <td><asp:Label ID="Label5" runat="server" /></td>
                <td><input type="text" id="txtToInvoiceFullno" name="txtToInvoiceFullno" /></td>
            </tr>
            <tr>
                <td colspan="4"><asp:Button ID="Button1" runat="server" OnClick="Button1_Click" /> <asp:Label ID="lbExportPDF" runat="server" /></td>
            </tr>
        </table>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="ReceiptNo" />
                <asp:BoundField DataField="DateBill" />
                <asp:BoundField DataField="TotalPrice" />
                <asp:BoundField DataField="DiscountPrice" />
                <asp:BoundField DataField="NetPrice" />
                <asp:BoundField DataField="FullTaxRefNo" />
                <asp:BoundField DataField="NumberFoPrintReceipt" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
