/*
 * Offers a second login, admin page and logout under the admin controller, using the same session
 * values as HomeController. LoginCheck looks up the username in SQL and verifies the password in
 * memory. It sets Session["login"] to "admin" or "Login", and non-admins go to Home's download
 * page.
 */
using System;
using System.Data.Linq;
using System.Linq;
using System.Web.Mvc;
using d1.Models;

namespace d1.Controllers
{
    public class adminController : Controller
    {
        webdbDataContext dc = new webdbDataContext();

        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Login1()
        {
            return View();
        }

        public ActionResult admin()
        {
            if (!Account.IsAdmin(Session, dc))
                return RedirectToAction("Login1");
            return View();
        }

        public ActionResult LoginCheck()
        {
            String n = Request["username"];
            String p = Request["password"];
            try
            {
                // First throws when no user passes Verify, so a wrong password and an unknown name
                // both end in the catch.
                webs w = dc.webs.Where(a => a.username == n).AsEnumerable().First(a => Account.Verify(p, a.password));
                if (w.type == "admin")
                {
                    Session["login"] = "admin";
                    return RedirectToAction("admin");
                }
                else
                {
                    Session["login"] = "Login";
                    // Names the Home controller explicitly, because this controller has no
                    // download action.
                    return RedirectToAction("download", "Home");
                }
            }
            catch 
            {
                ViewBag.message = "Invalid";
                return RedirectToAction("Login1");
            }
        }

        public ActionResult logout()
        {
            Session["login"] = "NULL";
            return RedirectToAction("Index");
        }

    }
}
