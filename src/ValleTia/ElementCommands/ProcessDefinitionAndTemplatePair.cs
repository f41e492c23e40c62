/*
 * Holds a process definition, a process template and a motion type together as one object that
 * cannot be changed after construction; the properties return exactly what the constructor stored.
 */
using ABB.Robotics.RobotStudio.Stations;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// Transport class
    /// </summary>
    public class ProcessDefinitionAndTemplatePair
    {
        private RsProcessDefinition m_prcdef;
        private RsProcessTemplate m_prctempl;
        private MotionType m_mtype;

        /// <summary>
        /// No argument is checked, so a null definition or template is kept and later returned as
        /// null.
        /// </summary>
        public ProcessDefinitionAndTemplatePair(RsProcessDefinition prcdef, RsProcessTemplate prctempl, MotionType mtype)
        {
            m_prcdef = prcdef;
            m_prctempl = prctempl;
            m_mtype = mtype;
        }

        public RsProcessDefinition ProcessDefinition
        {
            get { return m_prcdef; }
        }

        public RsProcessTemplate ProcessTemplate
        {
            get { return m_prctempl; }
        }

        public MotionType MotionType
        {
            get { return m_mtype; }
        }
    }
}
