using System;
using ni.utils.str;
using UnityEngine.Rendering;

namespace ni.animation
{
    /// <summary>The blend factors a renderer's source and destination modes can take, by name for the editor lists.</summary>
    public static class BlendingFactors
    {
        public static readonly string[] Factors = Enum.GetNames(typeof(BlendMode));

        public static Str getFactorName(int factor)
        {
            return Str.create(((BlendMode)factor).ToString());
        }

        public static int getFactorIndex(Str factorName)
        {
            return (int)Enum.Parse(typeof(BlendMode), factorName.String);
        }
    }
}
