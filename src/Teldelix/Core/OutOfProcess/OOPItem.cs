/*
 * Base for work that advances one step per manager update until it is done, then gets disposed.
 * Update calls OnUpdate while the item is not yet disposable. Once OnUpdate returns true, the item
 * is marked disposable so that OOPManager disposes it and drops it. The default OnUpdate completes
 * at once.
 */
using System;
using UnityEngine;

namespace Teldelix.Core.OutOfProcess
{
    public abstract class OOPItem : IDisposable
    {
        public event Action<OOPItem> Completed;

        /// <summary>
        /// Set when OnUpdate reports completion or when Dispose runs; after that, Update no longer
        /// calls OnUpdate.
        /// </summary>
        private bool _disposable;
        private bool _disposed;

        public OOPItem()
        {
            _disposable = false;
            _disposed = false;
        }

        public bool Disposable { get { return _disposable; } }
        public bool Disposed { get { return _disposed; } }

        public void Dispose()
        {
            if (_disposed)
                return;

            // Marking the item disposable first also stops any later Update from running OnUpdate
            // after disposal.
            _disposable = true;
            OnDispose();
            _disposed = true;
        }

        public void Update()
        {
            // OnUpdate runs only until it first returns true, so the overrides raise
            // Completed once per item.
            if (!_disposable && OnUpdate())
                _disposable = true;
        }

        protected virtual bool OnUpdate()
        {
            // Raises Completed on the first update and finishes.
            TriggerComplete();
            return true;
        }

        protected virtual void OnDispose()
        {
        }

        protected void TriggerComplete()
        {
            if (Completed != null)
                Completed(this);
        }
    }
}
