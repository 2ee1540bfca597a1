/*
 * Shuffles a sequence by pairing each item with a random integer from one shared Random and
 * sorting by that key. Equal keys keep their input order because OrderBy is stable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvorix.MotionLibrary.Utils
{
    class ArrayUtils<T>
    {
        Random _rand;

        public ArrayUtils()
        {
            _rand = new Random();
        }

        public IEnumerable<T> Shuffle(IEnumerable<T> toBeShuffled)
        {
            List<KeyValuePair<int, T>> unshuffled = new List<KeyValuePair<int, T>>();

            foreach (var toShuffle in toBeShuffled)
            {
                unshuffled.Add(new KeyValuePair<int, T>(_rand.Next(), toShuffle));
            }

            // The input is enumerated twice, here and above, so it must yield the same items both
            // times.
            var shuffledInput = new T[toBeShuffled.Count()];
            var j = 0;

            foreach (var pair in unshuffled.OrderBy(x => x.Key))
            {
                shuffledInput[j] = pair.Value;
                j++;
            }

            return shuffledInput;
        }

    }
}
