/*
 * Generic event arguments that carry one settable value of any type.
 */
namespace Mars.Common.Tools
{
    using System;

    public class EventArgs<T> : EventArgs
    {
        public T Data { get; set; }
    }
}
