/*
 * Wraps any item with bindable selection, enabled and long-name state, and each setter raises
 * change notification through SetPropertyChanged. ToSelectableList turns a sequence into a list of
 * such wrappers.
 */
using System.Collections.Generic;
using System.Linq;
using Evnenor.MobileCore;

namespace Evnenor.Ehsip.Models
{
    public class SelectableEntity<T> : BaseNotifyPropertyChanged
    {
        T _entity;
        bool _isSelected;
        bool _isEnabled;
        string _longName;

        public SelectableEntity()
        {
            _entity = default(T);
            _isSelected = default(bool);    //False
            // New wrappers start enabled, unselected and with no long name, and the constructor
            // that takes an entity keeps these defaults.
            _isEnabled = true;
            _longName = default(string);    //Null
        }

        public SelectableEntity(T entity) : this()
        {
            _entity = entity;
        }

        public T Entity
        {
            get { return _entity; }
            set { SetPropertyChanged(ref _entity, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetPropertyChanged(ref _isSelected, value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetPropertyChanged(ref _isEnabled, value); }
        }

        public string LongName
        {
            get { return _longName; }
            set { SetPropertyChanged(ref _longName, value); }
        }
    }

    public static class SelectableEntityExtensions
    {
        /// <summary>
        /// Throws ArgumentNullException for a null sequence. Otherwise it builds one new unselected
        /// wrapper per item, in order, evaluated at once, so an empty sequence gives an empty list.
        /// </summary>
        public static List<SelectableEntity<T>> ToSelectableList<T>(this IEnumerable<T> items)
        {
            if(items is null)
            {
                throw new System.ArgumentNullException(nameof(items));
            }

            return items
                .Select(x => new SelectableEntity<T>
                {
                    Entity = x,
                    IsSelected = false
                })
                .ToList();
        }
    }
}
