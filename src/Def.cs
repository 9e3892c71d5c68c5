using System;

namespace GoPxLSdk
{
    internal static class Def
    {
        /// <summary>
        /// The null marker of a type: a value that no real value has.
        /// </summary>
        public static T NullType<T>()
        {
            if (typeof(T) == typeof(ushort))
            {
                return (T)(object)ushort.MaxValue;
            }

            throw new NotSupportedException($"No null marker is defined for {typeof(T).Name}.");
        }
    }
}
