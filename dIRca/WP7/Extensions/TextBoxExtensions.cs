/*
 * Extension that pushes a TextBox's current text to its bound source at once, instead of waiting
 * for the binding's own update trigger.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace dIRca.WP7.Extensions {
    public static class TextBoxExtensions {
        public static void ForceBinding(this TextBox textBox) {
            BindingExpression bindingExp = textBox.GetBindingExpression(TextBox.TextProperty);
            // A TextBox whose Text has no binding is left untouched.
            if(bindingExp != null) {
                bindingExp.UpdateSource();
            }

        }
    }
}
