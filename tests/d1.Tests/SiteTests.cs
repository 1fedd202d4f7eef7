/*
 * Checks the running site end to end over HTTP: helpers build form posts and assert that each
 * answer is a page (200) or a redirect (302), and the tests compare the redirect targets. One
 * static client serves every test and keeps cookies, so whatever login came last decides who the
 * site sees, and most tests begin with LogInAsAdmin. Names and files carry a per-run suffix so
 * that leftovers of earlier runs, such as saved images, do not collide. One test also reads
 * dbo.web directly over SqlClient.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using Xunit;

namespace d1.Tests
{
    // Talks HTTP to the site started by start.sh (test.sh starts it); redirects are not followed.
    public class SiteTests
    {
        /// <summary>
        /// Static, so all tests share its cookie container and with it one site session.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };
        /// <summary>
        /// First eight hex digits of a new GUID, e.g. "3f2a9c1b", appended to user and file names
        /// so that names made by earlier runs, such as files left in the images folder, are not met
        /// again.
        /// </summary>
        static readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);

        static string Get(string path)
        {
            var response = client.GetAsync(path).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        static string Location(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            return response.Headers.Location.OriginalString;
        }

        /// <summary>
        /// Fields come as name, value pairs and only the values are escaped: ("username", "a b")
        /// becomes username=a%20b.
        /// </summary>
        static string Post(string path, params string[] form)
        {
            var body = new StringBuilder();
            for (int i = 0; i < form.Length; i += 2)
                body.Append(i == 0 ? "" : "&").Append(form[i]).Append('=').Append(Uri.EscapeDataString(form[i + 1]));
            return Location(client.PostAsync(path, new StringContent(body.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded")).Result);
        }

        static string Upload(string name, byte[] bytes, string desc)
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(bytes), "file", name);
            form.Add(new StringContent(desc), "desc");
            return Location(client.PostAsync("Home/check", form).Result);
        }

        // test.sh starts on a new store, where the first admin may be added with no login; later calls log in as that admin.
        static void LogInAsAdmin()
        {
            // Not checked here; the login assertion that follows shows whether the account exists
            // with this password.
            Post("Home/adduser", "username", "boss" + run, "password", "secret", "type", "admin");
            Assert.Equal("/Home/admin", Post("Home/LoginValidate", "username", "boss" + run, "password", "secret"));
        }

        [Fact]
        public void EveryPageRendersItsView()
        {
            LogInAsAdmin();
            // Pairs of path and heading; a path without a slash is under Home, so "aboutus" is
            // fetched as Home/aboutus and must contain <h2>About us</h2>.
            string[] pages = {
                "Home/Index", "Home", "aboutus", "About us", "client", "Clients", "contactus", "Contact us",
                "services", "Services", "download", "Download", "addimage", "Add image", "Login1", "Login", "admin", "Admin",
                "admin/Index", "Administration", "admin/Login1", "Admin login", "admin/admin", "Admin area" };
            for (int i = 0; i < pages.Length; i += 2)
            {
                var path = pages[i].Contains("/") ? pages[i] : "Home/" + pages[i];
                Assert.Contains("<h2>" + pages[i + 1] + "</h2>", Get(path));
            }
        }

        [Fact]
        public void LogoutGoesBackToIndex()
        {
            // The admin controller's logout returns to /admin rather than the root.
            Assert.Equal("/", Location(client.GetAsync("Home/logout").Result));
            Assert.Equal("/", Location(client.GetAsync("Home/Logout").Result));
            Assert.Equal("/admin", Location(client.GetAsync("admin/logout").Result));
        }

        [Fact]
        public void AddUserAddsAUserWhoCanLogIn()
        {
            LogInAsAdmin();
            Assert.Equal("/Home/admin", Post("Home/adduser", "username", "new" + run, "password", "pw", "type", "user"));
            Assert.Equal("/Home/download", Post("Home/LoginValidate", "username", "new" + run, "password", "pw"));
            // Reads the row from the server on port 1433 to see that the password was stored
            // transformed, not as typed.
            using (var db = new SqlConnection("Data Source=127.0.0.1,1433;Initial Catalog=Website;User ID=d1;Password=d1"))
            {
                db.Open();
                var query = new SqlCommand("SELECT password FROM dbo.web WHERE username = @n", db);
                query.Parameters.AddWithValue("@n", "new" + run);
                Assert.NotEqual("pw", query.ExecuteScalar());
            }
        }

        [Fact]
        public void OnlyAnAdminReachesTheAdminArea()
        {
            LogInAsAdmin();
            // Logging in as a client replaces the admin session, so the checks below run without
            // admin rights.
            Post("Home/adduser", "username", "plain" + run, "password", "pw", "type", "client");
            Post("Home/LoginValidate", "username", "plain" + run, "password", "pw");
            Assert.Equal("/Home/Login1", Location(client.GetAsync("Home/admin").Result));
            Assert.Equal("/Home/Login1", Location(client.GetAsync("Home/addimage").Result));
            Assert.Equal("/admin/Login1", Location(client.GetAsync("admin/admin").Result));
            Assert.Equal("/Home/Login1", Upload("plain" + run + ".png", Encoding.ASCII.GetBytes("plain"), "Plain " + run));
            // With an admin already stored, a client session cannot add one; the refused login
            // after it shows no account was made.
            Assert.Equal("/Home/Login1", Post("Home/adduser", "username", "more" + run, "password", "pw", "type", "admin"));
            Assert.Equal("/Home/Login1", Post("Home/LoginValidate", "username", "more" + run, "password", "pw"));
        }

        [Theory]
        [InlineData("Home/LoginValidate", "/Home/admin", "/Home/Login1")]
        [InlineData("admin/LoginCheck", "/admin/admin", "/admin/Login1")]
        public void LoginSendsEachTypeToItsPage(string login, string admin, string retry)
        {
            // Four characters of the login path plus run, e.g. "Home3f2a9c1b" or "admi3f2a9c1b",
            // keep the two cases' accounts apart.
            var name = login.Substring(0, 4) + run;
            LogInAsAdmin();
            Post("Home/adduser", "username", "boss" + name, "password", "secret", "type", "admin");
            Post("Home/adduser", "username", "user" + name, "password", "secret", "type", "client");
            // Both logins send a client to /Home/download, but an admin, or a wrong password,
            // stays with that action's own controller.
            Assert.Equal(admin, Post(login, "username", "boss" + name, "password", "secret"));
            Assert.Equal("/Home/download", Post(login, "username", "user" + name, "password", "secret"));
            Assert.Equal(retry, Post(login, "username", "boss" + name, "password", "wrong"));
        }

        [Fact]
        public void UploadSavesTheFileInImages()
        {
            LogInAsAdmin();
            // Climbs five directories from the test binary's folder to the site's images folder,
            // where uploads land.
            var images = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../src/d1/images");
            var bytes = Encoding.ASCII.GetBytes("upload " + run);
            Assert.Equal("/Home/admin", Upload("up" + run + ".png", bytes, "Upload " + run));
            // Reusing a name keeps the first file's bytes under it and stores the second under a
            // longer name ending in it, hence two matches below.
            Assert.Equal("/Home/admin", Upload("up" + run + ".png", Encoding.ASCII.GetBytes("again"), "Again " + run));
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(images, "up" + run + ".png")));
            Assert.Equal(2, Directory.GetFiles(images, "*up" + run + ".png").Length);
            Assert.Equal("/Home/addimage", Upload("up" + run + ".txt", bytes, "Text " + run));
            Assert.False(File.Exists(Path.Combine(images, "up" + run + ".txt")));
        }

        [Fact]
        public void PortfolioListsEveryUploadedImage()
        {
            LogInAsAdmin();
            var first = Encoding.ASCII.GetBytes("first " + run);
            Upload("first" + run + ".png", first, "First " + run);
            Upload("second" + run + ".png", Encoding.ASCII.GetBytes("second"), "Second " + run);
            // The first upload must appear as an image under /images and the second by its
            // description, and the file must come back unchanged.
            var page = Get("Home/portfolio");
            Assert.Contains("<img src=\"/images/first" + run + ".png\"", page);
            Assert.Contains("Second " + run, page);
            Assert.Equal(first, client.GetByteArrayAsync("images/first" + run + ".png").Result);
        }
    }
}
