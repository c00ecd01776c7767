using System;
using System.Runtime.ExceptionServices;
using DallaVo.Error;

namespace DallaVo
{
    /// <summary>
    /// Handle of a running operation.
    /// </summary>
    public interface IHandle
    {
        /// <summary>
        /// Stops the operation; false when it had already finished.
        /// </summary>
        bool Cancel();
    }

    /// <summary>
    /// Receiver of an operation that has no result.
    /// </summary>
    public interface IAsynchronousOperation
    {
        void OnComplete();
        void OnCancel();
    }

    public interface IAsynchronousOperationFailure
    {
        void OnFailed(IError error);
        void OnException(Exception exception);
    }

    /// <summary>
    /// Receiver of an operation with a result of type T.
    /// </summary>
    public interface IAsynchronousOperation<T> : IAsynchronousOperationFailure
    {
        void OnComplete(T result);
        void OnCancel();
    }

    /// <summary>
    /// Operation receiver that forwards each outcome to its action. A struct, so `default` works as an empty one.
    /// </summary>
    public struct DefaultAsynchronousOperation<T> : IAsynchronousOperation<T>
    {
        public Action<T> completionAction;
        public Action<IError> failedAction;
        public Action cancelAction;
        public Action<Exception> exceptionAction;

        public DefaultAsynchronousOperation(Action<T> completionAction)
        {
            this.completionAction = completionAction;
        }

        public void OnComplete(T result)
        {
            completionAction?.Invoke(result);
        }

        public void OnFailed(IError error)
        {
            failedAction?.Invoke(error);
        }

        /// <summary>
        /// Without an exception action the exception is thrown again.
        /// </summary>
        public void OnException(Exception exception)
        {
            if (exceptionAction == null)
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }

            exceptionAction(exception);
        }

        public void OnCancel()
        {
            cancelAction?.Invoke();
        }
    }
}
