using UnityEngine;

namespace DallaVo.Error
{
    /// <summary>
    /// Error with a log category and a message; creating one writes it to the engine log.
    /// </summary>
    public class LogError : IError
    {
        public LogError(string category, string message)
        {
            Category = category;
            Message = message;
            EngineHost.Log.Add(ToString());
        }

        public string Category { get; }
        public string Message { get; }

        public override string ToString()
        {
            return $"Error [{Category}] {Message}";
        }
    }
}
