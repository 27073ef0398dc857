/*
 * Per-method copy of the cache settings, filled by MethodInfoCacheItem from WebRestCacheAttribute.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace Web.Enhancements.Rest {
    [Serializable]
    internal class WebRestCacheParameters {
        public int Duration { get; set; }
        public bool Enabled { get; set; }

        public OutputCacheLocation Location { get; set; }
        public string VaryByParam { get; set; }

        /// <summary>
        /// Created empty here; MethodInfoCacheItem adds "method" and the parameter names that vary
        /// the cache.
        /// </summary>
        public List<string> VaryByParamItems { get; private set; }
        
        public WebRestCacheParameters() : base() {
            this.Location = OutputCacheLocation.Server;
            VaryByParam = "None";
            Enabled = true;
            VaryByParamItems = new List<string>();
        }
    }
}
