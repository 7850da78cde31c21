/*
 * Runs a callback on the thread that owns a Windows Forms control. On that thread it runs at once;
 * from any other thread it is queued with BeginInvoke, and Dispatch returns without waiting.
 */
namespace App.Base
{
	using System.Windows.Forms;

    /// <summary>
    /// Добавление поддержки переключения потока для компонента
    /// </summary>
	class DispatcherAdapter : App.Events.IDispatcher
    {
        private readonly Control control;

        public DispatcherAdapter(Control owner)
        {
            control = owner;
        }

        public void Dispatch(App.Events.ActionCallback callback)
        {
            if (control.InvokeRequired)
            {
                control.BeginInvoke(callback);
            }
            else
            {
                callback();
            }
        }
    }
}
