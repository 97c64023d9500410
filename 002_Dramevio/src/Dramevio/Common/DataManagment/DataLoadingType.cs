namespace Dramevio.Common.DataManagment
{
    /// <summary>
    /// What a batch load does when a receiver fails while online.
    /// </summary>
    public enum DataLoadingType
    {
        /// <summary>Retries by itself, then offers Retry only.</summary>
        Retry,
        /// <summary>Offers Retry and Cancel; an internal error offers Cancel only.</summary>
        RetryCancel,
        /// <summary>Stops at the first failure.</summary>
        Cancel,
        /// <summary>Stops at the first failure; the dialog's one button reads Cancel.</summary>
        CancelOnError
    }
}
