/*
 * Adapts a delegate to IFactory and invokes it afresh on each Create call.
 */
using System;

namespace Ralvania.Synchronization
{
    public class FuncFactory<T> : IFactory<T>
    {
        private readonly Func<T> func;

        public FuncFactory(Func<T> func)
        {
            this.func = func;
        }

        public T Create()
        {
            return func.Invoke();
        }
    }
}
