<%@ Control Language="C#" Inherits="Web.Enhancements.Rest.Templates.HtmlTemplate" %>
<%@ Import Namespace="Web.Enhancements.Rest" %>
<p><%= TempData["greeting"] %>, <%= DataSource %>! Restful call: <%= Request.IsRestfulService() %></p>
