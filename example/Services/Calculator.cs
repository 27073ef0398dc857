using System;
using System.Web;
using Web.Enhancements.Rest;

namespace Example.Services
{
    /// <summary>
    /// The example's service: its methods are called through Example/Services/Calculator.rest, or
    /// through the alias Demo/Calc.rest that web.config gives it.
    /// </summary>
    public class Calculator : IWebRestService
    {
        [WebRestMethod]
        public int Add(int a, int b)
        {
            return a + b;
        }

        [WebRestMethod]
        [DefaultHttpGet]
        public string Hello()
        {
            return "Hello from Calculator";
        }

        [WebRestMethod]
        [DefaultHttpPost]
        public string Posted()
        {
            return "Posted to Calculator";
        }

        // Its proxy records the mouse position of the click that calls it in webRestExplorer.currentPosition.
        [WebRestMethod(true)]
        public int Divide(int a, int b)
        {
            if (b == 0)
                throw new HttpException(400, "Cannot divide by zero");
            return a / b;
        }

        [WebRestMethod]
        public string Fail()
        {
            throw new InvalidOperationException("Calculator failed on purpose");
        }
    }
}
