using System;

namespace ValleTia.GUISupport
{
    /// <summary>
    /// An error of a command, named by its message, with the value it concerns.
    /// </summary>
    public class CommonException : Exception
    {
        public CommonException(string message) : base(message)
        {
        }

        public CommonException(string message, object parameter) : base(message)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }
}
