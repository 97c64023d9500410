using System.Collections.Generic;
using Dramevio.ASR;

namespace QasarSDK
{
    /// <summary>
    /// Raised with the recognition results, the whole phrase first and then one per word; null when
    /// the server sent nothing or the request failed.
    /// </summary>
    public delegate void SendAudioEventHandler(List<QasarResult> results);
}

namespace Dramevio.ASR
{
    /// <summary>
    /// Raised whenever the socket handler's state changes.
    /// </summary>
    public delegate void QasarSocketStateHandler(QasarSocketHandler.State state);
}
