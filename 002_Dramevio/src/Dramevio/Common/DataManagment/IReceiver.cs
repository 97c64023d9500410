namespace Dramevio.Common.DataManagment
{
    /// <summary>
    /// One loadable unit of a batch. Receive starts an attempt, which ends with exactly one OnReceive;
    /// Register commits the result once the whole batch has succeeded; Dispose drops it, after which it
    /// never fires again.
    /// </summary>
    public interface IReceiver
    {
        OnRecieveArgs OnReceive { get; set; }

        /// <summary>0 to 1.</summary>
        float Progress { get; }

        /// <summary>Bytes received since the previous read.</summary>
        int DownloadedBytes { get; }

        void Receive();
        void Register();
        void Dispose();
    }
}
