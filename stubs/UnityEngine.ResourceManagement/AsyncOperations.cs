// Stand-in for the Addressables resource manager's async handles
// (UnityEngine.ResourceManagement.AsyncOperations): Unity cannot run on these machines. Every
// operation here is already complete when it is handed out; yielding the handle in a coroutine
// resumes at once.
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        public TObject Result { get; }
        public AsyncOperationStatus Status { get; }

        public AsyncOperationHandle(TObject result, AsyncOperationStatus status)
        {
            Result = result;
            Status = status;
        }

        public TObject WaitForCompletion() => Result;

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => false;
        void IEnumerator.Reset() { }
    }
}
