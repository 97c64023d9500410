/*
 * Turns data-loading failures into message boxes, exposed as a single shared instance behind the
 * IErrorBehaviourHandler interface. Each overload picks a localized title from the error type,
 * starts the box's show coroutine, and yields it through CoroutinesManager. One overload shows a
 * single button whose label depends on the loading type. The other always shows Retry and Cancel
 * with separate callbacks.
 */
using System.Collections;

using Dramevio.Common.DataManagment;
using static Dramevio.Common.DataManagment.DataLoadingController;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Hospitality.DataManagment
{
    /// <summary>
    /// Created for consistency of interfaces. 
    /// Ideally should be placed in SystemUIScene class.
    /// </summary>
    public class ErrorHandlerAdapter : IErrorBehaviourHandler
    {
        /// <summary>
        /// The eager static field plus the private constructor allow exactly one instance.
        /// </summary>
        private static readonly ErrorHandlerAdapter _instance = new ErrorHandlerAdapter();
        private ErrorHandlerAdapter() { }
        public static ErrorHandlerAdapter Instance
        {
            get { return _instance; }
        }

        public IEnumerator HandleError(DataLoadingType loadingType, DataErrorType errorType, System.Action onMainActionSelected)
        {
            var msg = default(IEnumerator);
            var titleText = CommonLocalization.NetworkError;
            var buttonText = CommonLocalization.Retry;

            // The single button reads Cancel for CancelOnError and Retry otherwise. Either way it
            // runs onMainActionSelected.
            if (loadingType == DataLoadingType.CancelOnError)
            {
                buttonText = CommonLocalization.Cancel;
            }

            // Both internal error kinds share the internal error title; connection errors get
            // their own title, and any other type keeps the generic network error title.
            if (errorType == DataErrorType.InternalFailError || errorType == DataErrorType.InternalHandlerError)
            {
                titleText = CommonLocalization.InternalError;
            }
            else if (errorType == DataErrorType.ConnectionError)
            {
                titleText = CommonLocalization.NetworkNeedConnection;
            }

            msg = SystemUIScene.AppMessageBox.CShow(titleText, buttonText, onMainActionSelected);

            // The caller's coroutine resumes only when the wrapped show routine yields control
            // back.
            yield return CoroutinesManager.Async(msg, null);
        }

        public IEnumerator HandleError(DataErrorType errorType, System.Action onMainActionSelected, System.Action onSecondaryActionSelected)
        {
            var msg = default(IEnumerator);
            var titleText = CommonLocalization.NetworkError;
            var buttonMainText = CommonLocalization.Retry;
            var buttonSecondaryText = CommonLocalization.Cancel;

            if (errorType == DataErrorType.InternalFailError || errorType == DataErrorType.InternalHandlerError)
            {
                titleText = CommonLocalization.InternalError;
            }
            else if (errorType == DataErrorType.ConnectionError)
            {
                titleText = CommonLocalization.NetworkNeedConnection;
            }

            // Retry is always the main action and Cancel the secondary one, each wired to its own
            // callback.
            msg = SystemUIScene.AppMessageBox.CShow(titleText, buttonMainText, onMainActionSelected, buttonSecondaryText, onSecondaryActionSelected);

            yield return CoroutinesManager.Async(msg, null);
        }
    }
}
