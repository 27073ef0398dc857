using System;
using System.IO;
using System.Web;

namespace Web.Enhancements.Rest
{
  public class WebRestMapperModule : IHttpModule
  {
    public WebRestMapperModule()
    {
    }

    public void Dispose()
    {
    }

    public void Init(HttpApplication context)
    {
      context.BeginRequest += context_BeginRequest;
    }

    /// <summary>
    /// Turns a bare query such as "x.rest?GetData" into "method=GetData" for rest-extension
    /// requests.
    /// </summary>
    void context_BeginRequest(object source, EventArgs e)
    {
      HttpApplication context = (HttpApplication)source;

    //Extract the method only when the requested file has the rest file extension.
    string currentPath = context.Request.AppRelativeCurrentExecutionFilePath;
    // The extension is compared without its dot and ignoring case.
    string extension = Path.GetExtension(currentPath).Replace(".", "");

      if (String.Compare(extension, WebRestSettings.Current.RestFileExtension, true) == 0) {
      	//Parse the target method from query string of rest request
      	// The raw query keeps repeated keys apart, which QueryString.ToString() does not under every host.
      	string queryString = context.Request.Url.Query.TrimStart('?');
      	int posAnd = queryString.IndexOf("&");
      	int posEql = queryString.IndexOf("=");
      
      	// Rewrites when the query has no '=', or when the first '&' comes before the first '=';
      	// for example "Get&a=1" becomes "method=Get&a=1".
      	if( (posAnd < posEql && posEql > -1 && posAnd > -1 ) || (posEql == -1 && posAnd == -1) || (posEql == -1 && posAnd > -1) ) {
      	  context.Context.RewritePath(context.Request.FilePath, context.Request.PathInfo, string.Format("method={0}", queryString));
      	}
      }
    }
  }
}
