/*
 * Forces validation across an element and its visual descendants. For each locally set, data-bound
 * property, it runs every rule on the binding against the current value and marks the binding
 * invalid when a rule fails. It then recurses into the visual children and returns true only if no
 * rule failed anywhere in the subtree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Theodorus
{
    public static class ValidationExtensions
    {
        public static bool ValidateAllBindings(this DependencyObject parent)
        {
            bool result = true;

            // Only locally set values are listed, so bindings applied through styles or templates
            // are not visited here.
            var localValues = parent.GetLocalValueEnumerator();
            while (localValues.MoveNext())
            {
                var localValue = localValues.Current;
                if (BindingOperations.IsDataBound(parent, localValue.Property))
                {
                    var binding = BindingOperations.GetBinding(parent, localValue.Property);

                    // GetBinding gives null for a MultiBinding or PriorityBinding, so those are
                    // skipped.
                    if (binding != null)
                    {
                        foreach (ValidationRule rule in binding.ValidationRules)
                        {
                            // Each rule gets the target property's current value and a null
                            // culture.
                            var validationResult = rule.Validate(parent.GetValue(localValue.Property), null);

                            if (!validationResult.IsValid)
                            {
                                BindingExpression bindingExpression = BindingOperations.GetBindingExpression(parent, localValue.Property);
                                if (bindingExpression != null)
                                {
                                    // MarkInvalid shows the error on the element the way a failed
                                    // update would. Once result is false, a later rule that passes
                                    // does not reset it.
                                    Validation.MarkInvalid(bindingExpression, new ValidationError(rule, bindingExpression, validationResult.ErrorContent, null));

                                    result = false;
                                }
                            }
                        }
                    }
                }
            }

            // Children are checked even after a failure, so every invalid field in the tree is
            // marked, not only the first one found.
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
