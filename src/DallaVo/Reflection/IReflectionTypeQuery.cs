namespace DallaVo.Reflection
{
    /// <summary>
    /// A query over types whose result AttributeHelper caches per equal query.
    /// </summary>
    public interface IReflectionTypeQuery
    {
        IReflectionTypeResult result { get; }
    }

    /// <summary>
    /// The result of an IReflectionTypeQuery.
    /// </summary>
    public interface IReflectionTypeResult
    {
    }
}
