using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ValleTia.StationLogic;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// Static helpers only; the private constructor prevents instances.
    /// </summary>
    public class ProcessTemplateServices
    {
        private ProcessTemplateServices ( )
        {
        }

        /// <summary>
        /// Make sure that the active template supports jointtargets, otherwise try to
        /// switch template
        /// </summary>
        /// <returns>True if an active template supports jointtargets after this call. False otherwise</returns>
        public static bool EnsureActiveTemplateSupportsJointTarget()
        {
            // Unlike ProcessTemplateThatSupportsOperationExists, this skips the external-axis
            // mechanism check. It may show dialogs and change the task's active template.
            return Internal_ProcessTemplateThatSupportsOperationExists(typeof(RsJointTarget));
        }

        /// <summary>
        /// Check if the active template supports the given type, otherwise try to change process template/motion type
        /// </summary>
        /// <param name="objectType">The object type we want to check support for</param>
        /// <returns>True if the active template supports the objectType, false otherwise</returns>
        private static bool Internal_ProcessTemplateThatSupportsOperationExists ( Type objectType )
        {
            string instructionDataType = string.Empty;

            if ( objectType == null )
            {
                return false;
            }
            // The comparison is by exact type, so a type derived from RsTarget or RsJointTarget is
            // rejected.
            if ( objectType == typeof( RsTarget ) )
            {
                instructionDataType = "robtarget";
            }
            else if ( objectType == typeof( RsJointTarget ) )
            {
                instructionDataType = "jointtarget";
            }
            else
            {
                //Can only accept robtargets and jointtargets
                return false;
            }

            //Check if the active process template supports the data type we want to use
            bool activeTemplateSupportsDataType = CheckIfActiveTemplateSupportsUsedDataType(instructionDataType);
            // The active template is checked first, then other templates, then the no-template
            // dialog is shown. Only the second step can change the active template.
            if ( activeTemplateSupportsDataType )
            {
                return true;
            }

            //Check if another existing template supports the data type we want to use
            ArrayList otherTemplatesList = CheckForTemplatesThatSupportsUsedDataType(instructionDataType);
            // The search does not exclude the active template, so it can be offered again under
            // its other motion type.
            if ( otherTemplatesList != null && otherTemplatesList.Count > 0 )
            {
                //Let the user select one of the templates that support the data type
                bool existingTemplateIsActive = UseAnotherProcessTemplate(otherTemplatesList, instructionDataType);
                // False when the user cancels the dialog.
                return existingTemplateIsActive;
            }

            //No process template exists that supports the created instruction. Action needed.
            DragDropCreateMoveInstructionUI.DialogNoTemplateThatSupportsOperationExists(instructionDataType);
            return false;
        }

        /// <summary>
        /// Check if the active template supports the given type, otherwise try to change process template/motion type
        /// </summary>
        /// <param name="objectType">The type of the object that needs support from the current process template</param>
        /// <returns>True if the active template supports the objectType, false otherwise</returns>
        public static bool ProcessTemplateThatSupportsOperationExists ( Type objectType )
        {
            //Check if the active process template supports the object being dropped
            Station station = Station.ActiveStation;
            if ( station == null )
            {
                return false;
            }
            RsTask task = station.ActiveTask;
            if ( task == null )
            {
                return false;
            }

            Mechanism m = task.Mechanism;
            // A task whose mechanism is an external axis refuses robtarget instructions with a
            // warning. Jointtargets go through the normal check.
            if ( ( m != null ) &&
                ( m.MechanismType == MechanismType.ExternalAxis ) )
            {
                if ( objectType == typeof( RsTarget ) )
                {
                    DragDropCreateMoveInstructionUI.DialogSingleExtAxInTaskWarning();
                    return false;
                }
                else
                {
                    return Internal_ProcessTemplateThatSupportsOperationExists ( objectType );
                }
            }
            else
            {
                return Internal_ProcessTemplateThatSupportsOperationExists ( objectType );
            }
        }

        /// <summary>
        /// Check if the active process template supports the data type we need
        /// </summary>
        /// <param name="datatype">robtarget or jointtarget</param>
        /// <returns>True if active process template is found and the instruction of its current active motion type
        /// has a parameter of the given data type</returns>
        public static bool CheckIfActiveTemplateSupportsUsedDataType ( string datatype )
        {
            Station station = Station.ActiveStation;
            if ( station == null )
            {
                return false;
            }
            RsTask task = station.ActiveTask;
            if ( task == null )
            {
                return false;
            }
            RsProcessDefinition processDefinition = task.ActiveProcessDefinition;
            if ( processDefinition == null )
            {
                return false;
            }
            RsProcessTemplate template = processDefinition.ActiveProcessTemplate;
            if ( template == null )
            {
                return false;
            }

            //Instruction template
            RsInstructionTemplate instructionTemplate = template.GetTemplate ( template.ActiveMotionType );
            if ( instructionTemplate == null )
            {
                return false;
            }
            string motionInstructionName = instructionTemplate.Name;

            //Instruction description
            RsInstructionDescription instructionDescription = task.InstructionDescriptions[motionInstructionName];
            if ( instructionDescription == null )
            {
                return false;
            }

            //Check current active motion
            foreach ( RsInstructionParameterGroup group in instructionDescription.InstructionParameterGroups )
            {
                foreach ( RsInstructionParameter param in group.InstructionParameters )
                {
                    if ( param.DataType == datatype )
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Get the PointType of the current motiontype of the active template
        /// </summary>
        public static RsPointType GetMoveInstructionPointTypeForActiveTemplate ( )
        {
            Station station = Station.ActiveStation;
            if ( station == null )
            {
                return RsPointType.None;
            }
            RsTask task = station.ActiveTask;
            if ( task == null )
            {
                return RsPointType.None;
            }
            RsProcessDefinition processDefinition = task.ActiveProcessDefinition;
            if ( processDefinition == null )
            {
                return RsPointType.None;
            }
            RsProcessTemplate template = processDefinition.ActiveProcessTemplate;
            if ( template == null )
            {
                return RsPointType.None;
            }

            //Instruction template
            RsInstructionTemplate instructionTemplate = template.GetTemplate ( template.ActiveMotionType );
            if ( instructionTemplate == null )
            {
                return RsPointType.None;
            }
            string motionInstructionName = instructionTemplate.Name;

            //Instruction description
            RsInstructionDescription instructionDescription = task.InstructionDescriptions[motionInstructionName];
            if ( instructionDescription == null )
            {
                return RsPointType.None;
            }

            //Check current active motion
            foreach ( RsInstructionParameterGroup group in instructionDescription.InstructionParameterGroups )
            {
                foreach ( RsInstructionParameter param in group.InstructionParameters )
                {
                    // The first In or InOut parameter in group and parameter order wins;
                    // parameters with other point types are skipped.
                    if ( ( param.PointType == RsPointType.In ) ||
                        ( param.PointType == RsPointType.InOut ) )
                    {
                        return param.PointType;
                    }
                }
            }
            return RsPointType.None;
        }


        /// <summary>
        /// Get the name of the data type of the parameter that matches the controller argument
        /// </summary>
        /// <param name="arg">The argument to get the data type for. 
        /// This one must be a part of a move instruction</param>
        /// <returns>The data type name, or null if no matching parameter is found</returns>
        public static string GetDataTypeNameForMoveInstructionArgument ( RsInstructionArgument arg )
        {
            RsInstructionParameter param = GetParameterFromArgument ( arg );
            if ( param == null )
            {
                return null;
            }
            return param.DataType;
        }

        /// <summary>
        /// Finds the parameter by argument name in the description of the owning instruction; the
        /// first match wins.
        /// </summary>
        public static RsInstructionParameter GetParameterFromArgument ( RsInstructionArgument arg )
        {
            if ( arg == null )
            {
                return null;
            }
            //Get the parent
            RsInstruction instr = arg.Parent as RsInstruction;
            if ( instr == null )
            {
                return null;
            }
            //Get the 'owner' of the parent. Look for move instructions up to proc level
            RsPathProcedure currentproc = instr.Parent as RsPathProcedure;
            if ( currentproc == null )
            {
                return null;
            }
            RsTask task = currentproc.Parent as RsTask;
            if ( task == null )
            {
                return null;
            }

            //Get the instruction name
            string instructionName = instr.Name;
            RsInstructionDescription instructionDescription = task.InstructionDescriptions[instructionName];
            if ( instructionDescription == null )
            {
                return null;
            }
            foreach ( RsInstructionParameterGroup group in instructionDescription.InstructionParameterGroups )
            {
                foreach ( RsInstructionParameter param in group.InstructionParameters )
                {
                    if ( param.Name == arg.Name )
                    {
                        return param;
                    }
                }
            }

            //No parameter of the instruction matches the argument
            return null;
        }


        /// <summary>
        /// Check if changing motion/process template may result in destroying synchronized reference data.
        /// From the description:
        /// Warning: motion instructions will be converted. If changing process template/motion type, 
        /// Some data may be lost!
        /// Synchronized Reference Data of Motion Instructions will be lost!
        /// Are you sure you want to continue?
        /// </summary>
        /// <param name="instruction">The instruction from the 'source'</param>
        /// <returns>The parameters that have synchronized reference data</returns>
        public static List<RsInstructionParameter> GetSyncRefDataParameters ( RsInstruction instruction )
        {
            // Returned empty when the instruction has no description in the task.
            List<RsInstructionParameter> parameters = new List<RsInstructionParameter>();

            RsTask task = ObjectServices.GetParentOfType<RsTask> ( instruction );

            //Find the instruction template for this instruction
            RsInstructionDescription instructionDescription = task.InstructionDescriptions[instruction.Name];
            if ( instructionDescription == null )
            {
                return parameters;
            }

            //Check if there is any required synced ref data. Otherwise we can just 
            //as well not change anything!
            foreach ( RsInstructionParameterGroup group in instructionDescription.InstructionParameterGroups )
            {
                foreach ( RsInstructionParameter param in group.InstructionParameters )
                {
                    //Only parameters without a point type are checked for synced reference data
                    if ( ( param.PointType == RsPointType.None ) &&
                        ( param.SyncReferencedData ) )
                    {
                        //Found a synced reference data
                        parameters.Add ( param );
                    }
                }
            }
            return parameters;
        }

        /// <summary>
        /// Change motion template AND process template
        /// </summary>
        /// <param name="templateList">List of ProcessDefinitionAndTemplatePair items holding
        ///                             the process definition, the process template
        ///                             and the motion type</param>
        /// <returns>True if the user selected a new template</returns>
        static bool UseAnotherProcessTemplate ( ArrayList templateList, string datatype )
        {
            if ( templateList == null )
            {
                return false;
            }
            if ( templateList.Count == 0 )
            {
                return false;
            }

            Station station = Station.ActiveStation;
            if ( station == null )
            {
                return false;
            }
            RsTask task = station.ActiveTask;
            if ( task == null )
            {
                return false;
            }

            using SelectNewProcessTemplateDialog dlg = new SelectNewProcessTemplateDialog ( templateList );
            // Modal; the template only changes when the user confirms with OK.
            dlg.ShowDialog ( UIEnvironment.MainWindow );
            if ( dlg.DialogResult == System.Windows.Forms.DialogResult.OK )
            {
                ProcessDefinitionAndTemplatePair pair = dlg.SelectedPair;
                //1. Process Definition
                task.ActiveProcessDefinition = pair.ProcessDefinition;

                //2. Process template
                task.ActiveProcessDefinition.ActiveProcessTemplate = pair.ProcessTemplate;

                //3. Motion Type
                task.ActiveProcessDefinition.ActiveProcessTemplate.ActiveMotionType = pair.MotionType;

                Logger.AddMessage ( new LogMessage ( ElementCommands.ACTIVE_TEMPLATE_CHANGED + " <" + pair.ProcessTemplate.Name + ">" ) );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check if other process template than the active one supports the data type
        /// </summary>
        static ArrayList CheckForTemplatesThatSupportsUsedDataType ( string datatype )
        {
            Station station = Station.ActiveStation;
            if ( station == null )
            {
                return null;
            }

            RsTask task = station.ActiveTask;
            if ( task == null )
            {
                return null;
            }

            // Empty when nothing matches; null only when there is no active station or task. The
            // caller treats both alike.
            ArrayList matches = new ArrayList();

            foreach ( RsProcessDefinition def in task.ProcessDefinitions )
            {
                foreach ( RsProcessTemplate template in def.ProcessTemplates )
                {
                    //Two motion types to check
                    MotionType[] motiontypes = new MotionType[] { MotionType.Joint, MotionType.Linear };
                    foreach ( MotionType motionType in motiontypes )
                    {
                        RsInstructionTemplate instructionTemplate = template.GetTemplate ( motionType );
                        if ( instructionTemplate == null )
                        {
                            continue;
                        }
                        string motionInstructionName = instructionTemplate.Name;
                        //Instruction description
                        RsInstructionDescription instructionDescription = task.InstructionDescriptions[motionInstructionName];
                        if ( instructionDescription == null )
                        {
                            continue;
                        }
                        //Check the motion type
                        foreach ( RsInstructionParameterGroup group in instructionDescription.InstructionParameterGroups )
                        {
                            foreach ( RsInstructionParameter param in group.InstructionParameters )
                            {
                                // Deduplicates by template and motion type, since several
                                // parameters of one instruction can share the data type.
                                if ( param.DataType == datatype && !matches.Cast<ProcessDefinitionAndTemplatePair>().Any ( p => p.ProcessTemplate == template && p.MotionType == motionType ) )
                                {
                                    //This process def and process template match.
                                    matches.Add ( new ProcessDefinitionAndTemplatePair ( def, template, motionType ) );
                                }
                            }
                        }
                    }
                }
            }

            return matches;
        }
    }
}
