using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Common.Dialogs;

namespace App.Base
{
    /// <summary>
    /// <para>Класс <see cref="ViewFactory" /> отвечает за создание пользовательских интерфейсов, 
    /// связывая их с соответствующими «сопровождающими» классами.</para>
    /// <para>Этот класс, который играет роль фабрики и связывает представления с определёнными «сопровождающими» классами,
    /// - это  всего лишь один из способов реализации механизма UI.
    /// Если «сопровождающие» классы находятся в отдельном проекте, множество представлений
    /// могут использовать их повторно без каких-либо ограничений.</para>
    /// </summary>
    class ViewFactory : IPresenterFactory, IEnumerable<KeyValuePair<Type, PresenterCreator>>
    {
        /// <summary>
        /// Add together with IEnumerable lets the factory be filled with collection initializer
        /// syntax.
        /// </summary>
        [Obfuscation]
        public void Add(Type type, PresenterCreator creator)
        {
            // A later registration for the same type replaces the earlier one.
            if (creators.ContainsKey(type))
            {
                creators[type] = creator;
            }
            else
            {
                creators.Add(type, creator);
            }
        }

        /// <summary>
        /// The creator is chosen by the presenter's exact runtime type; base types and interfaces
        /// are not searched.
        /// </summary>
        public IPresenter CreatePresenter(object presenter)
        {
            if (presenter == null)
            {
                throw new ArgumentNullException("presenter");
            }

            // An unregistered type throws KeyNotFoundException from the dictionary lookup.
            PresenterCreator creator = creators[presenter.GetType()];
            return creator.Invoke(presenter);
        }

        /// <summary>
        /// Словарь, который связывает тип «сопровождающего» класса с функцией создания представления.
        /// </summary>
        private readonly Dictionary<Type, PresenterCreator> creators = new Dictionary<Type, PresenterCreator>();

        #region IEnumerable<…> Members

        public IEnumerator<KeyValuePair<Type, PresenterCreator>> GetEnumerator()
        {
            return creators.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return creators.GetEnumerator();
        }

        #endregion
    }
}
