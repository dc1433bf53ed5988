/*
 * Maps Keyable keys to Saveable values in a Hashtable and serves as the base of
 * ObjectPersistenceContext. The string overloads wrap the text in a new Scalar, so they find a
 * stored entry only as far as Scalar's equality and hash code treat equal text as equal. Saving
 * under an existing key overwrites it, GetEntry returns null for an absent key, and RemoveEntry
 * ignores one.
 */
using System;
using System.Collections;
using Quaratia.Legacy.Version3_1.Libraries;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving
{
	internal class KeyedDictionary : Saveable
	{
        private Hashtable _internalDictionary = new Hashtable();

        public KeyedDictionary(DocumentPersistenceContext ctx) : base(ctx)
        {
        }

        public virtual void SaveEntry(Keyable key, Saveable val)
        {
            _internalDictionary[key] = val;
        }

        public virtual void SaveEntry(string key, Saveable val)
        {
            SaveEntry(new Scalar(key, DocumentContext), val);
        }

        public virtual void SaveEntry(string key, string val)
        {
            SaveEntry(new Scalar(key, DocumentContext), new Scalar(val, DocumentContext));
        }

        public void WriteTable()
        {
            foreach(Object o in _internalDictionary.Keys)
            {
                Scalar key = (Scalar)o;
            }
        }
        
		public virtual Saveable GetEntry(Keyable key)
		{
			return (Saveable)_internalDictionary[key];
		}

		public virtual Saveable GetEntry(string key)
		{
			return this.GetEntry(new Scalar(key, DocumentContext));
		}

		public virtual bool ContainsKey(String key)
		{
			return this.ContainsKey(new Scalar(key, DocumentContext));
		}

		public virtual bool ContainsKey(Scalar key)
		{
			return _internalDictionary.ContainsKey(key);
		}

		public virtual void RemoveEntry(Saveable key)
		{
			_internalDictionary.Remove(key);
		}

		/// <summary>
		/// Returns a copy of the keys in Hashtable order, so callers such as RemoveUnusedWeakRefs
		/// may remove entries while looping over it.
		/// </summary>
		public virtual Keyable[] Keys
		{
			get
			{
				Keyable[] keys;
                keys = new Keyable[_internalDictionary.Count];
                int i = 0;
                foreach (Keyable key in _internalDictionary.Keys)
                {
                    keys[i++] = key;
                }
				return keys;
			}
		}

		public virtual int Count
		{
			get
			{
				return _internalDictionary.Count;
			}
		}

	}
}
