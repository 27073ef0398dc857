/*
 * Templated result that streams the file at FilePath into the HTTP response. Empty strings mean
 * unset: ContentType is applied only when non-empty, and Content-Disposition comes from this
 * object, else from WebRestServiceContext.Current, else is not added.
 */
using System;
using System.Web;

namespace Web.Enhancements.Rest.Templates
{
    public class StaticFileResult : IStaticFileResult, ITemplatedResult
    {
        public String FilePath
        {
            get;
            set;
        }

        public String ContentType
        {
            get;
            set;
        }

        public String ContentDisposition
        {
            get;
            set;
        }

        public StaticFileResult()
        {
            FilePath = "";
            ContentDisposition = "";
            ContentType = "";
        }

        /// <summary>
        /// When ContentDisposition is empty this reads the fallback from
        /// WebRestServiceContext.Current, so a current context must exist then.
        /// </summary>
        public void RenderResult(HttpResponse response)
        {
            if (ContentType.Length > 0)
                response.ContentType = ContentType;

            if (ContentDisposition.Length > 0)
                response.AppendHeader("Content-Disposition", ContentDisposition);
            else if (WebRestServiceContext.Current.ContentDisposition.Length > 0)
                response.AppendHeader("Content-Disposition", WebRestServiceContext.Current.ContentDisposition);
            
            response.WriteFile(FilePath);
        }
    }
}
