using System.Collections.Generic;
using System.Linq;

namespace WelraLix.Extensions
{
    /// <summary>
    /// Extension methods for enumerable sets.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// This extension allows you to iterate through a collection in batches and take action on each batch.
        /// <code>
        ///A usage example:
        ///foreach (IEnumerable&lt;KentekenDTO> kentekenBatch in kentekens.ForBatch(backthreads))
        ///    {...}
        /// </code>
        /// </summary>
        /// <param name="size">The number of objects per batch.</param>
        /// <returns>A breakdown of T into batches.</returns>
        public static IEnumerable<IEnumerable<T>> ForBatch<T>(this IEnumerable<T> source, int size)
        {
            // The size must be positive: with 0 the start never advances and the loop never ends.
            // Batches are lazy and Count() is re-run on every pass, so the source is enumerated
            // many times. For example, 10 items with size 4 give batches of 4, 4 and 2.
            int start = 0;
            while (start < source.Count())
            {
                yield return source.Skip(start).Take(size);
                start += size;
            }
        }

        /// <summary>
        /// Checks an IEnumerable to see if the reference is not null.
        /// </summary>
        /// <typeparam name="T">The type to check reference against.</typeparam>
        /// <param name="source">IEnumerable reference.</param>
        /// <returns>True, if the reference is not null, otherwise False.</returns>
        public static bool IsSafe<T>(this IEnumerable<T> source)
        {
            if (source == null)
                return false;

            return true;
        }

        /// <summary>
        /// Checks an IEnumerable to see if there is at least one member.
        /// </summary>
        /// <typeparam name="T">The type to check reference against.</typeparam>
        /// <param name="source">IEnumerable reference.</param>
        /// <returns>True, if there is at least one member, otherwise False.</returns>
        public static bool HasItems<T>(this IEnumerable<T> source)
        {
            // A null reference counts as empty. Count() walks the whole sequence when the source
            // is not a collection.
            if (!source.IsSafe())
                return false;

            if (source.Count() < 1)
                return false;

            return true;
        }
    }
}
