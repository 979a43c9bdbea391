/*
 * Collects tweening metadata when the class is first used. Every type in the executing assembly
 * whose namespace is exactly ni.tween.ease becomes an ease group, and a fixed list holds the nine
 * transform setter types. FindEaseType looks a group up by its short type name, and BlendColors
 * mixes two colors linearly.
 */
using System;
using System.Collections.Generic;
using Editor;
using Hooks;
using ni.utils.str;
using UnityEngine;

namespace Tweening
{
    public static class EaseRegistry
    {
        public static readonly Str easeTypeNamespace = Str.create("ni.tween.ease");

        public static List<Type> setterTypelist = createSetterTypeList();

        public static readonly List<Type> easeTypelist = builEaseTypeList(easeTypeNamespace);
        
        static List<Type> builEaseTypeList(Str namespaceName)
        {
            var types = System.Reflection.Assembly.GetExecutingAssembly().GetTypes();
            var easeTypelist = new List<System.Type>();
            foreach (var type in types)
            {
                // The comparison is an exact ordinal match, so types in namespaces nested below
                // ni.tween.ease are not collected.
                if (string.Equals(type.Namespace, namespaceName.String, StringComparison.Ordinal))
                {
                    easeTypelist.Add(type);
                }
            }
            return easeTypelist;
        }

        public static Type FindEaseType(string subTypeName)
        {
            // The match is case-sensitive, and the method returns null when no group has that
            // name.
            return easeTypelist.Find(type => type.Name.Equals(subTypeName));
        }

        public static Color BlendColors(Color s, Color e, float t)
        {
            // Each channel, alpha included, is s + (e - s) * t, and t is not clamped. With s = 0
            // and e = 1, t = 0.5 gives 0.5 and t = 2 gives 2.
            return new Color(s.r+((e.r-s.r)*t),s.g+((e.g-s.g)*t),s.b+((e.b-s.b)*t),s.a+((e.a-s.a)*t));
        }

        static List<Type> createSetterTypeList()
        {
            return new List<Type>()
            {
                typeof(TransformSetPositionX),
                typeof(TransformSetPositionY),
                typeof(TransformSetPositionZ),
                typeof(TransformSetRotationX),
                typeof(TransformSetRotationY),
                typeof(TransformSetRotationZ),
                typeof(TransformSetScaleX),
                typeof(TransformSetScaleY),
                typeof(TransformSetScaleZ),
            };
        }
        
    }
}
