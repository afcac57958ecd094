/*
 * A plain record of one album: its page address, display name and photo count.
 */
using System;

namespace PrineTra
{
    /// <summary>
    /// 相册：地址，名称，照片数量
    /// </summary>
    internal class album
    {
        public String url;
        public String name;
        public int count;
    }
}
