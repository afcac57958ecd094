/*
 * Reports whether this copy is registered: true for any user type other than zero.
 */
namespace PrineTra
{
    internal static class Configuration
    {
        /// <summary>
        /// 只有已授权的版本才是注册版本
        /// </summary>
        public static bool IsRegVersion
        {
            get { return CRegister.getuserType() != 0; }
        }
    }
}
