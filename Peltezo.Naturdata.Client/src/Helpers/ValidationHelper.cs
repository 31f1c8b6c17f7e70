/*
 * Walks a visual tree and runs every validation rule of every binding on each element against that
 * element's current property value. Failing bindings are marked invalid so WPF shows their error
 * state, and the method returns whether all rules passed.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Controls;

namespace Peltezo.Naturdata.Client.Helpers
{
    public static class ValidationHelper
    {
        /// <summary>
        /// Only local values are enumerated, which is where bindings are held; each rule sees the
        /// target property's value rather than the source's, and receives null as its culture.
        /// </summary>
        public static bool IsValid(DependencyObject parent)
        {
            // Validate all the bindings on the parent
            bool valid = true;
            var localValueEnumerator = parent.GetLocalValueEnumerator();
            while (localValueEnumerator.MoveNext())
            {
                var property = localValueEnumerator.Current;
                if (BindingOperations.IsDataBound(parent, property.Property))
                {
                    var binding = BindingOperations.GetBinding(parent, property.Property);
                    if (binding == null)
                        continue;

                    foreach (var rule in binding.ValidationRules)
                    {
                        var result = rule.Validate(parent.GetValue(property.Property), null);
                        if (!result.IsValid)
                        {
                            var expression = BindingOperations.GetBindingExpression(parent, property.Property);
                            if (expression != null) Validation.MarkInvalid(expression, new ValidationError(rule, expression, result.ErrorContent, null));
                            // A failure does not stop the loops, so every failing rule on every
                            // element is marked, not just the first.
                            valid = false;
                        }
                    }
                }
            }

            // Validate all the bindings on the children
            for (int i = 0; i != VisualTreeHelper.GetChildrenCount(parent); ++i)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Depth-first recursion; the child is always checked even after an earlier
                // failure, so errors deeper in the tree are marked too.
                if (!IsValid(child)) { valid = false; }
            }

            return valid;
        }
    }
}
