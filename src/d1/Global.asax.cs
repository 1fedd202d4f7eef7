/*
 * Runs once when the application starts, registering the Web API configuration, the global MVC
 * filters and the URL routes, in that order.
 */
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace d1
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            WebApiConfig.Register(GlobalConfiguration.Configuration);
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
