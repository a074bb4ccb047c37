// Random draws without repetition: the bucket holds copies of each item; Next takes one at random
// out of it, and when it is empty it is refilled (refill) or Next gives default.
using System.Collections.Generic;

namespace ELRENOR
{
    public class RandomBucket<T>
    {
        private readonly T[] items;
        private readonly int copies;
        private readonly bool refill;
        private readonly List<T> bucket = new List<T>();

        public RandomBucket(int copies, bool refill, T[] items)
        {
            this.copies = copies;
            this.refill = refill;
            this.items = items ?? new T[0];
            Fill();
        }

        public T Next
        {
            get
            {
                if (bucket.Count == 0 && refill)
                {
                    Fill();
                }
                if (bucket.Count == 0)
                {
                    return default(T);
                }
                int index = UnityEngine.Random.Range(0, bucket.Count);
                T item = bucket[index];
                bucket.RemoveAt(index);
                return item;
            }
        }

        private void Fill()
        {
            for (int c = 0; c < copies; c++)
            {
                bucket.AddRange(items);
            }
        }
    }
}
