/*
 * Generic store of items keyed by int id, with listing, lookup, clearing, and a Remove that
 * returns the removed item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Evolution.Interfaces
{
    public interface IRepository<T>
    {
        IEnumerable<T> GetAll();
        void Store(int id, T t);
        void Store(T t);
        T Get(int id);
        void Clear();
        T Remove(int id);
    }
}
