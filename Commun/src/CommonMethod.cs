/*
 * Holds two WPF helpers: a recursive visual-tree search and a UTF-8 round trip of a string.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Commun
{
    public static class CommonMethod
    {
        public static ChildItem FindVisualChild<ChildItem>(DependencyObject dpObject) where ChildItem : DependencyObject
        {
            if (dpObject == null)
                return null;

            // Depth-first: each child is tested before its own subtree is searched, so a match
            // deep inside child 0 wins over a direct match at child 1; a null start returns null.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dpObject); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(dpObject, i);

                if (child != null && child is ChildItem)
                {
                    return (ChildItem)child;
                }
                else
                {
                    ChildItem childOfChild = FindVisualChild<ChildItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        public static string GetUft8String(string Value)
        {
            // Encoding then decoding returns an equal string, except that unpaired surrogates come
            // back as U+FFFD; a null Value throws ArgumentNullException.
            Byte[] encodedBytes = System.Text.Encoding.UTF8.GetBytes(Value);
            return System.Text.Encoding.UTF8.GetString(encodedBytes);
        }
    }
}
