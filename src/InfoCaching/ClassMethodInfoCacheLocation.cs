/*
 * Names the two places cached class and method information can live: the ASP.NET application cache
 * or application state.
 */
using System;

namespace Web.Enhancements.Rest.InfoCaching
{
    [Serializable]
    enum ClassMethodInfoCacheLocation
    {
        ApplicationCache = 0,           //System.Web.Caching.Cache
        ApplicationVariable = 1         //System.Web.HttpApplicationState
    }
}
