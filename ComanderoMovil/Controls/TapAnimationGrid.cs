/*
 * Makes a grid act as a tappable control. The constructor adds one tap recognizer, and on each tap
 * it runs the bound Command with CommandParameter, but only when the command allows it.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ComanderoMovil.Controls
{
    /// <summary>
    /// Grid that runs Command with CommandParameter when tapped; Tapped tells it has been tapped.
    /// </summary>
    public class TapAnimationGrid : Grid
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapAnimationGrid));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapAnimationGrid));
        /// <summary>
        /// Starts as false; nothing in this class changes it on a tap.
        /// </summary>
        public static readonly BindableProperty TappedProperty = BindableProperty.Create(nameof(Tapped), typeof(bool), typeof(TapAnimationGrid), false);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public bool Tapped
        {
            get { return (bool)GetValue(TappedProperty); }
            set { SetValue(TappedProperty, value); }
        }

        public TapAnimationGrid()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // With no Command bound, or with CanExecute false, a tap does nothing. CanExecute
                // and Execute get the same parameter.
                if (Command != null && Command.CanExecute(CommandParameter))
                {
                    Command.Execute(CommandParameter);
                }
            };
            GestureRecognizers.Add(tap);
        }
    }
}
