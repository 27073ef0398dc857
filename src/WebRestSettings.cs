/*
 * Holds the webRestServices configuration, built from the section's XML element and read back
 * through ConfigurationManager. The constructor reads the REST file extension, the
 * metadata-exploration switch, the info cache location and the debug flag, with defaults. It
 * collects assemblies to preload, then fills TypeMappings from the configured alias-to-type
 * entries before adding three built-in aliases for the explorer, help and metadata services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Configuration;
using Web.Enhancements.Rest.InfoCaching;
using Web.Enhancements.Rest.Help;


namespace Web.Enhancements.Rest
{
    /// <summary>
    /// Represents the strong-typed configuration section in web.config file.
    /// </summary>
    [Serializable]
    class WebRestSettings
    {
        public Dictionary<string, WebRestClassConfiguration> TypeMappings { get; private set; }
        public ClassMethodInfoCacheLocation InfoCacheLocation { get; private set; }
        public List<String> AssureAssemblies { get; private set; }
        public bool IncludeExceptionDetailInErrors { get; private set; }
        public string RestFileExtension { get; set; }
        public bool AllowExploreMetadata { get; set; }
        

        /// <summary>
        /// Settings instance
        /// </summary>
        public static WebRestSettings Current
        {
            get
            {
                // ConfigurationManager caches a section once it is parsed, so repeated reads
                // return the same instance rather than reparsing the XML.
                return (WebRestSettings)ConfigurationManager.GetSection("webRestServices");
            }
        }

        /// <summary>
        /// Load values from the serialized instance which was initialized by the configuration section code
        /// </summary>
        /// <param name="XmlData"></param>
        public WebRestSettings(XmlElement XmlData)
        {
            // Without a restFileExtension attribute the extension defaults to rest; a given value
            // is trimmed.
            RestFileExtension = "rest";
            if (!String.IsNullOrWhiteSpace(XmlData.GetAttribute("restFileExtension")))
            {
                RestFileExtension = XmlData.GetAttribute("restFileExtension").Trim();
            }

            
            bool bValue;
            //the default of "allowExploreMetadata" is false, unless the attribute "allowExploreMetadata" is set to "true"
            if (!String.IsNullOrWhiteSpace(XmlData.GetAttribute("allowExploreMetadata")))
            {
                bValue=false;
                // An unparsable value such as yes leaves AllowExploreMetadata at its default of
                // false instead of throwing.
                if (Boolean.TryParse(XmlData.GetAttribute("allowExploreMetadata").Trim(), out bValue))
                {
                    AllowExploreMetadata = bValue;
                }
            }

            if (!String.IsNullOrWhiteSpace(XmlData.GetAttribute("cacheLocation")))
            {
                // Parsing ignores case, so applicationcache matches ApplicationCache, but an
                // unknown name throws and the section fails to load; a missing attribute selects
                // ApplicationVariable.
                InfoCacheLocation = (ClassMethodInfoCacheLocation)Enum.Parse(typeof(ClassMethodInfoCacheLocation), XmlData.GetAttribute("cacheLocation").Trim(), true);
            }
            else
            {
                InfoCacheLocation = ClassMethodInfoCacheLocation.ApplicationVariable;
            }

            // Exception details default to on; when serviceDebug carries
            // includeExceptionDetailInErrors, only a value reading true in any case keeps them,
            // and any other value turns them off.
            IncludeExceptionDetailInErrors = true;
            //Debug options
            if (XmlData.SelectSingleNode("serviceDebug") != null && XmlData.SelectSingleNode("serviceDebug").Attributes.GetNamedItem("includeExceptionDetailInErrors") != null)
            {
                IncludeExceptionDetailInErrors = XmlData.SelectSingleNode("serviceDebug").Attributes.GetNamedItem("includeExceptionDetailInErrors").Value.ToLower() == "true";
            }

            //Pre-load assemblies to catch up on errors ahead of time
            AssureAssemblies = new List<string>();
            XmlNodeList aItems = XmlData.SelectNodes("assureAssemblies/add");
            foreach (XmlNode itemNode in aItems)
            {
                // Each assureAssemblies add element needs an assembly attribute; without one,
                // GetNamedItem returns null and reading Value throws.
                AssureAssemblies.Add(itemNode.Attributes.GetNamedItem("assembly").Value.Trim());
            }

            TypeMappings = new Dictionary<string, WebRestClassConfiguration>();
            XmlNodeList items = XmlData.SelectNodes("typeMapping/add");

            string qualifiedTypeName = "";
            string alias = "";
            //load configuration 
            foreach (XmlNode itemNode in items)
            {
                // Both the type and alias attributes are required, and both are trimmed.
                qualifiedTypeName = itemNode.Attributes.GetNamedItem("type").Value.Trim();
                alias = itemNode.Attributes.GetNamedItem("alias").Value.Trim();
                // Configured aliases are flagged to replace dots with the path separator; the
                // built-in ones below are not.
                AddAliasMapping(alias, qualifiedTypeName, true);
            }

            //Add base types - these are required to de-obfuscate calls coming from JS clients
            Type baseClass = typeof(WebRestExplorer);
            // The explorer's alias is built from its class name, giving base.WebRestExplorer.
            AddAliasMapping(String.Format("base.{0}", baseClass.Name), baseClass.AssemblyQualifiedName, false);

            baseClass = typeof(HelpProvider);
            AddAliasMapping("base.help", baseClass.AssemblyQualifiedName, false);

            baseClass = typeof(MetadataExplorer);
            AddAliasMapping("base.metadata", baseClass.AssemblyQualifiedName, false);
        }


        private void AddAliasMapping(string alias, string qualifiedTypeName, bool replaceDotWithPathSeparator)
        {
            string assemblyName = "";
            string fullTypeName = TypeMapper.ExtractFullTypeName(qualifiedTypeName, out assemblyName);
            WebRestClassConfiguration cf = new WebRestClassConfiguration()
            {
                AliasName = alias,
                AssemblyName = assemblyName,
                FullName = fullTypeName,
                FullQualifiedName = qualifiedTypeName,
                ReplaceDotWithPathSeparator = replaceDotWithPathSeparator
            };
            // Dictionary.Add throws on a duplicate alias, so an alias repeated in the config, or
            // equal to a built-in one such as base.help, stops the section from loading; alias
            // lookup is case-sensitive.
            TypeMappings.Add(alias, cf);
        }

    }





}
