/*
 * Serves the site's public pages and the admin features that run on a single LINQ to SQL context.
 * portfolio lists every portfolio row. LoginValidate checks the posted username and password and
 * records the role in Session["login"]. The addimage, admin, check and adduser actions first pass
 * the session and context to Account.IsAdmin, and send the visitor to Login1 if it returns false.
 * check saves an uploaded image under ~/images and stores its virtual path in a new portfolio row.
 * adduser stores a hashed password that later logins compare through Account.Verify.
 */
using System;
using System.Data.Linq;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;
using d1.Models;

namespace d1.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// Each controller instance creates its own context, and every action in that request uses
        /// it for reads, IsAdmin checks and inserts.
        /// </summary>
        webdbDataContext dc = new webdbDataContext();
        /// <summary>
        /// Compared after ToLowerInvariant, so "photo.JPG" passes as ".jpg".
        /// </summary>
        static readonly string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };

        public ActionResult Index()
        {
            return View();
        }
        public ActionResult aboutus()
        {
            return View();
        }
        public ActionResult client()
        {
            return View();
        }
        public ActionResult contactus()
        {
            return View();
        }
        public ActionResult portfolio()
        {
            // Loads the whole portfolio table into memory before passing it to the view.
            return View(dc.portfolios.ToList());
        }
        public ActionResult services()
        {
            return View();
        }

        public ActionResult download()
        {
            return View();
        }
        public ActionResult addimage()
        {
            if (!Account.IsAdmin(Session, dc))
                return RedirectToAction("Login1");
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
        public ActionResult LoginValidate()
        {
            String n = Request["username"];
            String p = Request["password"];
            try
            {
                // The username filter runs in SQL, while AsEnumerable makes Account.Verify run in
                // memory, since LINQ to SQL cannot translate a custom method. First throws when no
                // row matches, and the catch below turns that into a redirect to Login1.
                webs w = dc.webs.Where(a => a.username == n).AsEnumerable().First(a => Account.Verify(p, a.password));
                // Exact, case-sensitive match: a type of "Admin" gets the ordinary "Login" session
                // value.
                if (w.type == "admin")
                {
                    Session["login"] = "admin";
                    return RedirectToAction("admin");
                }
                else
                {
                    Session["login"] = "Login";
                    return RedirectToAction("download");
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
            // Stores the string "NULL" rather than removing the key.
            Session["login"] = "NULL";
            return RedirectToAction("Index");
        }


        public ActionResult check(HttpPostedFileBase file)
        {
            if (!Account.IsAdmin(Session, dc))
                return RedirectToAction("Login1");
            string filename = "";
            string path = "";
            if (file != null)
            {
                // Keeps only the name part of what the client sent, so "C:\pics\a.jpg" becomes
                // "a.jpg".
                filename = System.IO.Path.GetFileName(file.FileName);
                // GetExtension returns "" for a name with no dot, which is not in the list and so
                // redirects.
                if (!imageExtensions.Contains(System.IO.Path.GetExtension(filename).ToLowerInvariant()))
                    return RedirectToAction("addimage");
                // On a name clash, the file gets a prefix of 32 hex digits and a hyphen, e.g.
                // "a.jpg" becomes "<32 hex>-a.jpg".
                if (System.IO.File.Exists(System.IO.Path.Combine(Server.MapPath("~/images"), filename)))
                    filename = Guid.NewGuid().ToString("N") + "-" + filename;
                path = System.IO.Path.Combine(Server.MapPath("~/images"), filename);
                file.SaveAs(path);
            }
            // With no file posted, filename stays "" and the row gets the bare folder path
            // "~/images/".
            string fpath = "~/images/" + filename;

            portfolio p1 = new portfolio();
            p1.desc = Request["desc"];
            p1.pic = fpath;

            // InsertOnSubmit only queues the row. SubmitChanges writes it and reads the identity
            // back into portfolioId.
            dc.portfolios.InsertOnSubmit(p1);
            dc.SubmitChanges();
            return RedirectToAction("admin");
        }
        public ActionResult adduser()
        {
            if (!Account.IsAdmin(Session, dc))
                return RedirectToAction("Login1");
            webs w1 = new webs();
            w1.username = Request["username"];
            // Only the result of Account.Hash is stored, which is the form LoginValidate's
            // Account.Verify call compares against.
            w1.password = Account.Hash(Request["password"]);
            w1.type = Request["type"];

            dc.webs.InsertOnSubmit(w1);
            dc.SubmitChanges();

            return RedirectToAction("admin");
        }

    }
}
