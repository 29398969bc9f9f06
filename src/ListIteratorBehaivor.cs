using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out the pooled components of a list in turn.
/// </summary>
public class ListIteratorBehaivor<T> where T : Component
{
    public List<T> list;

    private int index = 0;

    public ListIteratorBehaivor()
    {
        list = new List<T>();
    }

    public ListIteratorBehaivor(List<T> list)
    {
        this.list = list;
    }

    public int count => list.Count;

    /// <summary>
    /// The element after the one given last, starting over after the end.
    /// </summary>
    public T next
    {
        get
        {
            if (index >= list.Count)
                index = 0;
            return list[index++];
        }
    }

    /// <summary>
    /// The next element whose object is inactive (free); when all are in use, simply the next one.
    /// </summary>
    public T nextInactive
    {
        get
        {
            for (int i = 0; i < list.Count; i++)
            {
                var item = next;
                if (!item.gameObject.activeSelf)
                    return item;
            }
            return next;
        }
    }
}
