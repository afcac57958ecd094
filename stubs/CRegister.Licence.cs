// Stand-in for the maker's registration (licence) server, which is not part of this program.
// It grants no licence: every copy is the free tier, and nothing here can change that.
using System;
using System.Windows.Forms;

namespace PrineTra
{
    internal static partial class CRegister
    {
        /// <summary>
        /// 0 为免费版本
        /// </summary>
        public static int getuserType()
        {
            return 0;
        }

        public static int getLienceID()
        {
            return 0;
        }

        /// <summary>
        /// 没有许可证就没有绑定的账号，免费版本接受任何账号
        /// </summary>
        public static int isRegistUser(String id)
        {
            return 0;
        }

        public static void refuse()
        {
            MessageBox.Show("注册服务器拒绝了该账号，本程序没有获得授权。");
        }
    }
}
