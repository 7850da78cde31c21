using System;
using System.Collections.Generic;
using System.IO;

namespace Common.Dialogs
{
    /// <summary>
    /// How a dialog was closed.
    /// </summary>
    internal enum FileDialogResult
    {
        Accepted,
        Cancelled,
    }

    /// <summary>
    /// A view shown for a presenter: GetResult shows it modally, Reset closes it.
    /// </summary>
    internal interface IPresenter
    {
        FileDialogResult GetResult();

        void Reset();
    }

    /// <summary>
    /// Creates the view for a presenter object.
    /// </summary>
    internal interface IPresenterFactory
    {
        IPresenter CreatePresenter(object presenter);
    }

    /// <summary>
    /// Message boxes.
    /// </summary>
    internal interface IMessageDialog
    {
        void ShowInfo(string text, string caption);

        bool Confirm(string text, string caption);

        void ShowError(Exception error);

        void ShowWarning(string text);
    }

    /// <summary>
    /// One entry of a file dialog's filter: its name and its extension with the dot.
    /// </summary>
    internal class FileFilter
    {
        public FileFilter(string name, string ext)
        {
            Name = name;
            Ext = ext;
        }

        public string Name { get; private set; }

        public string Ext { get; private set; }
    }

    /// <summary>
    /// Asks the user for a file to open; null when cancelled.
    /// </summary>
    internal interface IOpenFileService
    {
        Stream OpenFile(IEnumerable<FileFilter> filters);
    }

    /// <summary>
    /// Asks the user for a file to save to; null when cancelled.
    /// </summary>
    internal interface ISaveFileService
    {
        Stream SaveFile(FileFilter filter, string fileName);
    }

    internal delegate void SimpleAction();

    /// <summary>
    /// A command made of an action and an optional can-execute test. Its change notice follows the
    /// requery source of the subscribing thread (a window timer ticks on the thread that made it),
    /// so bound controls re-read CanExecute while they are subscribed.
    /// </summary>
    internal class RelayCommand : System.Windows.Input.IRelayCommand
    {
        [ThreadStatic]
        private static System.Windows.Input.IRequeryNotifier requery;

        private readonly SimpleAction execute;

        private readonly Func<bool> canExecute;

        public RelayCommand(SimpleAction execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (requery == null)
                {
                    requery = new App.Base.RequerySource();
                }
                requery.RequerySuggested += value;
            }
            remove
            {
                if (requery != null)
                {
                    requery.RequerySuggested -= value;
                }
            }
        }

        public bool CanExecute()
        {
            return canExecute == null || canExecute();
        }

        public void Execute()
        {
            if (CanExecute())
            {
                execute();
            }
        }
    }

    /// <summary>
    /// The same command under the name the presenters use.
    /// </summary>
    internal class DelegateCommand : RelayCommand
    {
        public DelegateCommand(SimpleAction execute, Func<bool> canExecute)
            : base(execute, canExecute)
        {
        }
    }
}
