using UnityEngine;

namespace DallaVo.Error
{
    /// <summary>
    /// An error whose creation writes its log category and message to the engine log.
    /// </summary>
    public class LogError : IError
    {
        public LogError(string category, string message)
        {
            EngineHost.Log.Add($"Error [{category}] {message}");
        }
    }
}
