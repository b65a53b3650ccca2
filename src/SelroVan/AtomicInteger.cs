/*
 * Wraps an int that several threads can read and change at once, using Interlocked for every
 * change and a volatile read in Get.
 */
using System.Threading;

namespace SelroVan
{
    public class AtomicInteger
    {
        private volatile int value;

        public AtomicInteger()
        {
        }

        public AtomicInteger(int initialValue)
        {
            this.value = initialValue;
        }

        public int Get()
        {
            return value;
        }

        public int Increment()
        {
            // Returns the value after the increment, so callers can use the result without a
            // second read.
            return Interlocked.Increment(ref value);
        }

        public int Decrement()
        {
            return Interlocked.Decrement(ref value);
        }

        public int Add(int delta)
        {
            return Interlocked.Add(ref value, delta);
        }
    }
}
