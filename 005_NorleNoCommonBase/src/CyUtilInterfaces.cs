/*
 * Small general interfaces: typed cloning, a clone helper that maps originals to their copies, a
 * counted enumerable, a TryGetValue lookup, scoped actions, validation and value equality with a
 * state object.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    // ------------------------------------------------------------------------
    public interface ICyCloneable<T> : ICloneable
    {
        /// <summary>
        /// new hides ICloneable.Clone so that callers get T instead of object; an implementer must
        /// provide both methods.
        /// </summary>
        new T Clone();
    }

    // ------------------------------------------------------------------------
    public interface ICyCloneHelper
    {
        void AddToMap(object src, object clonedObj);
        object GetClonedItem(object item);
    }

    // ------------------------------------------------------------------------
    public interface ICyEnumerable<out T> : IEnumerable<T>
    {
        /// <summary>
        /// Count gives the size without enumerating. The out on T lets an ICyEnumerable of a
        /// derived type be used as one of its base type.
        /// </summary>
        int Count
        {
            get;
        }
    }

    // ------------------------------------------------------------------------
    public interface ICyTryGet<TKey, TVal>
    {
        bool TryGetValue(TKey key, out TVal value);
    }

    // ------------------------------------------------------------------------
    public interface ICyScopedAction
    {
        IDisposable NewScope();
        void OpenScope();
        void CloseScope();
        bool TryExecute();
        void ForceExecute();
    }

    // ------------------------------------------------------------------------
    public interface ICyValidator
    {
        bool Validate();
    }

    // ------------------------------------------------------------------------
    public interface ICyValueEquals
    {
        bool ValueEquals(object obj, CyValueEqualsState state);
    }
}
