// Stand-in for BplusDotNet's BplusTreeLong (not served by any registry here): a string-to-long
// index kept in ordinal key order, written whole to its stream on Commit and read back from it.
using System;
using System.Collections.Generic;
using System.IO;

namespace BplusDotNet
{
	public class BplusTreeLong
	{
		Stream stream;
		SortedList<string, long> keys = new SortedList<string, long>(StringComparer.Ordinal);

		BplusTreeLong(Stream s)
		{
			stream = s;
		}

		public static BplusTreeLong SetupFromExistingStream(Stream s)
		{
			BplusTreeLong tree = new BplusTreeLong(s);
			tree.Abort();
			return tree;
		}

		public static BplusTreeLong InitializeInStream(Stream s, int keyLength, int nodeSize)
		{
			BplusTreeLong tree = new BplusTreeLong(s);
			tree.Commit();
			return tree;
		}

		public bool ContainsKey(string key)
		{
			return keys.ContainsKey(key);
		}

		public long this[string key]
		{
			get { return keys[key]; }
			set { keys[key] = value; }
		}

		// the first key in order, or null when the tree is empty
		public string FirstKey()
		{
			return keys.Count > 0 ? keys.Keys[0] : null;
		}

		// the key after the given one, or null after the last
		public string NextKey(string key)
		{
			foreach (string k in keys.Keys)
			{
				if (string.CompareOrdinal(k, key) > 0)
				{
					return k;
				}
			}
			return null;
		}

		public void Commit()
		{
			stream.SetLength(0);
			BinaryWriter w = new BinaryWriter(stream);
			w.Write(keys.Count);
			foreach (KeyValuePair<string, long> pair in keys)
			{
				w.Write(pair.Key);
				w.Write(pair.Value);
			}
			w.Flush();
		}

		// drops what was not committed: the keys are read back from the stream
		public void Abort()
		{
			keys.Clear();
			stream.Position = 0;
			BinaryReader r = new BinaryReader(stream);
			int count = stream.Length > 0 ? r.ReadInt32() : 0;
			for (int i = 0; i < count; i++)
			{
				string key = r.ReadString();
				keys[key] = r.ReadInt64();
			}
		}
	}
}
