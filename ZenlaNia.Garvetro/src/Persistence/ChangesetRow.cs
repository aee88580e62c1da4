/*
 * Holds one pending change to a single entity: its name, id, database operation and updated
 * property descriptors, with the property list created on first read.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZenlaNia.Garvetro.Metadata;

#nullable disable

namespace ZenlaNia.Garvetro.Persistence
{
    class ChangesetRow
    {
        public string EntityName { get; set; }
        public Guid Id { get; set; }
        public DbOperation Operation { get; set; }
        public List<IGarvetroPropertyDescriptorInternal> UpdatedProperties
        {
            // EnsureInitialized creates an empty list when the field is null. Callers can add to
            // UpdatedProperties without a null check, even after a setter assigned null.
            get => LazyInitializer.EnsureInitialized(ref _updatedProperties);
            set => _updatedProperties = value;
        }
        private System.Collections.Generic.List<IGarvetroPropertyDescriptorInternal> _updatedProperties;
    }
}
