// Stand-in for Addressables' AsyncOperationHandle<T> and AsyncOperationStatus (Unity Addressables): the handle of a load.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    public struct AsyncOperationHandle<TObject>
    {
        private readonly AddressableOperation<TObject> m_Operation;

        internal AsyncOperationHandle(AddressableOperation<TObject> operation)
        {
            m_Operation = operation;
        }

        internal AddressableOperation<TObject> Operation
        {
            get { return m_Operation; }
        }

        public bool IsDone
        {
            get { return m_Operation == null || m_Operation.Status != AsyncOperationStatus.None; }
        }

        public AsyncOperationStatus Status
        {
            get { return m_Operation == null ? AsyncOperationStatus.None : m_Operation.Status; }
        }

        public TObject Result
        {
            get { return m_Operation == null ? default(TObject) : m_Operation.Result; }
        }

        public float PercentComplete
        {
            get { return m_Operation == null ? 0f : m_Operation.PercentComplete; }
        }

        public Exception OperationException
        {
            get { return m_Operation?.Exception; }
        }

        public Task<TObject> Task
        {
            get { return m_Operation == null ? System.Threading.Tasks.Task.FromResult(default(TObject)) : m_Operation.Source.Task; }
        }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (m_Operation == null)
                {
                    return;
                }
                if (IsDone)
                {
                    value(this);
                }
                else
                {
                    m_Operation.Completed += value;
                }
            }
            remove
            {
                if (m_Operation != null)
                {
                    m_Operation.Completed -= value;
                }
            }
        }

        public bool IsValid()
        {
            return m_Operation != null;
        }

        public TObject WaitForCompletion()
        {
            return Result;
        }
    }

    internal sealed class AddressableOperation<TObject>
    {
        internal AsyncOperationStatus Status;
        internal TObject Result;
        internal Exception Exception;
        internal Func<float> Progress;
        internal readonly TaskCompletionSource<TObject> Source = new TaskCompletionSource<TObject>();
        internal event Action<AsyncOperationHandle<TObject>> Completed;

        internal float PercentComplete
        {
            get { return Status != AsyncOperationStatus.None ? 1f : Progress != null ? Progress() : 0f; }
        }

        internal void Complete(TObject result, Exception exception = null)
        {
            Result = result;
            Exception = exception;
            Status = exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            if (exception == null)
            {
                Source.TrySetResult(result);
            }
            else
            {
                Debug.LogException(exception);
                Source.TrySetException(exception);
            }
            Action<AsyncOperationHandle<TObject>> completed = Completed;
            Completed = null;
            completed?.Invoke(new AsyncOperationHandle<TObject>(this));
        }
    }
}
