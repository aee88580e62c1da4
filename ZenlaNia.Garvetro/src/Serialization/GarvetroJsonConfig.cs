using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Breeze.ContextProvider;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Persistence;

namespace ZenlaNia.Garvetro.Serialization
{
	/// <summary>
	/// The JSON form of entities with their change state (cloud sync, offline change map): each entity an object with
	/// its Id, its stored columns and an "entityAspect" with "entityTypeName" ("Reference:#ZenlaNia.Garvetro"),
	/// "entityState" (from the change map that <see cref="PersistenceManager.SaveMapExtractor"/> hands out, else the
	/// project's) and "originalValuesMap" (the changed properties). Read back (a cloud project's changeset diff), an
	/// object becomes a new, unbound entity of the project with its columns' values (a column of an entity it points at
	/// may be named without its "ID": "Reference", "LocationId").
	/// </summary>
	public static class GarvetroJsonConfig
	{
		/// <param name="project">The project that read entities belong to; null: entities written or read without one (a Word document's placeholders).</param>
		/// <param name="findEntity">Finds the entities that read entities point at; null: the project's entities.</param>
		public static void Configure(JsonSerializerSettings settings, GarvetroSerializationContextType contextType, StreamingContextStates states, GarvetroEntityCloneOption cloneOption, Project project = null, Func<Guid, GarvetroEntity> findEntity = null)
		{
			settings.Context = new StreamingContext(states, contextType);
			settings.Converters.Add(new EntityConverter(project, cloneOption, findEntity ?? (id => project?.FindId(id) as GarvetroEntity ?? project?.AllCategories.FindId(id))));
			settings.Converters.Add(new JsonGarvetroPropertyDescriptorConverter());
		}

		sealed class EntityConverter : JsonConverter
		{
			readonly Project _project;
			readonly GarvetroEntityCloneOption _cloneOption;
			readonly Func<Guid, GarvetroEntity> _findEntity;

			public EntityConverter(Project project, GarvetroEntityCloneOption cloneOption, Func<Guid, GarvetroEntity> findEntity)
			{
				_project = project;
				_cloneOption = cloneOption;
				_findEntity = findEntity;
			}

			public override bool CanConvert(Type objectType) => typeof(GarvetroEntity).IsAssignableFrom(objectType);

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null) return null;
				var json = JObject.Load(reader);
				var entityTable = EntityTable.ForTable(objectType.Name) ?? throw new NotSupportedException("No table holds " + objectType.Name + ".");
				var id = Guid.Parse(json["Id"].ToString());
				var entity = entityTable.Create(_project, _cloneOption == GarvetroEntityCloneOption.RetainOriginalId ? id : Guid.NewGuid());
				foreach (var property in json.Properties().Where(property => property.Name != "Id" && property.Name != "entityAspect" && !property.Name.StartsWith("$", StringComparison.Ordinal)))
				{
					if (TrySetDesktopCloudDataMember(entity, property)) continue;
					var column = entityTable.GetWritableColumns(new[] { property.Name, property.Name + "ID", property.Name.EndsWith("Id", StringComparison.Ordinal) ? property.Name.Substring(0, property.Name.Length - 2) + "ID" : null }.Where(name => name != null)).FirstOrDefault();
					if (column == null) continue;
					var value = property.Value is JValue jValue ? jValue.Value : property.Value.ToString(Formatting.None);
					entityTable.SetColumnValue(entity, column, value, _findEntity);
				}
				return entity;
			}

			/// <summary>
			/// Sets the entity's member that the desktop cloud format names so (<see cref="DesktopCloudDataMemberAttribute"/>: its
			/// Name, else the member's name without "DataContract"); false if the entity has none that can be set.
			/// </summary>
			static bool TrySetDesktopCloudDataMember(GarvetroEntity entity, JProperty property)
			{
				for (var type = entity.GetType(); type != null && type != typeof(object); type = type.BaseType)
				{
					foreach (var member in type.GetMembers(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
					{
						var attribute = (DesktopCloudDataMemberAttribute)Attribute.GetCustomAttribute(member, typeof(DesktopCloudDataMemberAttribute));
						if (attribute == null || (attribute.Name ?? (member.Name.StartsWith("DataContract", StringComparison.Ordinal) ? member.Name.Substring("DataContract".Length) : member.Name)) != property.Name) continue;

						switch (member)
						{
							case System.Reflection.PropertyInfo propertyInfo when propertyInfo.CanWrite:
								propertyInfo.SetValue(entity, property.Value.Type == JTokenType.Null ? null : property.Value.ToObject(propertyInfo.PropertyType));
								return true;
							case System.Reflection.FieldInfo fieldInfo:
								fieldInfo.SetValue(entity, property.Value.Type == JTokenType.Null ? null : property.Value.ToObject(fieldInfo.FieldType));
								return true;
						}
					}
				}
				return false;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				var entity = (GarvetroEntity)value;
				var changeMap = _project?.PersistenceManager.SaveMapExtractor?.Invoke();
				var change = changeMap != null && changeMap.TryGetValue(entity, out var mapped) ? mapped : null;
				var state = change?.EntityState ?? _project?.PersistenceManager.GetEntityState(entity) ?? EntityState.Unchanged;

				var json = new JObject { ["Id"] = entity.Id };
				var entityTable = EntityTable.ForEntity(entity);
				if (entityTable != null)
				{
					foreach (var column in ProjectToXml.GetColumns(entityTable))
						if (column.FieldName != "ID" && entityTable.TryGetColumnValue(entity, column.FieldName, out var columnValue))
							json[column.FieldName] = columnValue == null || columnValue == DBNull.Value ? JValue.CreateNull() : JToken.FromObject(columnValue);
				}
				var originalValues = new JObject();
				if (change != null) foreach (var pair in change.OriginalValuesMap) originalValues[pair.Key] = pair.Value == null ? JValue.CreateNull() : JToken.FromObject(pair.Value);
				json["entityAspect"] = new JObject
				{
					["entityTypeName"] = entity.GetType().Name + ":#" + entity.GetType().Namespace,
					["entityState"] = state.ToString(),
					["originalValuesMap"] = originalValues
				};
				json.WriteTo(writer);
			}
		}
	}

	public static class ChangeMapJsonExtensions
	{
		/// <summary>
		/// The change map written as JSON (<see cref="GarvetroJsonConfig"/>, under "entities") of the project: each
		/// entity found by its Id with its state and changed properties. A deleted entity that the project no longer
		/// holds stands in the map as a new, unbound entity of its type and Id.
		/// </summary>
		public static Dictionary<object, EntityChange> ParseChangeMap(this JObject json, Project project)
		{
			var changeMap = new Dictionary<object, EntityChange>();
			foreach (var token in json["entities"] ?? new JArray())
			{
				var type = GarvetroPropertyDescriptor.GetTypeFromJsonEntityTypeName(token["entityAspect"]["entityTypeName"].Value<string>());
				var state = token["entityAspect"]["entityState"].Value<string>().ParseEnum<EntityState>();
				var id = Guid.Parse(token["Id"].ToString());
				var entity = (object)project.FindId(id) ?? (state == EntityState.Deleted ? EntityTable.ForTable(type.Name)?.Create(project, id) : null);
				if (entity == null) continue;

				var change = new EntityChange(state);
				if (token["entityAspect"]["originalValuesMap"] is JObject originalValues)
					foreach (var property in originalValues.Properties()) change.OriginalValuesMap[property.Name] = (property.Value as JValue)?.Value;
				changeMap[entity] = change;
			}
			return changeMap;
		}
	}
}
