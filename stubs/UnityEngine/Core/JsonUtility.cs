// Stands in for Unity's JsonUtility, handing on to Newtonsoft.Json with Unity's field rules: public fields and
// [SerializeField] private fields (base classes included), no properties, [NonSerialized] skipped.
// Written for this project from its callers (the project's sources and the UniTask/UniRx runtime sources).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        /// <summary>
        /// Serializes objects with Newtonsoft.Json through a contract resolver that lists fields
        /// from the base class to the derived one, reads and writes null lists as empty ones, and
        /// writes engine object references as instance ids. ToJson and FromJsonOverwrite walk the
        /// top object's fields themselves and call ISerializationCallbackReceiver around that walk.
        /// </summary>
        internal sealed class UnityFieldResolver : DefaultContractResolver
        {
            internal static readonly UnityFieldResolver Instance = new UnityFieldResolver();

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                var chain = new List<Type>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) chain.Insert(0, t);
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference)))
                            && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                            members.Add(f);
                // Fields whose types Unity cannot serialize, such as Dictionary or classes without
                // [Serializable], are still listed here, whereas Unity leaves them out.
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                // Unity's field rules only: Newtonsoft's own attributes (JsonIgnore, JsonProperty) do not apply.
                p.PropertyName = member.Name;
                p.Ignored = false;
                p.Readable = true;
                p.Writable = true;
                if (member.IsDefined(typeof(SerializeReference))) p.TypeNameHandling = p.ItemTypeNameHandling = TypeNameHandling.Auto;
                if (IsList(p.PropertyType)) p.ValueProvider = new EmptyListProvider(p.ValueProvider, p.PropertyType);
                return p;
            }

            internal static bool IsList(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

            /// <summary>Unity has no null lists or arrays in serialized fields: a null one is written and read as empty.</summary>
            sealed class EmptyListProvider : IValueProvider
            {
                readonly IValueProvider inner;
                readonly Type type;
                public EmptyListProvider(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
                object Empty() => type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type);
                public object GetValue(object target) => inner.GetValue(target) ?? Empty();
                public void SetValue(object target, object value) => inner.SetValue(target, value ?? Empty());
            }

            // Engine objects are written field by field even when they are also collections (a bundle asset).
            protected override JsonContract CreateContract(Type objectType) =>
                typeof(Object).IsAssignableFrom(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    c.DefaultCreator = () => { try { return Activator.CreateInstance(objectType, true); } catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType); } };
                // Nested objects get Unity's callbacks (ISerializationCallbackReceiver), not .NET's [OnSerializing]/[OnDeserialized].
                c.OnSerializingCallbacks.Clear(); c.OnSerializedCallbacks.Clear(); c.OnDeserializingCallbacks.Clear(); c.OnDeserializedCallbacks.Clear();
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType)) { c.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize()); c.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize()); }
                return c;
            }
        }

        internal static JsonSerializerSettings Settings(bool pretty) => new JsonSerializerSettings
        {
            ContractResolver = UnityFieldResolver.Instance,
            Formatting = pretty ? Formatting.Indented : Formatting.None,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Converters = { new ObjectReferenceConverter() },
        };

        /// <summary>References to engine objects are written as their instance id, as Unity does. In the assets that ship
        /// as data, a reference is written as the other asset's Resources path and read back through Resources.Load.</summary>
        sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s)
            {
                w.WriteStartObject(); w.WritePropertyName("instanceID"); w.WriteValue(value is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject();
            }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                if (r.TokenType == JsonToken.String) return Resources.Load((string)r.Value, t);
                r.Skip();
                return existing;
            }
        }

        /// <summary>[SerializeReference] fields keep the types of what they hold.</summary>
        static JsonSerializer References(JsonSerializer s)
        {
            var settings = Settings(s.Formatting == Formatting.Indented);
            settings.TypeNameHandling = TypeNameHandling.Auto;
            return JsonSerializer.Create(settings);
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (obj is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
            var s = JsonSerializer.Create(Settings(prettyPrint));
            var sw = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            // The top object itself is written with the field rules even when it is an engine object.
            var contract = (JsonObjectContract)UnityFieldResolver.Instance.ResolveContract(obj.GetType());
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None })
            {
                w.WriteStartObject();
                foreach (var p in contract.Properties)
                {
                    if (p.Ignored) continue;
                    w.WritePropertyName(p.PropertyName);
                    (p.TypeNameHandling == TypeNameHandling.Auto ? References(s) : s).Serialize(w, p.ValueProvider.GetValue(obj), p.PropertyType);
                }
                w.WriteEndObject();
            }
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object obj;
            try { obj = Activator.CreateInstance(type, true); } catch (MissingMethodException) { obj = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            var s = JsonSerializer.Create(Settings(false));
            var contract = (JsonObjectContract)UnityFieldResolver.Instance.ResolveContract(objectToOverwrite.GetType());
            // Malformed text throws Newtonsoft's JsonReaderException here, whereas Unity throws an
            // ArgumentException that reports a JSON parse error.
            var jo = Newtonsoft.Json.Linq.JObject.Parse(json);
            foreach (var prop in jo.Properties())
            {
                // GetClosestMatchProperty falls back to a case-insensitive match, so "Speed" can
                // fill a field named speed, whereas Unity matches names exactly.
                var p = contract.Properties.GetClosestMatchProperty(prop.Name);
                if (p == null || p.Ignored) continue;
                if (typeof(Object).IsAssignableFrom(p.PropertyType) && prop.Value.Type != Newtonsoft.Json.Linq.JTokenType.String) continue;
                p.ValueProvider.SetValue(objectToOverwrite, prop.Value.ToObject(p.PropertyType, p.TypeNameHandling == TypeNameHandling.Auto ? References(s) : s));
            }
            if (objectToOverwrite is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
