/*
 * Holds two string settings for error handling, which the constructor sets to empty strings rather
 * than null.
 */
namespace Web.Enhancements.Rest.WebControls
{
    using System.ComponentModel;

    /// <summary>
    /// Design tools treat ErrorMessageStartsWith as this class's default property.
    /// </summary>
    [DefaultProperty("ErrorMessageStartsWith")]
    public class ErrorHandling
    {
        public string ErrorMessageStartsWith { get; set; }

        public string ClientDelegateName { get; set; }

        public ErrorHandling()
        {
            ErrorMessageStartsWith = "";
            ClientDelegateName = "";
        }
    }
}
