/*
 * Adapts caller-supplied delegates to WPF's ICommand, so a view model can bind an action and an
 * optional enablement test to a control.
 */
using System;
using System.Windows.Input;

namespace Commun
{
    public class CmdDelegate : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public Action<object> DoExecute 
        {
            get;
            private set;
        }

        /// <summary>
        /// Public and writable after construction; when it is null, CanExecute reports true for
        /// every parameter.
        /// </summary>
        public Func<object, bool> DoCanExecute;


        public CmdDelegate(Action<object> ExecuteAction)
            : this(ExecuteAction, null)
        {
        }

        public CmdDelegate(Action<object> ExecuteAction, Func<object, bool> CanExecute)
        {
            this.DoExecute = ExecuteAction;
            this.DoCanExecute = CanExecute;
        }

        public void Execute(object parameter)
        {
            this.DoExecute(parameter);
        }

        public bool CanExecute(object parameter)
        {
            bool result = true;

            if (DoCanExecute != null)
                result = this.DoCanExecute(parameter);

            return result;
        }

        public void RaiseCanExecuteChanged()
        {
            // Copying the handler first means a subscriber removed on another thread between the
            // null test and the call cannot cause a null invocation; raising the event makes bound
            // controls query CanExecute again.
            EventHandler handler = this.CanExecuteChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
    }
}
