// Stand-in for Photon PUN: the Hashtable of custom properties. A missing key reads as null, and
// null values may be added (in SetCustomProperties a null value removes its key).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }

        // Merges the changes in: a null value removes its key.
        internal void Merge(Hashtable changes)
        {
            foreach (KeyValuePair<object, object> pair in changes)
            {
                if (pair.Value == null)
                {
                    Remove(pair.Key);
                }
                else
                {
                    base[pair.Key] = pair.Value;
                }
            }
        }

        internal Hashtable Copy()
        {
            Hashtable copy = new Hashtable();
            foreach (KeyValuePair<object, object> pair in this)
            {
                copy.Add(pair.Key, pair.Value);
            }
            return copy;
        }
    }
}
