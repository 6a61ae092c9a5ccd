/*
 * Keeps a static table from each type to the last InstantiationState recorded for it; a later call
 * for the same type replaces the earlier entry, and nothing here reads it back.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Navsuite.SingletonManagement
{
    public enum InstantiationState
    {
        SINGLETON_PENDING,
        SINGLETON_CREATED,
        SINGLETON_DESTROYED,
    }

    public static class SingletonRegistry
    {
        private static Dictionary<Type, InstantiationState> _States = new Dictionary<Type, InstantiationState>();

        /// <summary>
        /// Records the type's latest state.
        /// </summary>
        public static void SetInstantiationState(Type type, InstantiationState state)
        {
            _States[type] = state;
        }
    }
}
