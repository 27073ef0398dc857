<%@ Application Language="C#" %>
<%@ Import Namespace="Web.Enhancements.Rest" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        WebRestClient.RegisterTypeRoutes(typeof(Example.Services.Shop));
    }
</script>
