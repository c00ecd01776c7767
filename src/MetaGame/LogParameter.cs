/*
 * Pairs a parameter name with a boxed value; both fields are public and writable.
 */
#region Using Statements
#endregion

namespace MetaGame
{
    public struct LogParameter
    {
        public string _name;
        public object _paramValue;

        public LogParameter(string name, object paramValue)
        {
            _name = name;
            _paramValue = paramValue;
        }
    }

}
