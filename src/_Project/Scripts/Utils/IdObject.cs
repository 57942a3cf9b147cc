/*
 * A serializable pair of an id and a value with public fields; Deconstruct lets callers write var
 * (id, obj) = item.
 */
using System;

namespace _Project.Scripts.Utils
{
    [Serializable]
    public class IdObject<TId, TObj>
    {
        public TId id;
        public TObj obj;

        public IdObject(TId id, TObj obj)
        {
            this.id = id;
            this.obj = obj;
        }

        public void Deconstruct(out TId id, out TObj obj)
        {
            id = this.id;
            obj = this.obj;
        }
    }
}
