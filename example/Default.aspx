<%@ Page Language="C#" %>
<%@ Register Assembly="Web.Enhancements.Rest" Namespace="Web.Enhancements.Rest.WebControls" TagPrefix="rest" %>
<%@ Import Namespace="Web.Enhancements.Rest" %>
<%@ Import Namespace="Web.Enhancements.Rest.Templates" %>
<%@ Import Namespace="Example.Services" %>
<script runat="server">
    // Runs after the RestClientManager has registered the proxy, so the callback lands on its object.
    protected void Page_PreRenderComplete(object sender, EventArgs e)
    {
        WebRestClient.RegisterJSCallback(typeof(Calculator), "Add", JavaScriptTemplateType.PopulateDivWithHtml, "sum");
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Web.Enhancements.Rest example</title>
</head>
<body>
    <form id="page" runat="server">
        <rest:RestClientManager ID="restClient" runat="server">
            <Classes>
                <rest:ClassReference FullClassName="Example.Services.Calculator" Assembly="Example.Services" />
            </Classes>
            <Scripts>
                <rest:ScriptReference Name="page" Path="Scripts/page.js" />
            </Scripts>
            <ErrorHandling ErrorMessageStartsWith="Calculator failed" ClientDelegateName="showError" />
        </rest:RestClientManager>

        <p>Sum: <span id="sum"></span></p>
        <p>Greeting: <span id="greeting"></span></p>
        <p>Error: <span id="error"></span></p>
        <p><button type="button" id="divide" onclick="Demo.Calc.Divide(84, 2, function (data) { document.getElementById('quotient').innerHTML = data; })">Divide 84 by 2</button>
            Quotient: <span id="quotient"></span> Clicked at: <span id="position"></span></p>

        <ul>
            <li><a id="urlLink" href="<%= WebRestClient.GetUrlFunctionCall(typeof(Calculator), "Add", 2, 3) %>">Add 2 and 3 (URL)</a></li>
            <li><a id="jsLink" href="<%= WebRestClient.GetJSClientFunctionCall(typeof(Calculator), "Add", 4, 5) %>">Add 4 and 5 (proxy)</a></li>
            <li><a id="serviceUrlLink" href="<%= new Calculator().GetUrlFunctionCall("Add", 6, 7) %>">Add 6 and 7 (URL from the service)</a></li>
            <li><a id="serviceJsLink" href="<%= new Calculator().GetJSClientFunctionCall("Add", 8, 9) %>">Add 8 and 9 (proxy from the service)</a></li>
        </ul>
    </form>
</body>
</html>
