/*
 * Drives the main window through reflection against the renren.py site server that Site runs,
 * checking start-up text, ini parsing, login and logout, album listing for each source, and
 * downloading. Each test builds a logged-in form, fires the form's private click handlers, and for
 * downloads polls the form's downloadThread until it ends. The tests share cache.txt, ini.txt and
 * the process-wide default proxy, so they run one at a time. Tests that change ini.txt or the
 * proxy restore the old value in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using PrineTra;
using Xunit;
using static Tests.Site;

namespace Tests
{
    /// <summary>
    /// Joining the "site" collection gives every test here one shared Site, so the server and proxy
    /// are set up once.
    /// </summary>
    [Collection("site")]
    public class Form1Tests
    {
        /// <summary>
        /// Works for any Control, including a group box, whose Text is its caption.
        /// </summary>
        private static String Text(Form1 form, String control)
        {
            return ((Control)Get(form, control)).Text;
        }

        private static void SetText(Form1 form, String control, String text)
        {
            ((Control)Get(form, control)).Text = text;
        }

        /// <summary>
        /// A ToolStripStatusLabel is not a Control, so the status text needs its own cast.
        /// </summary>
        private static String Status(Form1 form)
        {
            return ((ToolStripStatusLabel)Get(form, "toolStripStatusLabel1")).Text;
        }

        /// <summary>
        /// Tests poll this thread's state instead of joining it, so window messages keep being
        /// processed.
        /// </summary>
        private static Thread Worker(Form1 form)
        {
            return (Thread)Get(form, "downloadThread");
        }

        private static String NewFolder()
        {
            // A fresh empty folder per test keeps photos from an earlier run from counting as
            // already present.
            String dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The trailing "/" lets tests build album paths by plain concatenation, as in dir +
            // "毕业旅行".
            return dir + "/";
        }

        [Fact]
        public void StartShowsVersionFreeTierRememberedAccountAndDesktop()
        {
            // Seeding the remembered account lets the test check that the form fills tbEmail from
            // cache.txt.
            File.WriteAllText(Path.Combine(Here, "cache.txt"), "li@example.com");
            // The expected folder is read from the same registry value, and the form is expected
            // to show it with "\" appended.
            String desktop = (String)Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders").GetValue("Desktop");
            using (Form1 form = new Form1())
            {
                Assert.StartsWith("人人照片下载器", form.Text);
                Assert.EndsWith("V1.0", form.Text);
                Assert.Equal("使用MP3或MP4键盘控制（自己主页版本）", Text(form, "groupBox1"));
                Assert.Equal("就绪，请输入个人主页地址和下载目录", Status(form));
                Assert.Equal("li@example.com", Text(form, "tbEmail"));
                Assert.Equal(desktop + @"\", Text(form, "tBDir"));
            }
        }

        [Fact]
        public void IniSkipsBlankAndCommentLinesAndKeepsValuesWithEquals()
        {
            String ini = Path.Combine(Here, "ini.txt");
            String kept = File.ReadAllText(ini);
            try
            {
                // The third setting has '=' inside its value, checking the split at the first '=';
                // the "#" line, the empty line and the whitespace-only line must all be skipped.
                File.WriteAllText(ini, "# 设置\n\nRenVersion=V9\n  \nselfPhotoRegex=<a id=\"(\\d+)\" href=\"([^\"]+)\">\n");
                CRegister.FrameWorkInit();
                Assert.Equal("V9", CRegister.getRenVersion());
                Assert.Equal("<a id=\"(\\d+)\" href=\"([^\"]+)\">", CRegister.getselfPhotoRegex());
            }
            finally
            {
                // Writing back and re-reading the original file keeps later tests on the full
                // settings.
                File.WriteAllText(ini, kept);
                CRegister.FrameWorkInit();
            }
        }

        [Fact]
        public void LoginSetsIdCookiesAndRemembersAccount()
        {
            // Emptying cache.txt first lets the later check prove that login wrote the email.
            File.WriteAllText(Path.Combine(Here, "cache.txt"), "");
            using (Form1 form = LoggedIn())
            {
                Assert.Equal("200001", Get(form, "ID"));
                // The cookies the form would send to photo pages must include the login's id
                // cookie and a t cookie.
                CookieCollection sent = ((CookieContainer)Get(form, "cookieContainer")).GetCookies(new Uri("http://photo.renren.com/photo/"));
                Assert.Equal("200001", sent["id"].Value);
                Assert.NotNull(sent["t"]);
                Assert.Equal("zhang@example.com", File.ReadAllText(Path.Combine(Here, "cache.txt")));
                Assert.False(((TextBox)Get(form, "tbEmail")).Enabled);
            }
            // A wrong password is expected to give -1 rather than throw.
            Assert.Equal(-1, CRegister.getID("zhang@example.com", "wrong"));
        }

        [Fact]
        public void LogoutClearsIdFieldsAndList()
        {
            using (Form1 form = LoggedIn())
            {
                // Listing albums first gives logout a non-empty list and a non-empty myAlbums to
                // clear.
                Click(form, "btGetAlbumsNames_Click");
                Click(form, "btnReset_Click");
                Assert.Equal("", Get(form, "ID"));
                Assert.Equal("", Text(form, "tbEmail"));
                Assert.Equal("", Text(form, "tbPassword"));
                Assert.True(((TextBox)Get(form, "tbEmail")).Enabled);
                Assert.Empty(((ListView)Get(form, "ListViewalbumsnames")).Items);
                Assert.Empty((System.Collections.ArrayList)Get(form, "myAlbums"));
            }
        }

        /// <summary>
        /// Each row picks an album source and its inputs, then checks the row count, the first
        /// album's name and photo count, and the last album's name. For example, the self source
        /// expects 17 rows, from 毕业旅行 with 23 photos through to 相册17.
        /// </summary>
        [Theory]
        [InlineData("radioSelf", "", "", 17, "毕业旅行", "23", "相册17")]
        [InlineData("radioFriend", "200002", "", 2, "家乡", "6", "美食")]
        [InlineData("radioPub", "600001", "", 12, "活动1", "3", "活动12")]
        [InlineData("radioShare", "", "http://share.renren.com/share/200002/7001", 1, "家乡", "6", "家乡")]
        public void GetListShowsTheSitesAlbums(String radio, String id, String shareUrl, int rows, String first, String firstCount, String last)
        {
            using (Form1 form = LoggedIn())
            {
                ((RadioButton)Get(form, radio)).Checked = true;
                // Both text boxes are set on every row, and the one that source does not use is
                // left empty.
                SetText(form, "tBFriendID", id);
                SetText(form, "tbShareURL", shareUrl);
                Click(form, "btGetAlbumsNames_Click");
                ListView.ListViewItemCollection items = ((ListView)Get(form, "ListViewalbumsnames")).Items;
                Assert.Equal(rows, items.Count);
                Assert.Equal(first, items[0].Text);
                Assert.Equal(firstCount, items[0].SubItems[1].Text);
                Assert.Equal(last, items[rows - 1].Text);
            }
        }

        private static void Download(Form1 form)
        {
            Click(form, "btStart_Click");
            // Waiting through Until lets the form process its messages while the worker runs.
            Until(() => !Worker(form).IsAlive);
        }

        [Fact]
        public void FreeTierSavesFirstFourPhotosThenSkipsOrOverwrites()
        {
            String dir = NewFolder();
            using (Form1 form = LoggedIn())
            {
                SetText(form, "tBDir", dir);
                Click(form, "btGetAlbumsNames_Click");
                Download(form);

                String album = dir + "毕业旅行";
                // In the free tier only four photos of the first album are expected on disk, each
                // named after its image file.
                Assert.Equal(new[] { "p_300001_1.jpg", "p_300001_2.jpg", "p_300001_3.jpg", "p_300001_4.jpg" },
                    Directory.GetFiles(album).Select(Path.GetFileName).OrderBy(n => n).ToArray());
                // The server answers each photo with "photo " plus its file name, so the content
                // shows which file was fetched.
                Assert.Equal("photo p_300001_3.jpg", File.ReadAllText(Path.Combine(album, "p_300001_3.jpg")));
                // The status must begin with the free-tier notice and a failure count of zero, and
                // Start must be enabled again.
                Assert.StartsWith("免费版本不可下载。下载失败0张。", Status(form));
                Assert.True(((Button)Get(form, "btStart")).Enabled);

                String first = Path.Combine(album, "p_300001_1.jpg");
                // Changing a saved file and downloading again checks that the default mode leaves
                // existing files alone.
                File.WriteAllText(first, "kept");
                Download(form);
                Assert.Equal("kept", File.ReadAllText(first));

                ((RadioButton)Get(form, "radioFugai")).Checked = true;
                Download(form);
                Assert.Equal("photo p_300001_1.jpg", File.ReadAllText(first));
            }
        }

        /// <summary>
        /// Sends photo pages and the album's second page to a closed port, the rest to the site.
        /// </summary>
        private class PagesFail : IWebProxy
        {
            /// <summary>
            /// Captures the proxy Site installed, so requests that are not meant to fail still
            /// reach the site server.
            /// </summary>
            private readonly Uri site = ((WebProxy)WebRequest.DefaultWebProxy).Address;
            public ICredentials Credentials { get; set; }
            /// <summary>
            /// Photo paths containing "/photo-" and the album page with query "?curpage=1" go to
            /// loopback port 1, where the connection is refused; everything else goes to the site.
            /// </summary>
            public Uri GetProxy(Uri page) { return page.AbsolutePath.Contains("/photo-") || page.Query == "?curpage=1" ? new Uri("http://127.0.0.1:1") : site; }
            public bool IsBypassed(Uri page) { return false; }
        }

        [Fact]
        public void PagesThatFailToLoadAreCountedAndTheDownloadEnds()
        {
            String dir = NewFolder();
            using (Form1 form = LoggedIn())
            {
                SetText(form, "tBDir", dir);
                Click(form, "btGetAlbumsNames_Click");
                // readInputs loads the form's settings so that BeginDownLoadAlbums, called
                // synchronously on this thread, runs entirely under the swapped proxy.
                Call(form, "readInputs");
                IWebProxy site = WebRequest.DefaultWebProxy;
                WebRequest.DefaultWebProxy = new PagesFail();
                try
                {
                    Call(form, "BeginDownLoadAlbums", Get(form, "myAlbums"));
                }
                finally
                {
                    // Restoring the proxy in finally keeps later tests on the working site even
                    // when the download throws.
                    WebRequest.DefaultWebProxy = site;
                }
                // No photo is expected on disk, only the log, while the status must report four
                // failed photos.
                Assert.Equal(new[] { "log.txt" }, Directory.GetFiles(dir + "毕业旅行").Select(Path.GetFileName).ToArray());
                Assert.StartsWith("免费版本不可下载。下载失败4张。", Status(form));
            }
        }

        [Fact]
        public void FailedPhotoIsLoggedAndCounted()
        {
            String dir = NewFolder();
            // saveNetImg writes its log into this folder, which must already exist.
            Directory.CreateDirectory(dir + "a");
            using (Form1 form = LoggedIn())
            {
                // The test expects this photo address to fail, so the call should count one error
                // and log it.
                Call(form, "saveNetImg", "http://fmn.rrimg.com/large/p_300001_99.jpg", "p_300001_99.jpg", dir + "a");
                Assert.Equal(1, Get(form, "downErrorCount"));
                // The log line must end with a tab, 失败, a tab, the URL and a newline.
                Assert.EndsWith("\t失败\thttp://fmn.rrimg.com/large/p_300001_99.jpg" + Environment.NewLine, File.ReadAllText(dir + "a/log.txt"));
            }
        }

        [Fact]
        public void PauseResumeAndStopFollowTheWorker()
        {
            using (Form1 form = LoggedIn())
            {
                SetText(form, "tBDir", NewFolder());
                Click(form, "btGetAlbumsNames_Click");
                Click(form, "btStart_Click");

                // The btPause button is passed as the sender here, while the other clicks pass
                // null.
                Click(form, "btPause_Click", "btPause");
                // ThreadState is a set of flags, so the Suspended bit is tested with a mask.
                Until(() => (Worker(form).ThreadState & ThreadState.Suspended) != 0);
                Assert.Equal("恢复", Text(form, "btPause"));
                Assert.Equal("任务进程被暂时挂起。", Status(form));

                Click(form, "btPause_Click", "btPause");
                Until(() => (Worker(form).ThreadState & ThreadState.Suspended) == 0);
                Assert.Equal("暂停", Text(form, "btPause"));
                Assert.Equal("任务进程已经恢复。", Status(form));

                // Stop is expected to end the worker, re-enable Start, disable Stop and Pause, and
                // set the stopped message.
                Click(form, "btStop_Click");
                Until(() => !Worker(form).IsAlive);
                Assert.True(((Button)Get(form, "btStart")).Enabled);
                Assert.False(((Button)Get(form, "btStop")).Enabled);
                Assert.False(((Button)Get(form, "btPause")).Enabled);
                Assert.Equal("任务已经停止。", Status(form));
            }
        }
    }
}
