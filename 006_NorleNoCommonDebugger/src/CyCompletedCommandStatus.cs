using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Outcome of an asynchronous debugger command: the caller's tag and the error.
    /// </summary>
    public class CyCompletedCommandStatus<T>
    {
        public CyCompletedCommandStatus(T tag, CyErr err)
        {
            Tag = tag;
            Error = err ?? CyErr.Ok;
        }

        public T Tag { get; private set; }

        public CyErr Error { get; private set; }
    }

    /// <summary>
    /// Outcome of an asynchronous debugger command that returns data.
    /// </summary>
    public class CyCompletedCommandStatus<D, T> : CyCompletedCommandStatus<T>
    {
        public CyCompletedCommandStatus(T tag, CyErr err, D data)
            : base(tag, err)
        {
            Data = data;
        }

        public CyCompletedCommandStatus(T tag, CyErr err)
            : this(tag, err, default(D))
        {
        }

        public CyCompletedCommandStatus(T tag, D data)
            : this(tag, CyErr.Ok, data)
        {
        }

        public D Data { get; private set; }
    }
}
