// Stand-in for the Unity engine: the serializer (field rules and defaults, Instantiate's copy with remapped
// references, and assets read from JSON).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's rules: a field is serialized when it is public or [SerializeField], not static, readonly or
    /// [NonSerialized], and of a serializable type (primitive, enum, string, Object reference, engine value,
    /// [Serializable] class or struct, or an array / List of those).
    /// </summary>
    internal static class Serializer
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();
        /// <summary>The engine's own classes, whose state the copy handles itself.</summary>
        private static readonly HashSet<Type> coreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject),
            typeof(GameObject), typeof(Transform), typeof(RectTransform),
        };

        private static bool IsEngine(Type type) => type.Namespace is not null && (type.Namespace.StartsWith("UnityEngine") || type.Namespace.StartsWith("TMPro"));

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>A [Serializable] class or struct of the game (not an Object, delegate, engine or .NET type).</summary>
        private static bool IsData(Type type) =>
            type.IsDefined(typeof(SerializableAttribute), false) && !type.IsPrimitive && !type.IsEnum && !type.IsInterface
            && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type)
            && !typeof(Object).IsAssignableFrom(type) && !IsEngine(type);

        private static bool IsSerializable(Type type)
        {
            // An array or list of arrays or lists passes this recursion, so nested containers
            // count as serializable here, whereas Unity does not serialize them.
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }
            if (IsList(type))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || IsData(type) || (IsEngine(type) && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type));
        }

        private static bool IsSerialized(FieldInfo field) =>
            !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false)
            && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerializable(field.FieldType);

        private static FieldInfo[] SerializedFields(Type type)
        {
            if (!serializedFields.TryGetValue(type, out var fields))
            {
                var found = new List<FieldInfo>();
                for (var declaring = type; declaring is not null && declaring != typeof(object); declaring = declaring.BaseType)
                {
                    foreach (var field in declaring.GetFields(Declared))
                    {
                        if (IsSerialized(field))
                        {
                            found.Add(field);
                        }
                    }
                }
                serializedFields[type] = fields = found.ToArray();
            }
            return fields;
        }

        /// <summary>
        /// What Instantiate copies: the serialized fields of game classes, and every field (but events) of engine
        /// classes, whose whole state Unity's native side would hold.
        /// </summary>
        private static FieldInfo[] CopiedFields(Type type)
        {
            if (!copiedFields.TryGetValue(type, out var fields))
            {
                var found = new List<FieldInfo>();
                for (var declaring = type; declaring is not null && declaring != typeof(object); declaring = declaring.BaseType)
                {
                    if (coreTypes.Contains(declaring))
                    {
                        continue;
                    }
                    foreach (var field in declaring.GetFields(Declared))
                    {
                        if (IsEngine(declaring) ? !typeof(Delegate).IsAssignableFrom(field.FieldType) : IsSerialized(field))
                        {
                            found.Add(field);
                        }
                    }
                }
                copiedFields[type] = fields = found.ToArray();
            }
            return fields;
        }

        /// <summary>An instance through its parameterless constructor (any visibility), or null without one.</summary>
        internal static object New(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return type.IsAbstract ? null : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(null);
        }

        /// <summary>Null serialized strings become "", arrays and lists empty, [Serializable] classes new (nested).</summary>
        internal static void ApplyDefaults(object target, int depth = 0)
        {
            if (depth > MaxDepth)
            {
                return;
            }
            foreach (var field in SerializedFields(target.GetType()))
            {
                var type = field.FieldType;
                var value = field.GetValue(target);
                if (value is null)
                {
                    value = type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0)
                        : typeof(Object).IsAssignableFrom(type) ? null : New(type);
                    if (value is null)
                    {
                        continue;
                    }
                    field.SetValue(target, value);
                }
                if (value is IList list && (type.IsArray || IsList(type)))
                {
                    var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    for (int i = 0; i < list.Count && IsData(elementType); i++)
                    {
                        list[i] ??= New(elementType);
                        if (list[i] is not null)
                        {
                            ApplyDefaults(list[i], depth + 1);
                        }
                    }
                }
                else if (IsData(value.GetType()))
                {
                    ApplyDefaults(value, depth + 1);
                    if (type.IsValueType)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>
        /// Object.Instantiate. A GameObject or component clones its whole hierarchy: same component types, copied
        /// fields with references into the hierarchy remapped to the clone, then Awake/OnEnable if active. Any other
        /// object (an asset) is a new instance of its class with the copied fields.
        /// </summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject || original is Component)
            {
                var sourceRoot = original as GameObject ?? ((Component)(Object)original).go;
                var pairs = new List<(Component, Component)>();
                var root = CloneTree(sourceRoot, parent, map, pairs);
                foreach (var (source, copy) in pairs)
                {
                    CopyFields(source, copy, map, 0);
                    if (source is Behaviour behaviour)
                    {
                        ((Behaviour)copy).enabledValue = behaviour.enabledValue;
                    }
                    ApplyDefaults(copy);
                    EngineHost.Register(copy);
                }
                root.name = sourceRoot.name + "(Clone)";
                if (parent is null)
                {
                    root.transformValue.localPositionValue = sourceRoot.transformValue.position;
                    root.transformValue.localRotationValue = sourceRoot.transformValue.rotation;
                }
                EngineHost.Refresh(root);
                return (T)map[original];
            }
            var clone = (Object)New(original.GetType());
            map[original] = clone;
            CopyFields(original, clone, map, 0);
            clone.name = original.name + "(Clone)";
            if (clone is ScriptableObject asset)
            {
                ApplyDefaults(asset);
                asset.Enable();
            }
            return (T)clone;
        }

        /// <summary>New objects and components for the hierarchy, inactive until the caller refreshes the root.</summary>
        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name, parent) { layer = source.layer, activeSelfValue = source.activeSelfValue, activeH = false };
            if (source.transformValue is RectTransform)
            {
                copy.UseRectTransform();
            }
            copy.transformValue.CopyLocal(source.transformValue);
            map[source] = copy;
            map[source.transformValue] = copy.transformValue;
            foreach (var component in source.components)
            {
                if (component is not Transform)
                {
                    var added = (Component)New(component.GetType());
                    copy.Attach(added);
                    map[component] = added;
                    pairs.Add((component, added));
                }
            }
            foreach (var child in source.transformValue.children)
            {
                CloneTree(child.go, copy.transformValue, map, pairs);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (var field in CopiedFields(source.GetType()))
            {
                field.SetValue(target, Copy(field.GetValue(source), map, depth));
            }
        }

        /// <summary>
        /// A value for the clone: references into the cloned hierarchy remapped, others kept; arrays, lists,
        /// dictionaries, [Serializable] data and engine helper objects copied deeply.
        /// </summary>
        private static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            if (value is null || value is string || value is Delegate)
            {
                return value;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && !IsData(type)) || depth > MaxDepth)
            {
                return value;
            }
            if (map.TryGetValue(value, out var mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            if (value is Array array)
            {
                var arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                }
                return arrayCopy;
            }
            var add = type.Namespace == "System.Collections.Generic" ? type.GetMethod("Add", BindingFlags.Instance | BindingFlags.Public) : null;
            if (!(value is IDictionary) && add is null && !IsData(type) && !IsEngine(type))
            {
                return value;
            }
            var copy = New(type) ?? RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType)
            {
                map[value] = copy;
            }
            if (value is IDictionary dictionary)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    ((IDictionary)copy)[entry.Key] = Copy(entry.Value, map, depth + 1);
                }
            }
            else if (add is not null)
            {
                foreach (var item in (IEnumerable)value)
                {
                    add.Invoke(copy, new[] { Copy(item, map, depth + 1) });
                }
            }
            else
            {
                CopyFields(value, copy, map, depth + 1);
            }
            return copy;
        }

        /// <summary>
        /// Reads an asset (cached under path before its fields are read, so references may loop) from a JSON
        /// object of field name to value. Enums are names; Vector2/3, Color... objects {"x": ...}; an Object
        /// reference is a resource path, loaded likewise; "$type" (simple or full class name) picks a derived class.
        /// </summary>
        internal static Object LoadAsset(string path, JObject json, Type type)
        {
            var actual = ResolveType(json, type);
            if (!(New(actual) is Object asset))
            {
                return null;
            }
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            Resources.cache[path] = asset;
            Populate(asset, json);
            ApplyDefaults(asset);
            (asset as ScriptableObject)?.Enable();
            return asset;
        }

        private static Type ResolveType(JObject json, Type declared)
        {
            var name = (string)json["$type"];
            if (name is null)
            {
                return declared;
            }
            foreach (var type in declared.Assembly.GetTypes())
            {
                if ((type.FullName == name || type.Name == name) && declared.IsAssignableFrom(type))
                {
                    return type;
                }
            }
            EngineHost.Log.Add($"Resources: no class '{name}' derived from {declared.Name}.");
            return declared;
        }

        private static object Read(JToken token, Type type)
        {
            if (token.Type == JTokenType.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return (string)token;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, (string)token, true);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Resources.Load((string)token, type);
            }
            if (type.IsArray || IsList(type))
            {
                var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = (JArray)token;
                var list = type.IsArray ? Array.CreateInstance(elementType, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    var item = Read(items[i], elementType);
                    if (type.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
            if (token is JObject json)
            {
                var actual = ResolveType(json, type);
                var value = New(actual) ?? RuntimeHelpers.GetUninitializedObject(actual);
                Populate(value, json);
                return value;
            }
            return token.ToObject(type);
        }

        /// <summary>Sets each JSON property on the field of that name (any visibility, declared on the type or a base).</summary>
        private static void Populate(object target, JObject json)
        {
            foreach (var property in json.Properties())
            {
                if (property.Name != "$type" && !TrySet(target, property.Name, property.Value))
                {
                    EngineHost.Log.Add($"Resources: {target.GetType().Name} has no field '{property.Name}'.");
                }
            }
        }

        private static bool TrySet(object target, string name, JToken token)
        {
            for (var declaring = target.GetType(); declaring is not null; declaring = declaring.BaseType)
            {
                var field = declaring.GetField(name, Declared);
                if (field is not null)
                {
                    // Any field with that name is written, even one Unity would not deserialize,
                    // such as a private field without [SerializeField] or a readonly field,
                    // because reflection's SetValue checks neither rule.
                    field.SetValue(target, Read(token, field.FieldType));
                    return true;
                }
            }
            return false;
        }
    }
}
