// Stand-in for the DragonBones runtime: the pooled base object and the texture data types that
// src/DragonBones/ extends.
using System;
using System.Collections.Generic;

namespace DragonBones
{
    public abstract class BaseObject
    {
        static readonly Dictionary<Type, Stack<BaseObject>> pool = new Dictionary<Type, Stack<BaseObject>>();

        protected abstract void _onClear();

        /// <summary>An object of the type from the pool, or a new one when the pool has none.</summary>
        public static T BorrowObject<T>() where T : BaseObject, new()
        {
            if (pool.TryGetValue(typeof(T), out Stack<BaseObject> stack) && stack.Count > 0) return (T)stack.Pop();
            return new T();
        }

        /// <summary>Clears the object and puts it back in its type's pool.</summary>
        public void ReturnToPool()
        {
            _onClear();
            if (!pool.TryGetValue(GetType(), out Stack<BaseObject> stack)) pool[GetType()] = stack = new Stack<BaseObject>();
            if (!stack.Contains(this)) stack.Push(this);
        }
    }

    public abstract class TextureData : BaseObject
    {
        protected override void _onClear() { }
    }

    public abstract class TextureAtlasData : BaseObject
    {
        protected override void _onClear() { }
        public abstract TextureData GenerateTextureData();
    }
}
