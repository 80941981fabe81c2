namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Keeps a caller's completion callback together with its client data while a command chain
    /// runs.
    /// </summary>
    public class CyCallbackAssoc<T>
    {
        public CyCallbackAssoc(CyCommandComplete<T> callback, T clientData)
        {
            Callback = callback;
            ClientData = clientData;
        }

        public CyCommandComplete<T> Callback { get; private set; }

        public T ClientData { get; private set; }
    }

    /// <summary>
    /// Keeps a caller's completion callback that takes data together with its client data.
    /// </summary>
    public class CyCallbackAssoc<D, T>
    {
        public CyCallbackAssoc(CyCommandComplete<D, T> callback, T clientData)
        {
            Callback = callback;
            ClientData = clientData;
        }

        public CyCommandComplete<D, T> Callback { get; private set; }

        public T ClientData { get; private set; }
    }
}
