using System;

namespace eBay.Common.Shared
{
    /// <summary>
    /// Strongly typed event
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TypedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Leaves Value at the default for T.
        /// </summary>
        public TypedEventArgs()
        { }

        public TypedEventArgs(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Value of the event. Typically holds data
        /// </summary>
        /// <value></value>
        public T Value { get; set; }
    }
}
