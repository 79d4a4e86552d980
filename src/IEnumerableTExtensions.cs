using System.Collections.Generic;
using System.Linq;

namespace VelviNix
{
    /// <summary>
    /// IEnumerable扩展方法
    /// </summary>
    public static class IEnumerableTExtensions
    {
        /// <summary>
        /// 字符串连接
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="target">目标</param>
        /// <param name="connector">连接符</param>
        /// <returns></returns>
        public static string JoinString<T>(this IEnumerable<T> target, string connector = "")
        {
            // Each element is written with ToString, and null elements become empty strings. A
            // null target makes string.Join throw.
            return string.Join(connector, target);
        }

        /// <summary>
        /// 指示序列是否不为Null或是为空
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">目标序列</param>
        /// <returns></returns>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> value)
        {
            // A null sequence counts as empty. Any() reads at most one element.
            return value == null || !value.Any();
        }
    }
}
