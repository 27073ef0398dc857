/*
 * REST service with a single method that returns the license text held in HelpResources.
 */
using Web.Enhancements.Rest;

namespace Web.Enhancements.Rest.Help
{
    public class HelpProvider : IWebRestService
    {
        public HelpProvider()
        {
        }

        [WebRestMethod(false)]
        public string GetLicenseInfo()
        {
            return HelpResources.LicenseTextFile;
            
        }
    }
}
