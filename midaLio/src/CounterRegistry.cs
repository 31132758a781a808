/*
 * Holds one shared map from string keys to integer counts.
 */
using System.Collections.Generic;

namespace midaLio
{
    internal sealed class CounterRegistry
    {
        /// <summary>
        /// Static with no initializer, so it is null until assigned.
        /// </summary>
        internal static Dictionary<string, int> Counts;
    }
}
