/*
 * Extension helpers: a call-syntax form of string.IsNullOrWhiteSpace, and a search up the element
 * tree for the nearest ancestor of a given type.
 */
using System.Windows;
using System.Windows.Media;

namespace ZalteTia.Common
{
    /// <summary>
    /// 扩展方法
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// 与 string.IsNullOrWhiteSpace 相同，可写成 text.IsNullOrWhiteSpace()
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// 沿父元素向上查找第一个 T 类型的元素，找不到返回 null
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            // The search starts at the parent, so an element that is itself a T is not returned.
            DependencyObject parent = getParent(element);
            while (parent != null && !(parent is T))
            {
                parent = getParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// Choosing the tree per step lets the walk move between visual and logical parents as the
        /// kind of element changes.
        /// </summary>
        private static DependencyObject getParent(DependencyObject element)
        {
            // 可视树只包含 Visual，其余元素（如 Run）按逻辑树找父元素
            if (element is Visual)
            {
                return VisualTreeHelper.GetParent(element);
            }
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
