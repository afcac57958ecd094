/*
 * Album visibility levels, each fixed to an explicit integer value.
 */
namespace PrineTra
{
   /// <summary>
   /// 权限，自己，好友，公开
   /// </summary>
   internal enum AlbumPrivacy
   {
      MySelf = 0,
      Friend = 1,
      Pub = 2,
      /// <summary>
      /// Share is the fourth level, with value 3.
      /// </summary>
      Share = 3
   }
}
