/*
 * Adds two-way Windows Forms data bindings whose control and source members are named by lambdas
 * instead of strings. When the source implements INotifyPropertyChanged, the control rereads the
 * value whenever that member is reported changed. Also declares the delegate used to draw over the
 * live view.
 */
namespace Mars.Common.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq.Expressions;
    using System.Windows.Forms;

    /// <summary>
    /// Draws over the picture of the live view.
    /// </summary>
    public delegate void DrawOverlay(Graphics g, Rectangle bounds);

    public static class BindingExtensions
    {
        /// <summary>
        /// Binds the control's member to the source's member, both ways.
        /// </summary>
        public static Binding AddBinding<TControl, TSource>(
            this TControl control,
            Expression<Func<TControl, object>> controlProperty,
            TSource source,
            Expression<Func<TSource, object>> sourceProperty)
            where TControl : Control
        {
            var sourceMember = MemberName(sourceProperty);
            // OnPropertyChanged writes the control's value to the source on each change, not only
            // on validation; formatting is off.
            var binding = control.DataBindings.Add(
                MemberName(controlProperty), source, sourceMember, false, DataSourceUpdateMode.OnPropertyChanged);

            // Mono's Binding does not follow INotifyPropertyChanged sources (e.g. settings).
            var notifying = source as INotifyPropertyChanged;
            if (notifying != null)
            {
                notifying.PropertyChanged += (s, e) =>
                    {
                        // Only notifications for the bound member cause a reread; other properties
                        // of the same source are ignored.
                        if (e.PropertyName == sourceMember)
                        {
                            binding.ReadValue();
                        }
                    };
            }

            return binding;
        }

        private static string MemberName(LambdaExpression expression)
        {
            var body = expression.Body;
            // A lambda that returns a value type as object wraps the member access in a Convert
            // node, which is stripped here.
            var convert = body as UnaryExpression;
            if (convert != null)
            {
                body = convert.Operand;
            }

            // Anything other than a member access, such as a method call, fails this cast.
            return ((MemberExpression)body).Member.Name;
        }
    }
}
