using System;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
  /// <summary>
  /// Represents a Set that allows for duplicate objects using the IEquatable interface
  /// </summary>
  [CySerializable(Version = 1)]
  public class CyBag<T> : ICyEnumerable<T> 
  {
    /// <summary>
    /// The total number of items in the bag, taking duplicate instance amounts into account
    /// </summary>
    public int Count
    {
      // Sums all counts on every call, so the cost grows with the number of unique items.
      get
      {
        int count = 0;
        foreach (int i in m_dict.Values)
          count += i;

        return count;
      }
    }

    /// <summary>
    /// The total number of unique items present.  This is the number of unique instances.
    /// </summary>
    public int UniqueCount { get { return m_dict.Count; } }

    /// <summary>
    /// Indicates if the collection is readonly.  Typically returns false
    /// </summary>
    public bool IsReadOnly { get { return false; } }

    /// <summary>
    /// Implements the enumerator for the collection.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
      // Each distinct item is enumerated once, whatever its count.
      return m_dict.Keys.GetEnumerator();
    }

    /// <summary>
    /// Implements IEnumerable, which is not needed, but implemented.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return m_dict.Keys.GetEnumerator();
    }


    /// <summary>
    ///   Implements the dictionary that keeps track of the count of the matching instances
    /// </summary>
    private CyDictionary<T, int> m_dict;

    /// <summary>
    ///   Default constructor
    /// </summary>
    public CyBag() { m_dict = new CyDictionary<T, int>(); }

    /// <summary>
    ///   Copies another CyBag instance
    /// </summary>
    /// <param name="dup">The bag to copy</param>
    public CyBag(CyBag<T> dup) { m_dict = dup.m_dict.ShallowClone(); }

    /// <summary>
    ///   Implements the copy constructor for deserialization
    /// </summary>
    protected CyBag(CyArchiver ar) { }

    /// <summary>
    ///   Adds another instance of the given item to the bag
    /// </summary>
    /// <param name="item">The item to add to the bag</param>
    public void Add(T item)
    {
      if (m_dict.ContainsKey(item))
        m_dict[item]++;
      else
        m_dict.Add(item, 1);
    }

    /// <summary>
    ///   Adds other bag of items to this bag.
    /// </summary>
    /// <param name="otherBag">O=The bag to add</param>
    public void Add(CyBag<T> otherBag)
    {
      // Each item's count in the other bag is added, so duplicates keep their full quantity.
      foreach (T item in otherBag)
      {
        if (m_dict.ContainsKey(item))
          m_dict[item] += otherBag.m_dict[item];
        else
          m_dict.Add(item, otherBag.m_dict[item]);
      }
    }

    /// <summary>
    ///   Removes all items from the bag.
    /// </summary>
    public void Clear() { m_dict.Clear(); }

    /// <summary>
    ///   Checks if the passed item/value is in the bag
    /// </summary>
    /// <param name="item">The item object to check</param>
    /// <returns>True if the bag contains the given item</returns>
    public bool Contains(T item) { return m_dict.ContainsKey(item); }

    /// <summary>
    ///   Returns the count of how many items of the same instance are contained in the bag.
    ///   Iff the item is not in the given bag
    /// </summary>
    /// <param name="item">Object to check</param>
    /// <returns>0 if not in the bag or the count of the instances from 1 or greater</returns>
    public int Entries(T item)
    {
      int count = 0;
      if (m_dict.TryGetValue(item, out count))
        return count;
      return 0;
    }

    /// <summary>
    ///   Removes a single unit of the given instance if it is present in the bag
    /// </summary>
    /// <param name="item">The item to remove the single instance of</param>
    /// <returns>True if the item is present to remove; false otherwise</returns>
    public bool Remove(T item)
    {
      if (m_dict.ContainsKey(item))
      {
        // An item is removed from the dictionary when its count reaches zero, so Contains then
        // returns false.
        m_dict[item]--;
        if (m_dict[item] == 0)
          m_dict.Remove(item);

        return true;
      }

      return false;
    }

    /// <summary>
    ///   Removes all instances of the items present in the other bag from this bag.  If all
    ///   items are NOT present in all quantities, then false is returned and no items are
    ///   removed.
    /// </summary>
    /// <param name="otherBag">The bag of items to remove</param>
    /// <returns>True if all the items in the other bag are present; false otherwise</returns>
    public bool Remove(CyBag<T> otherBag)
    {
      // Every item is checked before any count changes, so a failed call leaves the bag unchanged.
      bool canRemoveAll = true;
      foreach (T item in otherBag)
      {
        if (!m_dict.ContainsKey(item) || (m_dict[item] < otherBag.m_dict[item]))
          canRemoveAll = false;
      }

      if (canRemoveAll)
      {
        foreach (T item in otherBag)
        {
          m_dict[item] -= otherBag.m_dict[item];
          if (m_dict[item] == 0)
            m_dict.Remove(item);
        }
      }

      return canRemoveAll;
    }
  }
}
