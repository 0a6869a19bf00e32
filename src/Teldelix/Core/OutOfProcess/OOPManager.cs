/*
 * Runs a process-wide list of OOPItems. Update advances each item once per call, then disposes and
 * removes the items that became disposable. Add rejects null and duplicates, Remove disposes an
 * item at once, and Flush disposes and drops every item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Core.OutOfProcess
{
    public static class OOPManager
    {
        private static readonly List<OOPItem> _stack = new List<OOPItem>();

        /// <summary>
        /// Cached copy of _stack.Count, refreshed after every change; Update returns early when it
        /// is zero.
        /// </summary>
        private static int _stackCount = 0;

        public static void Initialize()
        {
        }

        public static void Update()
        {
            if (_stackCount == 0)
                return;

            // The bound is read on every pass, so an item added by a Completed handler during this
            // loop is updated in the same call.
            for (int i = 0; i < _stackCount; i++)
                _stack[i].Update();

            // Each finished item is disposed inside the removal predicate as it leaves the list.
            _stack.RemoveAll(item =>
                {
                    if (item.Disposable)
                    {
                        item.Dispose();
                        return true;
                    }
                    return false;
                });
            _stackCount = _stack.Count;
        }

        public static void Flush()
        {
            for (int i = 0; i < _stack.Count; i++)
                _stack[i].Dispose();
            _stack.Clear();
            _stackCount = 0;
        }

        public static bool Add(OOPItem item)
        {
            if (item == null)
                return false;

            if (_stack.Contains(item))
                return false;

            _stack.Add(item);
            _stackCount = _stack.Count;
            return true;
        }

        public static void Remove(OOPItem item)
        {
            if (item == null)
                return;

            item.Dispose();
            _stack.Remove(item);
            _stackCount = _stack.Count;
        }
    }
}
