/*
 * Finds elements of a given type anywhere below a root in the visual tree and disposes every
 * SharpMap host among them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SharpMap.UI.WPF;

namespace Peltezo.Naturdata.Client.Helpers
{
    public class XamlHelper
    {
        public static void DisposeSharpMaps(DependencyObject rootView)
        {
            // ToList collects all hosts before the first Dispose, so the lazy tree walk is
            // finished before disposing can change the tree.
            foreach (var m in FindVisualChildren<SharpMapHost>(rootView).ToList())
                m.Dispose();
        }

        /// <summary>
        /// Depth-first and lazy: each match is yielded and then searched as well, so nested matches
        /// are found too; a null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
    }
}
