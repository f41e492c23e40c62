/*
 * Exception that holds an invalid RAPID name, and optionally the project object it belongs to, and
 * builds its message by quoting that name.
 */
using System;

using ABB.Robotics.RobotStudio;

namespace ValleTia.ElementCommands
{
    //This exception is thrown if the name is invalid.
    public class RapidInvalidNameException : System.ApplicationException
    {
        /// <summary>
        /// Stays null when the one-argument constructor is used.
        /// </summary>
        private ProjectObject rapidObject = null;
        private string name = "";

        public RapidInvalidNameException ( string name ) : base ( string.Format ( "Invalid RAPID name \"{0}\"", name ) )
        {
            this.name = name;
        }
        public RapidInvalidNameException ( string name, ProjectObject rapidObject ) : base ( string.Format ( "Invalid RAPID name \"{0}\"", name ) )
        {
            this.name = name;
            this.rapidObject = rapidObject;
        }

        /// <summary>
        /// Returns the name exactly as passed in, so it can be null despite the empty-string
        /// default.
        /// </summary>
        public string Name { get { return name; } }
        public ProjectObject RapidObject { get { return rapidObject; } }
    }
}
