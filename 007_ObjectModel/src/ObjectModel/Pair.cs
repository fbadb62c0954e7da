namespace Weltador.Cloud.ObjectModel
{
    /// <summary>
    /// Two values kept together.
    /// </summary>
    /// <typeparam name="T1">Type of the first value.</typeparam>
    /// <typeparam name="T2">Type of the second value.</typeparam>
    public class Pair<T1, T2>
    {
        /// <summary>
        /// Creates the pair.
        /// </summary>
        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        /// <summary>
        /// The first value.
        /// </summary>
        public T1 First { get; set; }

        /// <summary>
        /// The second value.
        /// </summary>
        public T2 Second { get; set; }
    }
}
