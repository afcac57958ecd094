/*
 * Small file helpers: writing page text to a file, remembering one login email in cache.txt beside
 * the executable, and appending a timestamped success or failure line per photo to log.txt inside
 * an album folder.
 */
using System;
using System.IO;

namespace PrineTra
{
    internal static class FileUtil
    {
        /// <summary>
        /// Resolved once against the executable's directory, so the current working directory has
        /// no effect.
        /// </summary>
        private static String cacheFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache.txt");

        /// <summary>
        /// 把页面内容写入工作目录下的文件，请求失败时内容为null
        /// </summary>
        public static void writeFileContent(String file, String content)
        {
            // An existing file is overwritten, not appended to.
            File.WriteAllText(file, content);
        }

        /// <summary>
        /// 记住的账号，没有时为""
        /// </summary>
        public static String getRememberUser()
        {
            if (!File.Exists(cacheFile))
            {
                return "";
            }
            // Trim removes a trailing newline or spaces that a hand-edited file may carry.
            return File.ReadAllText(cacheFile).Trim();
        }

        public static void setRememberUser(String email)
        {
            File.WriteAllText(cacheFile, email);
        }

        /// <summary>
        /// 在相册目录的日志中记下每张照片的下载结果
        /// </summary>
        public static void Logs(String albumDir, String imgURL, bool ok)
        {
            String line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + (ok ? "成功" : "失败") + "\t" + imgURL + Environment.NewLine;
            // The album folder must already exist.
            File.AppendAllText(albumDir + @"\" + "log.txt", line);
        }
    }
}
