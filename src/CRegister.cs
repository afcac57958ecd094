/*
 * Loads name=value settings from ini.txt beside the executable, serves them through named getters,
 * and logs in to Renren by posting an email and password to the LoginURL setting, keeping each
 * successful login's cookies keyed by the returned id. FrameWorkInit must run before any getter,
 * getID or getCookies, because the login URL and every setting come from the table it fills.
 * getCookies reads back a container that getID stored and renders it as tab-separated lines.
 * FrameWorkEnd empties both static tables, which every caller shares.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace PrineTra
{
    /// <summary>
    /// 注册框架：读取ini.txt中的人人网设置，登陆人人网并交出登陆的Cookie
    /// </summary>
    internal static partial class CRegister
    {
        /// <summary>
        /// Setting name to value, both strings; when a name appears twice, the later line
        /// overwrites the earlier one.
        /// </summary>
        private static Hashtable settings = new Hashtable();
        /// <summary>
        /// Id string (the id cookie's value) to the CookieContainer that received that login's
        /// cookies; a second login with the same id replaces the first entry.
        /// </summary>
        private static Hashtable logins = new Hashtable();

        /// <summary>
        /// 读取程序目录下的ini.txt，每行一个 名称=值，跳过空行和#开头的行
        /// </summary>
        public static void FrameWorkInit()
        {
            // Clearing first means a re-read drops names that are no longer in the file instead of
            // keeping the old values.
            settings.Clear();
            String[] lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ini.txt"), Encoding.UTF8);
            foreach (String line in lines)
            {
                if (line.Trim() != "" && !line.Trim().StartsWith("#"))
                {
                    // The split is at the first '=' only, so a value may contain '=':
                    // "selfPhotoRegex=<a id=..." gives the name selfPhotoRegex and the value "<a
                    // id=...". A kept line without '=' gives -1, and Substring then throws.
                    int index = line.IndexOf('=');
                    // Both sides are trimmed, so "RenVersion = V9" stores RenVersion → "V9".
                    settings[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
        }

        public static void FrameWorkEnd()
        {
            settings.Clear();
            logins.Clear();
        }

        /// <summary>
        /// A name the file did not set yields null, because Hashtable's indexer returns null for a
        /// missing key.
        /// </summary>
        private static String get(String name)
        {
            return (String)settings[name];
        }

        public static String getRenVersion() { return get("RenVersion"); }
        public static String getAdsUrl() { return get("AdsUrl"); }
        public static String getselfAlbumsURL() { return get("selfAlbumsURL"); }
        public static String getfriendAlbumsURL() { return get("friendAlbumsURL"); }
        public static String getpublicAlbumsURL() { return get("publicAlbumsURL"); }
        public static String getAlbumsCountRE() { return get("AlbumsCountRE"); }
        public static String getpublicFriendAlbumsCountRE() { return get("publicFriendAlbumsCountRE"); }
        public static String getselfAlbumsRegex() { return get("selfAlbumsRegex"); }
        public static String getfriendAlbumsRegex() { return get("friendAlbumsRegex"); }
        public static String getpublicAlbumsRegex() { return get("publicAlbumsRegex"); }
        public static String getshareAlbumNameRegex() { return get("shareAlbumNameRegex"); }
        public static String getshareAlbumCountRegex() { return get("shareAlbumCountRegex"); }
        public static String getselfPhotoRegex() { return get("selfPhotoRegex"); }
        public static String getfriendPhotoRegex() { return get("friendPhotoRegex"); }
        public static String getpublicPhotoRegex() { return get("publicPhotoRegex"); }
        public static String getsharePhotoRegex() { return get("sharePhotoRegex"); }
        public static String getlargeurlPhotoURLRegex() { return get("largeurlPhotoURLRegex"); }

        /// <summary>
        /// 登陆人人网，返回网站在Cookie id中给出的人人ID，失败时为-1
        /// </summary>
        public static int getID(String email, String pwd)
        {
            try
            {
                CookieContainer cookies = new CookieContainer();
                // If LoginURL is unset, Create receives null and throws, and the catch below turns
                // that into -1.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(get("LoginURL"));
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // After the call this container is the only record of the session; it is what gets
                // stored in logins.
                request.CookieContainer = cookies;
                byte[] data = Encoding.UTF8.GetBytes("email=" + HttpUtility.UrlEncode(email) + "&password=" + HttpUtility.UrlEncode(pwd));
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                // Only the cookies set by the response matter, so the body is never read. A
                // non-success HTTP status makes GetResponse throw WebException, which also ends in
                // -1.
                request.GetResponse().Close();

                // Looks the cookie up by name for the login URL; a response that sets no id cookie
                // counts as a failed login.
                Cookie id = cookies.GetCookies(request.RequestUri)["id"];
                if (id == null)
                {
                    return -1;
                }
                // A non-numeric id throws FormatException into the catch, so a container is stored
                // only when the id parses.
                int number = Int32.Parse(id.Value);
                // The key is the cookie's string, not the parsed int, so getCookies must be given
                // the same text, for example "200001".
                logins[id.Value] = cookies;
                return number;
            }
            catch (Exception)
            {
                // Every failure (network error, HTTP error status, missing setting or unparsable
                // id) collapses to -1 with no detail kept.
                return -1;
            }
        }

        /// <summary>
        /// 该ID登陆得到的Cookie，每行一个，Tab分隔：域，TRUE，路径，FALSE，过期时间(Ticks，会话Cookie为0)，名称，值
        /// </summary>
        public static String getCookies(String ID)
        {
            StringBuilder lines = new StringBuilder();
            // An ID that no successful getID stored gives null from the table, and the call on it
            // throws NullReferenceException. Cookies are filtered by the login URL, so cookies
            // scoped to other hosts or paths are left out.
            foreach (Cookie c in ((CookieContainer)logins[ID]).GetCookies(new Uri(get("LoginURL"))))
            {
                // The columns follow the Netscape cookies.txt layout but give DateTime ticks where
                // that layout uses Unix seconds. Each line ends in "\n" whatever the platform.
                lines.Append(c.Domain + "\tTRUE\t" + c.Path + "\tFALSE\t" + c.Expires.Ticks + "\t" + c.Name + "\t" + c.Value + "\n");
            }
            return lines.ToString();
        }
    }
}
