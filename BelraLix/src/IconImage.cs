using System;

namespace BelraLix
{
    /// <summary>
    /// image对象
    /// </summary>
    public class IconImage
    {
        /// <summary>
        /// 图片名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 图片大小
        /// </summary>
        public double Size { get; set; }
        /// <summary>
        /// 图片存储路径
        /// </summary>
        public string Uri { get; set; }
        /// <summary>
        /// 图片存储路径
        /// </summary>
        public string RelationUri { get; set; }
        /// <summary>
        /// 图片格式
        /// </summary>
        public string Format { get; set; }
    }
}
