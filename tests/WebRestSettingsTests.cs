/*
 * Builds WebRestSettings from an XML element parsed from a string, so no configuration file is
 * read.
 */
using System.Xml;
using Xunit;

namespace Web.Enhancements.Rest.Tests
{
    public class WebRestSettingsTests
    {
        private static WebRestSettings Load(string section)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(section);
            return new WebRestSettings(document.DocumentElement);
        }

        /// <summary>
        /// Detail is on when serviceDebug is absent or set to True in any letter case, and off for
        /// false. A value that is not a boolean, such as yes, also turns it off.
        /// </summary>
        [Fact]
        public void ExceptionDetailIsIncludedUnlessServiceDebugTurnsItOff()
        {
            Assert.True(Load("<webRestServices />").IncludeExceptionDetailInErrors);
            Assert.True(Load("<webRestServices><serviceDebug includeExceptionDetailInErrors='True' /></webRestServices>").IncludeExceptionDetailInErrors);
            Assert.False(Load("<webRestServices><serviceDebug includeExceptionDetailInErrors='false' /></webRestServices>").IncludeExceptionDetailInErrors);
            Assert.False(Load("<webRestServices><serviceDebug includeExceptionDetailInErrors='yes' /></webRestServices>").IncludeExceptionDetailInErrors);
        }
    }
}
