namespace Mars.Common
{
    using System;

    /// <summary>
    /// Marks a type that the start registers in the container.
    /// </summary>
    public interface IService
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public sealed class ServiceMetaAttribute : Attribute
    {
        /// <summary>
        /// One instance for the whole program.
        /// </summary>
        public bool Shared { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
