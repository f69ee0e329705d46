/*
 * Hooks a window's Closing event so that each close attempt first runs the bound ExitCommand, if
 * any, and then cancels the close when the window's data context is a MainViewModel whose CanClose
 * is false. The command runs before CanClose is read, so a command that changes CanClose decides
 * the outcome.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Input;

namespace ZalteTia.Behaviors
{
    public class MainWindowCloseBehavior : Behavior<Window>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AttachClosingHandler();
        }

        public void AttachClosingHandler()
        {
            this.AssociatedObject.Closing += AssociatedObject_Closing;
        }

        public static readonly DependencyProperty ExitCommandProperty =
            DependencyProperty.Register("ExitCommand",
            typeof(ICommand),
            typeof(MainWindowCloseBehavior), new PropertyMetadata(null));

        public ICommand ExitCommand
        {
            get { return (ICommand)GetValue(ExitCommandProperty); }
            set { SetValue(ExitCommandProperty, value); }
        }


        private void AssociatedObject_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ExitCommand != null)
            {
                ExitCommand.Execute(null);
            }

            if (this.AssociatedObject.DataContext is ViewModel.MainViewModel context)
            {
                // Only a MainViewModel data context can veto; any other context lets the close go
                // ahead.
                e.Cancel = !context.CanClose;
            }
        }
    }
}
