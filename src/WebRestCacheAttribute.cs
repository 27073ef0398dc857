/*
 * Marks a method for output caching and records the duration, location and vary-by-parameter
 * settings that MethodInfoCacheItem copies.
 */
using System;
using System.Web.UI;

namespace Web.Enhancements.Rest {
    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class WebRestCacheAttribute : Attribute {
        public int Duration { get; set; }
        public bool Enabled { get; set; }

        public OutputCacheLocation Location { get; set; }
        public string VaryByParam { get; set; }

        /// <summary>
        /// Duration stays 0 unless set, and WebRestServiceContext.IsOutputCacheInUse treats 0 as no
        /// caching even while Enabled is true.
        /// </summary>
        public WebRestCacheAttribute() : base() {
            this.Location = OutputCacheLocation.Server;
            VaryByParam = "None";
            Enabled = true;
        }

        public override string ToString() {
            if (Enabled) {
                return String.Format("Cache: Duration: {0} sec; Location: {1}; VaryByParam: {2}.",
                    Duration.ToString(), Location.ToString(), VaryByParam);
            } else {
                return "Cache: Disabled";
            }          
        }
    }
}
