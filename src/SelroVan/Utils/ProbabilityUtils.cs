using System.Collections.Generic;

namespace SelroVan.Utils
{
    public static class ProbabilityUtils
    {
        /// <summary>
        /// Picks a key with chance weight / total weight; keys with zero or negative weight are never
        /// picked. Returns defaultValue when no weight is positive.
        /// </summary>
        public static T GetRandomObjectAccordingProbability<T>(Dictionary<T, int> weights, T defaultValue)
        {
            int total = 0;
            foreach (var pair in weights)
                if (pair.Value > 0)
                    total += pair.Value;
            if (total <= 0)
                return defaultValue;

            int roll = UnityEngine.Random.Range(0, total);
            foreach (var pair in weights)
            {
                if (pair.Value <= 0)
                    continue;
                if (roll < pair.Value)
                    return pair.Key;
                roll -= pair.Value;
            }
            return defaultValue;
        }
    }
}
