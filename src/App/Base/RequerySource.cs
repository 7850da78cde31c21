/*
 * Raises RequerySuggested every 100 ms from a Windows Forms timer, so handlers run on the UI
 * thread. Subscribers attach directly to the timer's Tick, and Dispose stops further ticks.
 */
using System;

namespace App.Base
{
	internal class RequerySource : System.Windows.Input.IRequeryNotifier, IDisposable
	{
		#region Объекты

		private System.Windows.Forms.Timer timer;

		#endregion
		
		#region Конструктор

		public RequerySource()
		{
			timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Enabled = true;
		}

		#endregion

		#region Реализация
		
		public void Dispose()
		{
			timer.Dispose();
		}

        #endregion

        #region Свойства

        public event EventHandler RequerySuggested
		{
			add
			{
				timer.Tick += value;
			}
			remove
			{
				timer.Tick -= value;
			}
		}

        #endregion
    }
}
