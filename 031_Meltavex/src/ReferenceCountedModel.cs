/*
 * Pairs a non-null disposable model with a counter that starts at zero. Retain and Release change
 * it atomically through Interlocked and return the new value, so exactly one caller sees any given
 * count, such as the 0 reached by the last release.
 */
using System;
using System.Threading;

internal sealed class ReferenceCountedModel<T>
    where T : IDisposable
{
    #region Fields

    private Int64 _referenceCount;
    private T _model;

    #endregion
    #region Properties

    public Int64 ReferenceCount
    {
        get { return Interlocked.Read(ref _referenceCount); }
    }


    public T Model
    {
        get { return _model; }
        private set { _model = value; }
    }

    #endregion
    #region Initialization

    public ReferenceCountedModel(T model)
    {
        if (model == null)
        {
            throw new ArgumentNullException("model");
        }

        Model = model;
    }

    #endregion
    #region Methods

    public Int64 Retain()
    {
        return Interlocked.Increment(ref _referenceCount);
    }


    public Int64 Release()
    {
        return Interlocked.Decrement(ref _referenceCount);
    }

    #endregion
}
