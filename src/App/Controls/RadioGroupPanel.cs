/*
 * A panel acts as a single-choice group over its child controls that implement ISelectableItem.
 * Reading Value returns the payload of the first selected child. Setting Value selects the first
 * child whose payload equals it. On the first Value access, handlers are attached to the children,
 * and from then on each selection change raises a Value notification.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace App.Controls
{
	internal class RadioGroupPanel : ImagePanel, IValueHolder, INotifyPropertyChanged
	{
		private bool handlersAttached;
		public event PropertyChangedEventHandler PropertyChanged;

		private void EnsureHandlersAttached()
		{
			// The flag limits attachment to one pass, so only children present at the first Value
			// access are watched.
			if (handlersAttached)
			{
				return;
			}
			foreach (object obj in this.Controls)
			{
				ISelectableItem item = obj as ISelectableItem;
				if (item != null)
				{
					item.IsSelectedChanged += this.OnItemIsSelectedChanged;
				}
			}
			handlersAttached = true;
		}

		private void OnItemIsSelectedChanged(object sender, EventArgs e)
		{
			this.RaisePropertyChanged("Value");
		}

		protected virtual void RaisePropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		[Obfuscation(Exclude = true)]
		public object Value
		{
			get
			{
				this.EnsureHandlersAttached();
				foreach (object obj in this.Controls)
				{
					ISelectableItem item = obj as ISelectableItem;
					if (item != null && item.IsSelected)
					{
						return item.Payload;
					}
				}
				return null;
			}
			set
			{
				this.EnsureHandlersAttached();
				foreach (object obj in this.Controls)
				{
					ISelectableItem item = obj as ISelectableItem;
					// A null value, or one that matches no payload, changes nothing. This loop
					// only sets the matched item and never clears the others.
					if (item != null && value != null && object.Equals(item.Payload, value))
					{
						item.IsSelected = true;
						break;
					}
				}
			}
		}
	}
}
