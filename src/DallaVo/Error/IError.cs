namespace DallaVo.Error
{
    /// <summary>
    /// An error passed to an operation's failure callback.
    /// </summary>
    public interface IError
    {
    }
}
