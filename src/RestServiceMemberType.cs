/*
 * Declares how request parameters may be converted, which HTTP verbs a member accepts, and the
 * context a filter sees: the resolved method, its filters, its resolved arguments, the content
 * type and the session behavior.
 */
using System.Collections.Generic;

namespace Web.Enhancements.Rest
{
    public enum ParameterConversionHint
    {
        Default,
        Xml,
        Json,
        JsonContract,
        Text,
        Binary,
        XmlOrJson,
        JsonOrXml,
        XmlOrJsonContract,
        JsonContractOrXml,
        FormOrQueryVars
    }


    public enum HttpMethodRequirement
    {
        GetOnly,
        PostOnly,
        GetOrPost,
        DeleteOnly,
        PutOnly
    }


    public interface IWebRestServiceContext
    {
        System.Web.Services.Protocols.LogicalMethodInfo MethodInfo { get; }

        List<Web.Enhancements.Rest.Filters.IWebRestFilter> Filters { get; }

        /// <summary>
        /// Holds the argument values already resolved for the method, in parameter order.
        /// </summary>
        object[] MethodResolvedParameters { get; }

        string ContentType { get; }

        System.Web.SessionState.SessionStateBehavior SessionMode { get; }
    }
}
