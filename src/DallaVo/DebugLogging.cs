using System;

namespace DallaVo
{
    public static class DebugLogging
    {
        /// <summary>
        /// Marks a static field that holds a log category name.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field)]
        public sealed class CategoryAttribute : Attribute
        {
        }
    }

    /// <summary>
    /// Marks a type whose instances take part in debug logging.
    /// </summary>
    public interface IDebugLogType
    {
    }
}
