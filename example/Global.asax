<%@ Application Language="C#" %>
<%@ Import Namespace="Web.Enhancements.Rest" %>
<%@ Import Namespace="System.Security.Principal" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        WebRestClient.RegisterTypeRoutes(typeof(Example.Services.Shop));
        WebRestClient.RegisterTypeRoutes(typeof(Example.Services.Guarded));
        WebRestClient.RegisterTypeRoutes(typeof(Example.Services.Traced));
    }

    // The example's roles: Ann is an admin.
    void Application_AuthenticateRequest(object sender, EventArgs e)
    {
        if (Context.User != null && Context.User.Identity.IsAuthenticated)
        {
            string[] roles = string.Compare(Context.User.Identity.Name, "ann", true) == 0 ? new[] { "admin" } : new string[0];
            Context.User = new GenericPrincipal(Context.User.Identity, roles);
        }
    }
</script>
