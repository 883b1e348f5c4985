// Stand-in for the promise library that the store answers through: a promise given with its answer.
using System;

namespace TabTale
{
    public interface IPromise<T>
    {
        void Done(Action<T> onResolved);
    }

    public class Promise<T> : IPromise<T>
    {
        private readonly T value;

        public Promise(T value)
        {
            this.value = value;
        }

        public void Done(Action<T> onResolved)
        {
            onResolved(value);
        }
    }
}
