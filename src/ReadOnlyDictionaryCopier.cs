/*
 * Wraps a ReadOnlyDictionary and copies its current entries into a new key-value array on request.
 * The constructor rejects null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

internal sealed class ReadOnlyDictionaryCopier<TKey, TValue>
{
    private IDictionary<TKey, TValue> source;

    public ReadOnlyDictionaryCopier(ReadOnlyDictionary<TKey, TValue> dictionary)
    {
        if (dictionary == null) throw new System.ArgumentNullException(StringDecoder.LookupString(-1118860152));
        source = dictionary;
    }

    public KeyValuePair<TKey, TValue>[] ToArray()
    {
        // The array is sized to Count at call time, so each call gives a fresh snapshot of the
        // entries.
        KeyValuePair<TKey, TValue>[] arr = new KeyValuePair<TKey, TValue>[source.Count];
        source.CopyTo(arr, 0);
        return arr;
    }
}
