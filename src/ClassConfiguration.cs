/*
 * Holds the naming data of one class exposed through the REST layer and answers whether a
 * requested class and assembly refer to it. Setting AliasName derives a namespace, and setting
 * AssemblyName derives a comma-suffixed prefix. The IsSameClass overloads use that prefix to
 * accept fully qualified assembly strings. The extension methods walk a dictionary of these
 * configurations and apply IsSameClass, or a case-insensitive alias comparison, to each value in
 * turn.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Web.Enhancements.Rest {
    [Serializable]
    internal class WebRestClassConfiguration {

        private string aliasName;
        public string AliasName {
            get { 
                return aliasName; 
            }
            set { 
                aliasName = value;
                // Everything before the last dot becomes AliasNamespace, so "Shop.Api.Orders"
                // gives "Shop.Api". A name with no dot, or whose first dot is at index 0, gets an
                // empty namespace.
                if (value.IndexOf('.') > 0) {
                    aliasNamespace = value.Substring(0, value.LastIndexOf("."));
                } else {
                    aliasNamespace = "";
                }
            }
        }

        public string FullName { get; set; }
        public string FullQualifiedName { get; set; }
        
        private string assemblyName;
        public string AssemblyName {
            get {
                return assemblyName;
            }
            set {
                assemblyName = value;
                // Caches the name plus a trailing comma for prefix matching in IsSameClass, so
                // "ShopLib" becomes "ShopLib,". An empty name stays empty, and as an empty prefix
                // it then matches any assembly string.
                if (value.Length == 0) {
                    assemblyNameForEvaluation = "";
                } else {
                    assemblyNameForEvaluation = value + ",";
                }
            }
        }

        private string aliasNamespace;
        public string AliasNamespace {
            get {
                return aliasNamespace;
            }
        }

        /// <summary>
        /// True only when the alias has a namespace part, as derived by the AliasName setter.
        /// </summary>
        public bool IncludeNamespaceOnClientSide {
            get {
                return aliasNamespace.Length > 0;
            }
        }

        public bool ReplaceDotWithPathSeparator { get; set; }

        /// <summary>
        /// The alias starts as the full class name, so its namespace is everything before the last
        /// dot. FullQualifiedName joins class and assembly, as in "Shop.Api.Orders, ShopLib", or is
        /// just the class name when the assembly is empty.
        /// </summary>
        public WebRestClassConfiguration(string classFullName, string classAssemblyName) {
            ReplaceDotWithPathSeparator = true;
            FullName = classFullName;
            AliasName = classFullName;
            AssemblyName = classAssemblyName;
            this.FullQualifiedName = classAssemblyName.Length > 0 ? String.Format("{0}, {1}", classFullName, classAssemblyName) : classFullName;
        }

        /// <summary>
        /// Routing the empty values through the property setters also fills aliasNamespace and
        /// assemblyNameForEvaluation, so IncludeNamespaceOnClientSide and IsSameClass don't meet
        /// null fields.
        /// </summary>
        public WebRestClassConfiguration() {
            ReplaceDotWithPathSeparator = true;
            AliasName = "";
            AssemblyName = "";
            FullName = "";
            FullQualifiedName = "";
        }

        public bool IsSameClass(String fullName) {
            return FullName == fullName;
        }

        /// <summary>
        /// The class name must match exactly. The assembly then matches either exactly or by prefix
        /// against the stored name plus a comma, so stored "ShopLib" accepts "ShopLib,
        /// Culture=neutral" but not "ShopLibExtra".
        /// </summary>
        public bool IsSameClass(String fullName, String assemblyName) {
            if (FullName != fullName) {
                return false;
            }

            if (AssemblyName == assemblyName) {
                return true;
            } else if (assemblyName.StartsWith(assemblyNameForEvaluation)) {
                return true;
            }

            return false;
        }

        public bool IsSameClass(String fullName, bool ignoreCase) {
            if (!ignoreCase) {
                return IsSameClass(fullName);
            } else {
                return String.Compare(FullName, fullName, true) == 0;
            }
        }

        /// <summary>
        /// Same rules as the case-sensitive overload, with both the exact and the prefix comparison
        /// done ignoring case.
        /// </summary>
        public bool IsSameClass(String fullName, String assemblyName, bool ignoreCase) {
            if (!ignoreCase) {
                return IsSameClass(fullName, assemblyName);
            } else {
                if (String.Compare(FullName, fullName, true) != 0) {
                    return false;
                }

                if (String.Compare(AssemblyName, assemblyName, true) == 0) {
                    return true;
                } else if (assemblyName.ToLower().StartsWith(assemblyNameForEvaluation.ToLower())) {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Stored assembly name plus a comma, or empty; the AssemblyName setter keeps it in step.
        /// </summary>
        private string assemblyNameForEvaluation;
    }

    /// <summary>
    /// Each lookup scans the dictionary's values and stops at the first hit, so the keys play no
    /// part in matching.
    /// </summary>
    internal static class WebRestClassConfigurationExtension {
        internal static bool Contains(this Dictionary<String, WebRestClassConfiguration> list, String classFullName, String classAssemblyName) {
            return list.Contains(classFullName, classAssemblyName, false);
        }

        internal static bool Contains(this Dictionary<String, WebRestClassConfiguration> list, String classFullName, String classAssemblyName, bool ignoreCase) {
            foreach (WebRestClassConfiguration item in list.Values) {
                if (item.IsSameClass(classFullName, classAssemblyName, ignoreCase)) {
                    return true;
                }
            }
            return false;
        }

        internal static WebRestClassConfiguration Find(this Dictionary<String, WebRestClassConfiguration> list, String classFullName, String classAssemblyName) {
            return list.Find(classFullName, classAssemblyName, false);
        }

        internal static WebRestClassConfiguration Find(this Dictionary<String, WebRestClassConfiguration> list, String classFullName, String classAssemblyName, bool ignoreCase) {
            foreach (WebRestClassConfiguration item in list.Values) {
                if (item.IsSameClass(classFullName, classAssemblyName, ignoreCase)) {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on alias alone, ignoring case, and returns null when nothing matches.
        /// </summary>
        internal static WebRestClassConfiguration Find(this Dictionary<String, WebRestClassConfiguration> list, String alias) {
            foreach (WebRestClassConfiguration item in list.Values) {
                if (String.Compare(item.AliasName, alias, true) == 0) {
                    return item;
                }
            }
            return null;
        }
    }
}
