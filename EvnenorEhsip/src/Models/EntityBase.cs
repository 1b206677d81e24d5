/*
 * Base classes for models that have a typed Id, also exposed as an untyped Key, plus a timestamp
 * and change notification; NamedEntity fixes the Id to int and adds a name and description.
 */
using System;
using Evnenor.MobileCore;
using Newtonsoft.Json;

namespace Evnenor.Ehsip.Models
{
    public abstract class EntityBase<TId> : BaseNotifyPropertyChanged, IEntity
    {
        TId _id;

        protected EntityBase() : this(default(TId))
        {
        }

        protected virtual void OnInit()
        {

        }

        protected EntityBase(TId id)
        {
            // OnInit runs before _id is assigned, so overrides see Id at its default value.
            OnInit();
            _id = id;
        }

        public object Key
        {
            get { return _id; }
        }

        public TId Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public DateTime TimeStamp { get; set; }
    }

    public abstract class NamedEntity : EntityBase<int>
    {
        public string Name { get; set; }

		public string Description { get; set; }
    }
}
