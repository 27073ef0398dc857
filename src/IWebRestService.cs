namespace Web.Enhancements.Rest
{
    /// <summary>
    /// Marks a class whose WebRestMethod methods are served as REST calls and get JavaScript
    /// client proxies and routes.
    /// </summary>
    public interface IWebRestService
    {
    }
}
