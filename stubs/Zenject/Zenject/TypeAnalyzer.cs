// Stand-in for Zenject's reflection over injectable members, written for this project from its callers:
// [Inject]/[InjectOptional] fields (private ones of base classes too), properties, methods and constructors.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject.Internal
{
    public class InjectableInfo
    {
        public Type MemberType;
        public string Name;
        public object Identifier;
        public bool Optional;
        public InjectSources Source;
        public bool HasDefault;
        public object Default;
        public Action<object, object> Setter;
    }

    public class InjectMethodInfo
    {
        public MethodInfo Method;
        public List<InjectableInfo> Parameters;
    }

    public class InjectTypeInfo
    {
        public Type Type;
        public ConstructorInfo Constructor;
        public List<InjectableInfo> ConstructorParameters = new List<InjectableInfo>();
        public List<InjectableInfo> Members = new List<InjectableInfo>();
        public List<InjectMethodInfo> Methods = new List<InjectMethodInfo>();
    }

    public static class TypeAnalyzer
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, InjectTypeInfo> cache = new Dictionary<Type, InjectTypeInfo>();

        public static InjectTypeInfo GetInfo(Type type)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(type, out var info)) cache[type] = info = Build(type);
                return info;
            }
        }

        static InjectTypeInfo Build(Type type)
        {
            var info = new InjectTypeInfo { Type = type };
            // Base classes first, so their members are set before the derived ones.
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
            {
                foreach (var field in t.GetFields(Declared))
                {
                    var attr = field.GetCustomAttribute<InjectAttributeBase>(true);
                    if (attr == null) continue;
                    var f = field;
                    info.Members.Add(FromAttribute(attr, field.FieldType, field.Name, (o, v) => f.SetValue(o, v)));
                }
                foreach (var property in t.GetProperties(Declared))
                {
                    var attr = property.GetCustomAttribute<InjectAttributeBase>(true);
                    if (attr == null) continue;
                    Action<object, object> setter;
                    var set = property.GetSetMethod(true);
                    if (set != null) setter = (o, v) => set.Invoke(o, new[] { v });
                    else
                    {
                        var backing = t.GetField("<" + property.Name + ">k__BackingField", Declared);
                        if (backing == null) throw new ZenjectException($"Property '{property.Name}' of '{type.Name}' has [Inject] but no setter");
                        setter = (o, v) => backing.SetValue(o, v);
                    }
                    info.Members.Add(FromAttribute(attr, property.PropertyType, property.Name, setter));
                }
                foreach (var method in t.GetMethods(Declared))
                {
                    if (method.GetCustomAttribute<InjectAttribute>(true) == null) continue;
                    info.Methods.Add(new InjectMethodInfo { Method = method, Parameters = method.GetParameters().Select(FromParameter).ToList() });
                }
            }

            if (!type.IsAbstract && !type.IsInterface && !typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                info.Constructor = ChooseConstructor(type);
                if (info.Constructor != null)
                    info.ConstructorParameters = info.Constructor.GetParameters().Select(FromParameter).ToList();
            }
            return info;
        }

        // The [Inject] constructor, else the only public one, else the public one with the most parameters.
        static ConstructorInfo ChooseConstructor(Type type)
        {
            var all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var marked = all.FirstOrDefault(c => c.GetCustomAttribute<InjectAttribute>() != null);
            if (marked != null) return marked;
            var pub = all.Where(c => c.IsPublic).ToArray();
            var candidates = pub.Length > 0 ? pub : all;
            // When there is no [Inject] constructor and there are several public ones, this stub
            // takes the one with the most parameters. Zenject takes the one with the fewest.
            return candidates.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
        }

        static InjectableInfo FromAttribute(InjectAttributeBase attr, Type memberType, string name, Action<object, object> setter) =>
            new InjectableInfo
            {
                MemberType = memberType, Name = name, Identifier = attr.Id, Optional = attr.Optional,
                Source = attr.Source, Setter = setter,
            };

        static InjectableInfo FromParameter(ParameterInfo p)
        {
            var attr = p.GetCustomAttribute<InjectAttributeBase>(true);
            return new InjectableInfo
            {
                MemberType = p.ParameterType, Name = p.Name, Identifier = attr?.Id,
                Optional = (attr?.Optional ?? false) || p.HasDefaultValue, Source = attr?.Source ?? InjectSources.Any,
                HasDefault = p.HasDefaultValue, Default = p.HasDefaultValue ? p.DefaultValue : null,
            };
        }
    }
}
