using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Theodorus
{
    /// <summary>
    /// Forces every validation rule on the bindings in a visual tree to run, marking failures as
    /// invalid.
    /// </summary>
    public static class ValidationExtensions
    {
        /// <summary>
        /// Returns false if any rule on this element or any visual descendant fails. Every rule is
        /// still checked, so every failing binding gets marked.
        /// </summary>
        public static bool ValidateAllBindings(this DependencyObject parent)
        {
            bool result = true;

            // Only locally set values are enumerated, and bindings are stored there.
            var children = parent.GetLocalValueEnumerator();
            while (children.MoveNext())
            {
                var child = children.Current;
                if (BindingOperations.IsDataBound(parent, child.Property))
                {
                    var bindingExpression = BindingOperations.GetBinding(parent, child.Property);

                    if (bindingExpression != null)
                    {
                        foreach (ValidationRule rule in bindingExpression.ValidationRules)
                        {
                            // The current property value is passed, not the source value, and a
                            // null culture is given to each rule.
                            var validationResult = rule.Validate(parent.GetValue(child.Property), null);

                            if (!validationResult.IsValid)
                            {
                                BindingExpression be = BindingOperations.GetBindingExpression(parent, child.Property);
                                if (be != null)
                                {
                                    Validation.MarkInvalid(be, new ValidationError(rule, be, validationResult.ErrorContent, null));

                                    result = false;
                                }
                            }
                        }
                    }
                }
            }

            // The child count is reread on each pass. The recursion goes depth-first through the
            // visual tree, not the logical tree.
            for (int i = 0; i != VisualTreeHelper.GetChildrenCount(parent); ++i)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (!child.ValidateAllBindings())
                {
                    result = false;
                }
            }

            return result;
        }
    }
}
