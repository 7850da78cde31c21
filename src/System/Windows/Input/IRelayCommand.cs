using System;

namespace System.Windows.Input
{
    /// <summary>
    /// A command a control can be bound to: it runs, tells whether it can run, and says when that
    /// may have changed.
    /// </summary>
    internal interface IRelayCommand
    {
        event EventHandler CanExecuteChanged;

        bool CanExecute();

        void Execute();
    }

    /// <summary>
    /// Raises RequerySuggested whenever commands should re-read their can-execute state.
    /// </summary>
    internal interface IRequeryNotifier
    {
        event EventHandler RequerySuggested;
    }
}
