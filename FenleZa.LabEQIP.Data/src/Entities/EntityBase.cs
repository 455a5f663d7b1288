/*
 * Common base for mapped entities that gives them equality by Id and IDataErrorInfo. All
 * IDataErrorInfo queries go to one ValidationProcessor, which is shared by every instance of the
 * same entity type. That processor is built without an ItemsSource, so uniqueness rules reached
 * this way check the database.
 */
using System.ComponentModel;
using FenleZa.LabEQIP.Data.Validation;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    public abstract class EntityBase<TEntity> : CSObject<TEntity, int>, IDataErrorInfo where TEntity : EntityBase<TEntity>
    {
        protected static readonly ValidationProcessor<TEntity> ValidationProcessor = new ValidationProcessor<TEntity>();
        public abstract int Id { get; set; }

        public override bool Equals(object obj) {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Objects of different runtime types never compare equal, even when they share an Id.
            if (obj.GetType() != GetType()) return false;
            return Equals((EntityBase<TEntity>) obj);
        }

        protected bool Equals(EntityBase<TEntity> other) {
            return Id == other.Id;
        }

        public override int GetHashCode() {
            // The hash follows Id, so an entity whose Id changes while it sits in a hashed
            // collection can no longer be found there.
            return Id.GetHashCode();
        }

        public string this[string propertyName] { get { return ValidationProcessor.GetErrorsMessage((TEntity)this, propertyName); } }
        public string Error { get { return ValidationProcessor.GetErrorsMessage((TEntity)this, null); } }
        public bool IsValid { get { return ValidationProcessor.IsValid((TEntity)this); } }
    }
}
