/*
 * Serves as the base for an item the Direct3D 11 engine draws. It registers a weak reference to
 * itself in the engine's fcwaw list and carries vertex layout data along with the PooledBuffer
 * that BufferPool.EnsureBuffer fills. On Dispose it unregisters and gives up that buffer; Build,
 * UpdateLayout and Refresh are empty hooks for subclasses.
 */
using System;
using System.Collections.Generic;

internal class RenderItem : gtanv
{
    public RenderItem(RenderingEngine11 engine)
    {
        if (engine.fcwaw != null)
        {
            lock (engine.fcwaw)
            {
                // The list holds the item only weakly, and the item keeps a weak reference to its
                // own node, so Dispose can remove that node directly without searching the list.
                this.listNode = new WeakReference(engine.fcwaw.AddLast(new WeakReference(this)));
            }
        }
        this.engine = engine;
    }

    internal int Count
    {
        get
        {
            // A zero count or element size makes UpdateLayout run first, which subclasses may
            // override to fill these in.
            if (this.elementCount == 0 || this.elementSize == 0)
            {
                this.UpdateLayout();
            }
            return this.elementCount;
        }
    }

    internal virtual bool IsCustom
    {
        get
        {
            return false;
        }
    }

    internal virtual void Build()
    {
    }

    internal virtual void UpdateLayout()
    {
    }

    internal virtual void Refresh()
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.listNode != null && this.listNode.IsAlive && this.listNode.Target != null)
            {
                LinkedListNode<WeakReference> linkedListNode = this.listNode.Target as LinkedListNode<WeakReference>;
                // Removal locks the same list object the constructor locked when adding.
                lock (linkedListNode.List)
                {
                    linkedListNode.List.Remove(linkedListNode);
                }
                this.listNode.Target = null;
            }
            if (this.vertexBuffer != null)
            {
                PooledBuffer pooledBuffer = this.vertexBuffer;
                // The buffer is passed by reference to hnqcv, and whatever it leaves there is
                // written back before the field is cleared below.
                ElvaRo.RenderingEngine.RenderingEngineBase.hnqcv<PooledBuffer>(ref pooledBuffer);
                this.vertexBuffer = pooledBuffer;
            }
        }
        this.listNode = null;
        this.vertexBuffer = null;
        this.inputLayout = null;
        this.engine = null;
        base.Dispose(disposing);
    }

    [NonSerialized]
    internal PooledBuffer vertexBuffer;

    [NonSerialized]
    internal int elementCount;

    [NonSerialized]
    internal int elementSize;

    [NonSerialized]
    internal SharpDX.Direct3D11.InputLayout inputLayout;

    [NonSerialized]
    internal SharpDX.Direct3D.PrimitiveTopology topology;

    [NonSerialized]
    internal int vertexOffset;

    [NonSerialized]
    internal ElvaRo.RenderingDefinitions.PointFloat[] points;

    [NonSerialized]
    internal RenderingEngine11 engine;

    [NonSerialized]
    internal WeakReference listNode;

    internal bool isUpdated;
}
