// Stand-in for the game host's API (TaleWorlds.SaveSystem, and the campaign save in TaleWorlds.CampaignSystem): written from the mod's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaleWorlds.SaveSystem;

namespace TaleWorlds.SaveSystem
{
    // Marks a field of a saveable class; the id names the field in save files.
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public partial class SaveableFieldAttribute : Attribute
    {
        public SaveableFieldAttribute(int localSaveId)
        {
            LocalSaveId = localSaveId;
        }

        public int LocalSaveId { get; private set; }
    }

    // A module's list of the classes and containers it saves. Class ids are the base id plus the
    // local id, and must be unique across all definers.
    public abstract partial class SaveableTypeDefiner
    {
        private readonly Dictionary<Type, int> _classDefinitions = new Dictionary<Type, int>();

        private readonly List<Type> _containerDefinitions = new List<Type>();

        private bool _defined;

        protected SaveableTypeDefiner(int saveBaseId)
        {
            SaveBaseId = saveBaseId;
        }

        public int SaveBaseId { get; private set; }

        public IReadOnlyDictionary<Type, int> ClassDefinitions
        {
            get
            {
                Define();
                return _classDefinitions;
            }
        }

        public IReadOnlyList<Type> ContainerDefinitions
        {
            get
            {
                Define();
                return _containerDefinitions;
            }
        }

        protected virtual void DefineClassTypes()
        {
        }

        protected virtual void DefineContainerDefinitions()
        {
        }

        protected void AddClassDefinition(Type type, int saveId)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            _classDefinitions[type] = SaveBaseId + saveId;
        }

        protected void ConstructContainerDefinition(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (!SaveableTypes.IsContainerType(type))
            {
                throw new SaveException($"{type} is not a container type.");
            }
            if (!_containerDefinitions.Contains(type))
            {
                _containerDefinitions.Add(type);
            }
        }

        private void Define()
        {
            if (_defined)
            {
                return;
            }
            _defined = true;
            DefineClassTypes();
            DefineContainerDefinitions();
        }
    }

    public partial class SaveException : Exception
    {
        public SaveException(string message) : base(message)
        {
        }
    }

    // What can be saved: basic values (numbers, bool, string, enums), the classes that a
    // SaveableTypeDefiner defines, and containers (lists, arrays, dictionaries) of those. A
    // container of anything but basic values must be defined too.
    public static partial class SaveableTypes
    {
        private static readonly Dictionary<Type, int> ClassIds = new Dictionary<Type, int>();

        private static readonly Dictionary<int, Type> ClassesById = new Dictionary<int, Type>();

        private static readonly HashSet<Type> Containers = new HashSet<Type>();

        private static readonly HashSet<Type> ScannedDefiners = new HashSet<Type>();

        // Reads every SaveableTypeDefiner in the loaded assemblies (once per definer).
        public static void Collect()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Collect(assembly);
            }
        }

        public static void Collect(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (var type in types.Where(t => !t.IsAbstract && typeof(SaveableTypeDefiner).IsAssignableFrom(t)))
            {
                if (ScannedDefiners.Contains(type) || type.GetConstructor(Type.EmptyTypes) == null)
                {
                    continue;
                }
                ScannedDefiners.Add(type);
                Add((SaveableTypeDefiner)Activator.CreateInstance(type));
            }
        }

        public static void Add(SaveableTypeDefiner definer)
        {
            foreach (var pair in definer.ClassDefinitions)
            {
                if (ClassesById.TryGetValue(pair.Value, out var other) && other != pair.Key)
                {
                    throw new SaveException($"Save id {pair.Value} is given to both {other} and {pair.Key}.");
                }
                ClassIds[pair.Key] = pair.Value;
                ClassesById[pair.Value] = pair.Key;
            }
            foreach (var container in definer.ContainerDefinitions)
            {
                Containers.Add(container);
            }
        }

        public static bool IsBasicType(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
        }

        public static bool IsClassDefined(Type type) => ClassIds.ContainsKey(type);

        public static int GetClassId(Type type) => ClassIds[type];

        public static Type GetClassById(int id) => ClassesById.TryGetValue(id, out var type) ? type : null;

        public static bool IsContainerType(Type type)
        {
            if (type.IsArray)
            {
                return true;
            }
            if (!type.IsGenericType)
            {
                return false;
            }
            var definition = type.GetGenericTypeDefinition();
            return definition == typeof(List<>) || definition == typeof(Dictionary<,>) || definition == typeof(HashSet<>) ||
                   definition == typeof(Queue<>);
        }

        public static Type[] ElementTypes(Type container)
        {
            return container.IsArray ? new[] { container.GetElementType() } : container.GetGenericArguments();
        }

        public static bool IsContainerDefined(Type type)
        {
            return Containers.Contains(type) || ElementTypes(type).All(IsBasicType);
        }

        // Throws unless a value of this type can be saved.
        public static void CheckSaveable(Type type)
        {
            if (IsBasicType(type))
            {
                return;
            }
            if (IsContainerType(type))
            {
                if (!IsContainerDefined(type))
                {
                    throw new SaveException($"The container {type} is not defined by any SaveableTypeDefiner.");
                }
                foreach (var element in ElementTypes(type))
                {
                    CheckSaveable(element);
                }
                return;
            }
            if (!IsClassDefined(type))
            {
                throw new SaveException($"The type {type} is not defined by any SaveableTypeDefiner.");
            }
        }

        // The fields of a class that carry a SaveableField id (its own and its bases').
        public static List<(int Id, FieldInfo Field)> SavedFields(Type type)
        {
            var fields = new List<(int, FieldInfo)>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attribute = field.GetCustomAttribute<SaveableFieldAttribute>();
                    if (attribute != null)
                    {
                        fields.Add((attribute.LocalSaveId, field));
                    }
                }
            }
            return fields;
        }

        // A value written into the save's neutral form.
        public static JToken Write(object value, Type declaredType)
        {
            CheckSaveable(declaredType);
            if (value == null)
            {
                return JValue.CreateNull();
            }
            var type = value.GetType();
            CheckSaveable(type);
            if (IsBasicType(type))
            {
                return type.IsEnum ? new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture)) : new JValue(value);
            }
            if (IsContainerType(type))
            {
                var array = new JArray();
                var elementTypes = ElementTypes(type);
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    foreach (DictionaryEntry entry in (IDictionary)value)
                    {
                        array.Add(new JArray(Write(entry.Key, elementTypes[0]), Write(entry.Value, elementTypes[1])));
                    }
                }
                else
                {
                    foreach (var item in (IEnumerable)value)
                    {
                        array.Add(Write(item, elementTypes[0]));
                    }
                }
                return array;
            }
            // Each object reached is written in place as a new nested copy, so two fields that
            // point at one object read back as two separate objects in this stub. The game's save
            // system is different: it stores each object once and keeps the references between
            // them.
            var obj = new JObject { ["$id"] = GetClassId(type) };
            foreach (var (id, field) in SavedFields(type))
            {
                obj[id.ToString(CultureInfo.InvariantCulture)] = Write(field.GetValue(value), field.FieldType);
            }
            return obj;
        }

        // A value read back from the save's neutral form, as the given type.
        public static object Read(JToken token, Type type)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            CheckSaveable(type);
            if (IsBasicType(type))
            {
                return type.IsEnum ? Enum.ToObject(type, token.Value<long>()) : token.ToObject(type);
            }
            if (IsContainerType(type))
            {
                var elementTypes = ElementTypes(type);
                var items = (JArray)token;
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(elementTypes[0], items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(Read(items[i], elementTypes[0]), i);
                    }
                    return array;
                }
                var container = Activator.CreateInstance(type);
                if (container is IDictionary dictionary)
                {
                    foreach (JArray pair in items)
                    {
                        dictionary[Read(pair[0], elementTypes[0])] = Read(pair[1], elementTypes[1]);
                    }
                    return container;
                }
                var add = type.GetMethod("Add", new[] { elementTypes[0] }) ?? type.GetMethod("Enqueue", new[] { elementTypes[0] });
                foreach (var item in items)
                {
                    add.Invoke(container, new[] { Read(item, elementTypes[0]) });
                }
                return container;
            }
            var objToken = (JObject)token;
            var actualType = GetClassById(objToken.Value<int>("$id"));
            if (actualType == null || !type.IsAssignableFrom(actualType))
            {
                throw new SaveException($"The save holds an object of id {objToken.Value<int>("$id")} where {type} was expected.");
            }
            var instance = FormatterServices.GetUninitializedObject(actualType);
            foreach (var (id, field) in SavedFields(actualType))
            {
                var fieldToken = objToken[id.ToString(CultureInfo.InvariantCulture)];
                if (fieldToken != null)
                {
                    field.SetValue(instance, Read(fieldToken, field.FieldType));
                }
            }
            return instance;
        }
    }
}

namespace TaleWorlds.CampaignSystem
{
    // A plain save of the campaign: every behaviour's SyncData writes its values out, and on load
    // reads them back. Only what the SaveableTypeDefiners define (and basic values) can be saved.
    public static partial class CampaignSave
    {
        public static string Save(Campaign campaign = null)
        {
            campaign = campaign ?? Campaign.Current;
            SaveableTypes.Collect();
            var root = new JObject();
            foreach (var behavior in campaign?.CampaignBehaviors ?? Enumerable.Empty<CampaignBehaviorBase>())
            {
                var store = new SaveDataStore();
                behavior.SyncData(store);
                root[behavior.GetType().FullName] = store.Values;
            }
            // Gives indented JSON text in this stub, while the game writes its saves in its own
            // binary format.
            return root.ToString(Formatting.Indented);
        }

        public static void Load(string save, Campaign campaign = null)
        {
            campaign = campaign ?? Campaign.Current;
            SaveableTypes.Collect();
            var root = JObject.Parse(save);
            foreach (var behavior in campaign?.CampaignBehaviors ?? Enumerable.Empty<CampaignBehaviorBase>())
            {
                var values = root[behavior.GetType().FullName] as JObject ?? new JObject();
                behavior.SyncData(new LoadDataStore(values));
            }
        }

        private sealed class SaveDataStore : IDataStore
        {
            public JObject Values { get; } = new JObject();

            public bool SyncData<T>(string key, ref T data)
            {
                Values[key] = SaveableTypes.Write(data, typeof(T));
                return true;
            }
        }

        private sealed class LoadDataStore : IDataStore
        {
            private readonly JObject _values;

            public LoadDataStore(JObject values)
            {
                _values = values;
            }

            public bool SyncData<T>(string key, ref T data)
            {
                var token = _values[key];
                if (token == null)
                {
                    return false;
                }
                var value = SaveableTypes.Read(token, typeof(T));
                data = value == null ? default : (T)value;
                return true;
            }
        }
    }
}
