using System;
using System.ComponentModel;
using System.Windows.Input;

namespace KeyLibrary
{
    /// <summary>
    /// This class allows delegating the commanding logic to methods passed as parameters,
    /// and enables a View to bind commands to objects that are not part of the element tree.
    /// </summary>
    class DelegateCommand : ICommand
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public DelegateCommand(Action<object> executeDelegate)
        {
            if (executeDelegate == null)
            {
                throw new ArgumentNullException("executeDelegate");
            }

            this.executeDelegate = executeDelegate;
            // With this predicate CanExecute is always true, and CanExecuteChanged is never
            // raised, because no context is subscribed.
            this.canExecuteDelegate = canAlwaysExecute;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DelegateCommand(Action<object> executeDelegate, Predicate<object> canExecuteDelegate, INotifyPropertyChanged canExecuteContext)
        {
            if (executeDelegate == null)
            {
                throw new ArgumentNullException("executeDelegate");
            }

            if (canExecuteDelegate == null)
            {
                throw new ArgumentNullException("canExecuteDelegate");
            }
            
            if (canExecuteContext == null)
            {
                throw new ArgumentNullException("canExecuteContext");
            }

            this.executeDelegate = executeDelegate;
            this.canExecuteDelegate = canExecuteDelegate;

            // Any property change on the context raises CanExecuteChanged, whatever the property
            // name. The subscription keeps this command reachable for as long as the context
            // lives.
            canExecuteContext.PropertyChanged += triggerCanExecute;
        }

        #endregion

        #region ICommand Implementation

        /// <summary>
        /// Implements ICommand.CanExecuteChanged
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Implements ICommand.CanExecute
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return this.canExecuteDelegate(parameter);
        }

        /// <summary>
        /// Implements ICommand.Execute
        /// </summary>
        public void Execute(object parameter)
        {
            // Execute does not consult CanExecute; callers that need the guard must check it
            // first.
            this.executeDelegate(parameter);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Triggers the <see cref="CanExecuteChanged"/> event.
        /// </summary>
        private void triggerCanExecute(object sender, PropertyChangedEventArgs args)
        {
            // With no subscribers the null-conditional call does nothing.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        private bool canAlwaysExecute(object param)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// The execution logic.
        /// </summary>
        private readonly Action<object> executeDelegate;

        /// <summary>
        /// The can-it-be-executed logic.
        /// </summary>
        private readonly Predicate<object> canExecuteDelegate;
    }
}
