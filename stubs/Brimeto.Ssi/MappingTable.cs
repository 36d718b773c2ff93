// Stand-in for the Brimeto precision SDK: its two-way mapping table.
using System.Collections.Generic;

namespace Brimeto.Ssi.DriverCommon
{
    /// <summary>
    /// A two-way map filled once by the derived class's <see cref="Fill"/>.
    /// </summary>
    public abstract class MappingTable<TSelf, TKey, TValue> where TSelf : MappingTable<TSelf, TKey, TValue>, new()
    {
        private readonly Dictionary<TKey, TValue> keyToValue = new Dictionary<TKey, TValue>();
        private readonly Dictionary<TValue, TKey> valueToKey = new Dictionary<TValue, TKey>();

        /// <summary>Gets the one filled instance.</summary>
        public static TSelf Map { get; } = Create();

        private static TSelf Create()
        {
            TSelf table = new TSelf();
            table.Fill();
            return table;
        }

        /// <summary>Adds the pairs of the map.</summary>
        protected abstract void Fill();

        /// <summary>Adds one pair.</summary>
        protected void Add(TKey key, TValue value)
        {
            keyToValue.Add(key, value);
            valueToKey.Add(value, key);
        }

        /// <summary>Gets the value paired with the key.</summary>
        public TValue MapKeyToValue(TKey key)
        {
            return keyToValue[key];
        }

        /// <summary>Gets the key paired with the value.</summary>
        public TKey MapValueToKey(TValue value)
        {
            return valueToKey[value];
        }
    }
}
