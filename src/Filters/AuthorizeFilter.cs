/*
 * Declares authorization rules on a REST class or method and enforces them before the handler is
 * created. The attribute holds users and roles as comma-separated strings, and CreateFilter splits
 * them into lists and copies them with RequiresAuthorization onto a new AuthorizeFilter.
 * BeforeHandlerCreated then checks the request in a fixed order: an authenticated request, a
 * present and authenticated principal, a matching role, then a matching user name. It throws
 * WebRestSecurityException at the first failure and passes a code from "0" to "5" as the second
 * format argument to tell the checks apart.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Web.Enhancements.Rest.Filters
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AuthorizeAttribute : WebRestFilterAttribute
    {
        public bool RequiresAuthorization
        {
            get;
            set;
        }

        public string Users
        {
            get;
            set;
        }

        public string Roles
        {
            get;
            set;
        }

        /// <summary>
        /// Roles and Users start as empty strings so CreateFilter can split them without a null
        /// check; an empty string yields an empty list, which means no role or user restriction.
        /// </summary>
        public AuthorizeAttribute()
        {
            RequiresAuthorization = true;
            Roles = "";
            Users = "";
        }

        /// <summary>
        /// Chains to the parameterless constructor so Roles and Users are still initialized to
        /// empty strings before the flag is overwritten.
        /// </summary>
        public AuthorizeAttribute(bool requiresAuthorization)
            : this()
        {
            RequiresAuthorization = requiresAuthorization;
        }

        /// <summary>
        /// The getter always returns typeof(AuthorizeFilter) and assignments are discarded, so the
        /// filter type cannot be redirected.
        /// </summary>
        public override Type FilterType
        {
            get
            {
                return typeof(AuthorizeFilter);
            }
            set
            {
                /* Ignore set - it does not matter */ 
            }
        }

        /// <summary>
        /// RemoveEmptyEntries drops empty pieces such as the one between two adjacent commas but
        /// keeps surrounding spaces: "Admin, Editor" becomes "Admin" and " Editor", which the
        /// filter trims when comparing.
        /// </summary>
        public override IWebRestFilter CreateFilter()
        {
            char[] delim = new char[] { ',' };
            return new AuthorizeFilter()
            {
                RequiresAuthorization = this.RequiresAuthorization,
                Roles = new List<string>(Roles.Split(delim, StringSplitOptions.RemoveEmptyEntries)),
                Users = new List<string>(Users.Split(delim, StringSplitOptions.RemoveEmptyEntries))
            };
        }
    }

    /// <summary>
    /// Its lists are filled by AuthorizeAttribute.CreateFilter; the constructor gives empty lists
    /// so a directly created filter applies no user or role restriction.
    /// </summary>
    public class AuthorizeFilter : IWebRestFilter
    {
        public bool RequiresAuthorization
        {
            get;
            set;
        }
        public List<string> Users
        {
            get;
            set;
        }

        public List<string> Roles
        {
            get;
            set;
        }

        public AuthorizeFilter()
        {
            Roles = new List<string>();
            Users = new List<string>();
        }

        /// <summary>
        /// With RequiresAuthorization false nothing is checked; with both lists empty only
        /// Request.IsAuthenticated is required.
        /// </summary>
        public void BeforeHandlerCreated(System.Web.HttpContext httpContext, IWebRestServiceContext serviceContext)
        {
            if (RequiresAuthorization)
            {
                if (!httpContext.Request.IsAuthenticated)
                    throw new WebRestSecurityException(
                        String.Format(
                            ErrorMessages.ResourceManager.GetString("MethodAuthorizationFailed"),
                            serviceContext.MethodInfo.Name,
                            "0"));

                // The principal checks run only when a user or role list restricts access, and
                // each failed step throws with its own code.
                if (Users.Count > 0 || Roles.Count > 0)
                {
                    if (httpContext.User == null)
                        throw new WebRestSecurityException(
                            String.Format(
                                ErrorMessages.ResourceManager.GetString("MethodAuthorizationFailed"),
                                serviceContext.MethodInfo.Name,
                                "1"));

                    if (httpContext.User.Identity == null)
                        throw new WebRestSecurityException(
                            String.Format(
                                ErrorMessages.ResourceManager.GetString("MethodAuthorizationFailed"),
                                serviceContext.MethodInfo.Name,
                                "2"));

                    if (!httpContext.User.Identity.IsAuthenticated)
                        throw new WebRestSecurityException(
                            String.Format(
                                ErrorMessages.ResourceManager.GetString("MethodAuthorizationFailed"),
                                serviceContext.MethodInfo.Name,
                                "3"));

                    // Roles are alternatives: one role for which IsInRole returns true with the
                    // trimmed name is enough.
                    if (Roles.Count > 0)
                    {
                        bool isInRole = false;
                        foreach (string role in Roles)
                        {
                            if (httpContext.User.IsInRole(role.Trim()))
                            {
                                isInRole = true;
                                break;
                            }
                        }

                        if (!isInRole)
                            throw new WebRestSecurityException(
                                String.Format(
                                    ErrorMessages.ResourceManager.GetString("MethodAuthorizationFailed"),
                                    serviceContext.MethodInfo.Name,
                                    "4"));
                    }

                    // When both lists are set, the role and the user checks must both pass. Names
                    // are compared case-insensitively after trimming, so identity "alice" matches
                    // entry " Alice".
                    if (Users.Count > 0)
                    {
                        bool isUser = false;
                        foreach (string user in Users)
                        {
                            if (String.Compare(httpContext.User.Identity.Name, user.Trim(), true) == 0)
                            {
                                isUser = true;
                                break;
                            }
                        }

                        if (!isUser)
                            throw new WebRestSecurityException(
                                String.Format(
                                    ErrorMessages.ResourceManager.GetString("MethodAuthorizationFailed"),
                                    serviceContext.MethodInfo.Name,
                                    "5"));
                    }
                }
            }
        }

        public void BeforeMethodCall(System.Web.HttpContext httpContext, IWebRestServiceContext serviceContext)
        {
            // Do nothing...
        }

        public void AfterMethodCall(System.Web.HttpContext context, ref object returnValue)
        {
            // Do nothing...
        }
    }
}
