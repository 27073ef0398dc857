/*
 * Service reached through friendly routes. orders/{id} goes straight to GetOrder and shop names
 * the class. Greet and AddToBasket carry their own routes, and AddToBasket's accepts POST only.
 */
using Web.Enhancements.Rest;

namespace Example.Services
{
    /// <summary>
    /// Answers friendly routes that Global.asax registers with WebRestClient.RegisterTypeRoutes.
    /// </summary>
    [RegisterRoute(Route = "orders/{id}", BindToMethod = "GetOrder")]
    [RegisterRoute(Route = "shop")]
    public class Shop : IWebRestService
    {
        [WebRestMethod]
        public string GetOrder(int id, string currency = "EUR")
        {
            return string.Format("Order {0} in {1}", id, currency);
        }

        [WebRestMethod]
        [RegisterRoute(Route = "greet/{name}")]
        public string Greet(string name)
        {
            return "Hello, " + name;
        }

        [WebRestMethod]
        [DefaultHttpGet]
        public string Welcome()
        {
            return "Welcome to the shop";
        }

        [WebRestMethod]
        [RegisterRoute(Route = "basket/{item}", LimitByHttpMethods = "POST")]
        public string AddToBasket(string item)
        {
            return "Added " + item;
        }
    }
}
