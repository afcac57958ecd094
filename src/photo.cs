/*
 * A plain record of one photo: its large-image address and its local file name.
 */
using System;

namespace PrineTra
{
    /// <summary>
    /// 照片：大图地址，本地文件名
    /// </summary>
    internal class photo
    {
        public String url;
        public String name;
    }
}
