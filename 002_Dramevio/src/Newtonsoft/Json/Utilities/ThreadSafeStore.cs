/*
 * Caches the values a creator function makes for each key, reading without a lock and writing
 * under one. AddValue copies the dictionary, adds the key and then swaps in the copy, so a reader
 * never sees a dictionary while it is being changed.
 */
namespace Newtonsoft.Json.Utilities
{
  using System;
  using System.Collections.Generic;
  using System.Threading;

  internal class ThreadSafeStore<TKey, TValue>
  {
    private Dictionary<TKey, TValue> _store;
    private readonly Func<TKey, TValue> _creator;
    private readonly object _lock = new object();

    public ThreadSafeStore(Func<TKey, TValue> creator)
    {
      if (creator == null)
        throw new ArgumentNullException("creator");

      this._creator = creator;
    }

    public TValue Get(TKey key)
    {
      if (this._store == null)
        return this.AddValue(key);

      TValue obj;
      if (!this._store.TryGetValue(key, out obj))
        return this.AddValue(key);

      return obj;
    }

    private TValue AddValue(TKey key)
    {
      // The creator runs outside the lock, so two threads can both build a value for the same key;
      // the one stored first is returned to both of them.
      TValue o = this._creator(key);

      object obj1 = this._lock;
      System.Threading.Monitor.Enter(obj1);
      try
      {
        if (this._store == null)
        {
          this._store = new Dictionary<TKey, TValue>();
          this._store[key] = o;
        }
        else
        {
          TValue o1;
          if (this._store.TryGetValue(key, out o1))
            return o1;

          Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>((IDictionary<TKey, TValue>)this._store);
          dictionary[key] = o;
          this._store = dictionary;
        }

        return o;
      }
      finally
      {
        System.Threading.Monitor.Exit(obj1);
      }
    }
  }
}
