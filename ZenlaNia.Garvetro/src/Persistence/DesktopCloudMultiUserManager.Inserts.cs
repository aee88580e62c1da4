/*
 * Reconciles inserts received as JSON with the entities that the change map holds as Added,
 * matching them by id. For each match it builds a property list from the JSON, adds a null entry
 * for each settable property the JSON lacks, and asks the callback which properties it will
 * update. If any are flagged, the change becomes Modified and those properties are recorded in
 * OriginalValuesMap; otherwise the entity is removed from the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Breeze.ContextProvider;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenlaNia.Garvetro.Metadata;
// using ZenlaNia.Garvetro.Shell; (part 001; nothing of it is used here)

namespace ZenlaNia.Garvetro.Persistence
{
  internal partial class DesktopCloudMultiUserManager : DesktopMultiUserManager
  {
    private void HandleInserts<T>(
      IDictionary<object, EntityChange> map,
      string name,
      IEnumerable<(Guid, JToken)> insertsJson,
      Func<string, GarvetroPropertyDescriptor<T>> propertyDescriptorExtractor,
      Func<T, List<PropertyValuePair<T>>, IEnumerable<(PropertyValuePair<T>, bool)>> willUpdateMultiUserChanges) where T : GarvetroEntity
    {
      // This is an inner join on the Guid, so a JSON insert with no Added entity in the map is
      // skipped, and so is an Added entity with no JSON insert.
      var inserts =
        insertsJson
          .Join(ChangeMapUtility.OfKeyType<T>(map, EntityState.Added), insert => insert.Item1, pair => pair.Entity.Id, (insert, pair) => (pair: pair, insert: insert));

      // ToList runs the join before the loop starts removing entries from the map.
      foreach (var insert in inserts.ToList())
      {
        if (propertyDescriptorExtractor != null || willUpdateMultiUserChanges != null)
        {
          var properties = new List<PropertyValuePair<T>>();

          // EntityLink uses its own descriptor lookup and update handler, and OfType keeps only
          // the results that are PropertyValuePair<T>.
          if (typeof(T) == typeof(EntityLink))
          {
            var entityLinkProperties = GetPropertyValues<EntityLink>(insert.insert.Item2, EntityLinkPropertyDescriptor.TryGetPropertyDescriptor, HandleEntityLinkUpdates);

            properties.AddRange(entityLinkProperties.OfType<PropertyValuePair<T>>());
          }
          else
          {
            properties = GetPropertyValues<T>(insert.insert.Item2, propertyDescriptorExtractor, null);
          }

          // Find the child elements that were missed during deserialization, e.g. special case for empty long-text property list elements
          var missingChildProperties =
            (from propertyDescriptor in GarvetroPropertyDescriptor.GetPropertyDescriptors(typeof(T)).Cast<GarvetroPropertyDescriptor<T>>()
             join child in insert.insert.Item2.Children().Cast<JProperty>()
               on propertyDescriptor.PropertyEnum.ToString() equals child.Name into j
             from child in j.DefaultIfEmpty()
             where child == null && propertyDescriptor.CanSetValue
             select propertyDescriptor);

          foreach (var propertyDescriptor in missingChildProperties)
          {
            properties.Add(new PropertyValuePair<T>(propertyDescriptor, null));
          }

          // Only the names of properties whose flag the callback returned as true are kept.
          var propertiesToFlush = willUpdateMultiUserChanges(insert.pair.Entity, properties).Where(item => item.Item2).Select(item => item.Item1.Property.ToString());

          if (propertiesToFlush.Any())
          {
            // Each flagged property gets a null original value.
            insert.pair.EntityChange.EntityState = EntityState.Modified;

            foreach (var property in propertiesToFlush)
            {
              insert.pair.EntityChange.OriginalValuesMap[property] = null;
            }
          }
          else
          {
            // When no property is flagged, the matched entity is removed from the map.
            map.Remove(insert.pair.Entity);
          }
        }
        else
        {
          // When both callbacks are null, every matched insert is removed from the map.
          map.Remove(insert.pair.Entity);
        }
      }
    }
  }
}
