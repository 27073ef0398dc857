/*
 * Configuration section handler that builds WebRestSettings from the section's XML; the parent and
 * context arguments are ignored, and the section node must be an XmlElement for the cast to
 * succeed.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Web.Configuration;
using System.Web;

namespace Web.Enhancements.Rest
{
    [Serializable]
    class WebRestConfigHandler : IConfigurationSectionHandler
    {
        public WebRestConfigHandler()
        { 
        }

        public object Create(object parent, object configContext, XmlNode section)
        {
            return new WebRestSettings((XmlElement)section);
        }
    }
}
