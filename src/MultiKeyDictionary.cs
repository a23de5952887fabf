using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Maps a pair of keys to a value through a nested dictionary per first key.
/// </summary>
public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
	/// <summary>
	/// Reading a missing first key adds an empty inner dictionary, so lookups can grow Count. Use
	/// ContainsKey(key1, key2) to test without adding.
	/// </summary>
	public new Dictionary<T2, T3> this[T1 key]
	{
		get
		{
			//if the key is not in the dictionary, add it first...
			if(!ContainsKey(key))
				Add(key, new Dictionary<T2, T3>());
			// now return the indexer
			Dictionary<T2, T3> value;
			TryGetValue(key, out value);
			return value;
		}
	}
	/// <summary>
	/// Adds nothing. Returns false when either key is missing.
	/// </summary>
	public bool ContainsKey(T1 key1, T2 key2)
	{
		Dictionary<T2, T3> value;
		TryGetValue(key1,out value);
		if(value == null) return false;
		return value.ContainsKey(key2);
	}
}
