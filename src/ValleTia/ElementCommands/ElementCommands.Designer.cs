namespace ValleTia.ElementCommands {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ElementCommands {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ElementCommands() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValleTia.ElementCommands.ElementCommands", typeof(ElementCommands).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ACTIVE_TEMPLATE_CHANGED {
            get {
                return ResourceManager.GetString("ACTIVE_TEMPLATE_CHANGED", resourceCulture);
            }
        }
        
        internal static string ActivePath {
            get {
                return ResourceManager.GetString("ActivePath", resourceCulture);
            }
        }
        
        internal static string ActiveProcess {
            get {
                return ResourceManager.GetString("ActiveProcess", resourceCulture);
            }
        }
        
        internal static string ActiveTask {
            get {
                return ResourceManager.GetString("ActiveTask", resourceCulture);
            }
        }
        
        internal static string ActiveTool {
            get {
                return ResourceManager.GetString("ActiveTool", resourceCulture);
            }
        }
        
        internal static string ActiveWorkObject {
            get {
                return ResourceManager.GetString("ActiveWorkObject", resourceCulture);
            }
        }
        
        internal static string ADD_TARGETS_TO_PATH_FAILED {
            get {
                return ResourceManager.GetString("ADD_TARGETS_TO_PATH_FAILED", resourceCulture);
            }
        }
        
        internal static string Advanced {
            get {
                return ResourceManager.GetString("Advanced", resourceCulture);
            }
        }
        
        internal static string AskUseExistingData {
            get {
                return ResourceManager.GetString("AskUseExistingData", resourceCulture);
            }
        }
        
        internal static string AUTO_CONFIGURATION_APP {
            get {
                return ResourceManager.GetString("AUTO_CONFIGURATION_APP", resourceCulture);
            }
        }
        
        internal static string AUTOCONFIG_NEW_TARGET_HEADER {
            get {
                return ResourceManager.GetString("AUTOCONFIG_NEW_TARGET_HEADER", resourceCulture);
            }
        }
        
        internal static string AUTOCONFIG_NEW_TARGET_MESSAGE {
            get {
                return ResourceManager.GetString("AUTOCONFIG_NEW_TARGET_MESSAGE", resourceCulture);
            }
        }
        
        internal static string AUTOCONFIGURATION_DONE {
            get {
                return ResourceManager.GetString("AUTOCONFIGURATION_DONE", resourceCulture);
            }
        }
        
        internal static string CIRCULAR_INSTRUCTION_FIRST_IN_PATH_CANT_BE_VISUALIZED {
            get {
                return ResourceManager.GetString("CIRCULAR_INSTRUCTION_FIRST_IN_PATH_CANT_BE_VISUALIZED", resourceCulture);
            }
        }
        
        internal static string CMD_COPY_INSTRUCTION_TO_PATH {
            get {
                return ResourceManager.GetString("CMD_COPY_INSTRUCTION_TO_PATH", resourceCulture);
            }
        }
        
        internal static string CMD_COPY_PATH_TO_TASK {
            get {
                return ResourceManager.GetString("CMD_COPY_PATH_TO_TASK", resourceCulture);
            }
        }
        
        internal static string CMD_COPY_TARGET_TO_WOBJ {
            get {
                return ResourceManager.GetString("CMD_COPY_TARGET_TO_WOBJ", resourceCulture);
            }
        }
        
        internal static string CMD_COPY_TASK_CONTENT {
            get {
                return ResourceManager.GetString("CMD_COPY_TASK_CONTENT", resourceCulture);
            }
        }
        
        internal static string CMD_COPY_TOOLDATA_TO_TASK {
            get {
                return ResourceManager.GetString("CMD_COPY_TOOLDATA_TO_TASK", resourceCulture);
            }
        }
        
        internal static string CMD_COPY_WORKOBJECT_TO_TASK {
            get {
                return ResourceManager.GetString("CMD_COPY_WORKOBJECT_TO_TASK", resourceCulture);
            }
        }
        
        internal static string CMD_MOVE_INSTRUCTION_TO_PATH {
            get {
                return ResourceManager.GetString("CMD_MOVE_INSTRUCTION_TO_PATH", resourceCulture);
            }
        }
        
        internal static string CMD_MOVE_PATH_TO_TASK {
            get {
                return ResourceManager.GetString("CMD_MOVE_PATH_TO_TASK", resourceCulture);
            }
        }
        
        internal static string CMD_MOVE_TARGET_TO_WOBJ {
            get {
                return ResourceManager.GetString("CMD_MOVE_TARGET_TO_WOBJ", resourceCulture);
            }
        }
        
        internal static string CMD_MOVE_TASK_CONTENT {
            get {
                return ResourceManager.GetString("CMD_MOVE_TASK_CONTENT", resourceCulture);
            }
        }
        
        internal static string CMD_MOVE_TOOLDATA_TO_TASK {
            get {
                return ResourceManager.GetString("CMD_MOVE_TOOLDATA_TO_TASK", resourceCulture);
            }
        }
        
        internal static string CMD_MOVE_WORKOBJECT_TO_TASK {
            get {
                return ResourceManager.GetString("CMD_MOVE_WORKOBJECT_TO_TASK", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_ASSIGNED_TO {
            get {
                return ResourceManager.GetString("CONFIGURATION_ASSIGNED_TO", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_CMD_FAILED_CORRUPT_DATA {
            get {
                return ResourceManager.GetString("CONFIGURATION_CMD_FAILED_CORRUPT_DATA", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_FIRST_CIRCULAR {
            get {
                return ResourceManager.GetString("CONFIGURATION_FIRST_CIRCULAR", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_JUMPTO_FAILED {
            get {
                return ResourceManager.GetString("CONFIGURATION_JUMPTO_FAILED", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_OUT_REACH {
            get {
                return ResourceManager.GetString("CONFIGURATION_OUT_REACH", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_TARGET_FAILED {
            get {
                return ResourceManager.GetString("CONFIGURATION_TARGET_FAILED", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_TARGET_UNREACH {
            get {
                return ResourceManager.GetString("CONFIGURATION_TARGET_UNREACH", resourceCulture);
            }
        }
        
        internal static string CONVERT_FRAME_TO_WORKOBJECT_FAILED {
            get {
                return ResourceManager.GetString("CONVERT_FRAME_TO_WORKOBJECT_FAILED", resourceCulture);
            }
        }
        
        internal static string CONVERT_FRAME_TO_WORKOBJECT_SUCCEEDED {
            get {
                return ResourceManager.GetString("CONVERT_FRAME_TO_WORKOBJECT_SUCCEEDED", resourceCulture);
            }
        }
        
        internal static string CONVERT_TARGET_TO_WORKOBJECT_FAILED {
            get {
                return ResourceManager.GetString("CONVERT_TARGET_TO_WORKOBJECT_FAILED", resourceCulture);
            }
        }
        
        internal static string CONVERT_TARGET_TO_WORKOBJECT_MESSAGE {
            get {
                return ResourceManager.GetString("CONVERT_TARGET_TO_WORKOBJECT_MESSAGE", resourceCulture);
            }
        }
        
        internal static string CONVERT_TARGET_TO_WORKOBJECT_SUCCEEDED {
            get {
                return ResourceManager.GetString("CONVERT_TARGET_TO_WORKOBJECT_SUCCEEDED", resourceCulture);
            }
        }
        
        internal static string COPY_INSTRUCTION_TO_PATH_FAILED {
            get {
                return ResourceManager.GetString("COPY_INSTRUCTION_TO_PATH_FAILED", resourceCulture);
            }
        }
        
        internal static string COPY_PATH_TO_TASK_FAILED {
            get {
                return ResourceManager.GetString("COPY_PATH_TO_TASK_FAILED", resourceCulture);
            }
        }
        
        internal static string COPY_TARGET_TO_WOBJ_FAILED {
            get {
                return ResourceManager.GetString("COPY_TARGET_TO_WOBJ_FAILED", resourceCulture);
            }
        }
        
        internal static string COPY_TASK_CONTENT_FAILED {
            get {
                return ResourceManager.GetString("COPY_TASK_CONTENT_FAILED", resourceCulture);
            }
        }
        
        internal static string COPY_TASKDATA_WORKOBJECT_BF_CHANGED {
            get {
                return ResourceManager.GetString("COPY_TASKDATA_WORKOBJECT_BF_CHANGED", resourceCulture);
            }
        }
        
        internal static string COPY_TOOL_TO_TASK_FAILED {
            get {
                return ResourceManager.GetString("COPY_TOOL_TO_TASK_FAILED", resourceCulture);
            }
        }
        
        internal static string COPY_WOBJ_TO_TASK {
            get {
                return ResourceManager.GetString("COPY_WOBJ_TO_TASK", resourceCulture);
            }
        }
        
        internal static string COPY_WOBJ_TO_TASK_FAILED {
            get {
                return ResourceManager.GetString("COPY_WOBJ_TO_TASK_FAILED", resourceCulture);
            }
        }
        
        internal static string COULD_NOT_GENERATE_UNIQUE_NAME {
            get {
                return ResourceManager.GetString("COULD_NOT_GENERATE_UNIQUE_NAME", resourceCulture);
            }
        }
        
        internal static string CREATE_INSTRUCTION_FAILED {
            get {
                return ResourceManager.GetString("CREATE_INSTRUCTION_FAILED", resourceCulture);
            }
        }
        
        internal static string CREATE_NEW_TARGETS_MESSAGE {
            get {
                return ResourceManager.GetString("CREATE_NEW_TARGETS_MESSAGE", resourceCulture);
            }
        }
        
        internal static string CREATE_NEW_TARGETS_TITLE {
            get {
                return ResourceManager.GetString("CREATE_NEW_TARGETS_TITLE", resourceCulture);
            }
        }
        
        internal static string DECLARATION_SUCCESSFULLY_REMOVED {
            get {
                return ResourceManager.GetString("DECLARATION_SUCCESSFULLY_REMOVED", resourceCulture);
            }
        }
        
        internal static string DESCRIPTION_MISSING_IN_DESTINATION_TASK {
            get {
                return ResourceManager.GetString("DESCRIPTION_MISSING_IN_DESTINATION_TASK", resourceCulture);
            }
        }
        
        internal static string DIFFERENT_TOOL {
            get {
                return ResourceManager.GetString("DIFFERENT_TOOL", resourceCulture);
            }
        }
        
        internal static string DIFFERENT_WORKOBJECT {
            get {
                return ResourceManager.GetString("DIFFERENT_WORKOBJECT", resourceCulture);
            }
        }
        
        internal static string DONT_SHOW_ABOUT_THIS_AGAIN {
            get {
                return ResourceManager.GetString("DONT_SHOW_ABOUT_THIS_AGAIN", resourceCulture);
            }
        }
        
        internal static string ECS_MOTIONTYPE_NOT_SUPPORTED {
            get {
                return ResourceManager.GetString("ECS_MOTIONTYPE_NOT_SUPPORTED", resourceCulture);
            }
        }
        
        internal static string ECS_NO_ACTIVE_PROCESS_DEFINITION {
            get {
                return ResourceManager.GetString("ECS_NO_ACTIVE_PROCESS_DEFINITION", resourceCulture);
            }
        }
        
        internal static string ECS_NO_ACTIVE_PROCESS_TEMPLATE {
            get {
                return ResourceManager.GetString("ECS_NO_ACTIVE_PROCESS_TEMPLATE", resourceCulture);
            }
        }
        
        internal static string ERROR_NO_ZONE {
            get {
                return ResourceManager.GetString("ERROR_NO_ZONE", resourceCulture);
            }
        }
        
        internal static string EXTAX_IN_TASK_WARNING {
            get {
                return ResourceManager.GetString("EXTAX_IN_TASK_WARNING", resourceCulture);
            }
        }
        
        internal static string FAILED_TO_CALCULATE_CONFIGURATIONS {
            get {
                return ResourceManager.GetString("FAILED_TO_CALCULATE_CONFIGURATIONS", resourceCulture);
            }
        }
        
        internal static string INSTRUCTIONS_COPIED_TO_PATH {
            get {
                return ResourceManager.GetString("INSTRUCTIONS_COPIED_TO_PATH", resourceCulture);
            }
        }
        
        internal static string INSTRUCTIONS_MOVED_TO_PATH {
            get {
                return ResourceManager.GetString("INSTRUCTIONS_MOVED_TO_PATH", resourceCulture);
            }
        }
        
        internal static string InstructionTemplate {
            get {
                return ResourceManager.GetString("InstructionTemplate", resourceCulture);
            }
        }
        
        internal static string JOINTTARGET_AND_MOVEINSTRUCTION_CREATED {
            get {
                return ResourceManager.GetString("JOINTTARGET_AND_MOVEINSTRUCTION_CREATED", resourceCulture);
            }
        }
        
        internal static string JOINTTARGET_CREATED {
            get {
                return ResourceManager.GetString("JOINTTARGET_CREATED", resourceCulture);
            }
        }
        
        internal static string JOINTTARGETS_NOT_SUPPORTED {
            get {
                return ResourceManager.GetString("JOINTTARGETS_NOT_SUPPORTED", resourceCulture);
            }
        }
        
        internal static string JUMP_FAILED_CONFIGURATION_NOT_VALID {
            get {
                return ResourceManager.GetString("JUMP_FAILED_CONFIGURATION_NOT_VALID", resourceCulture);
            }
        }
        
        internal static string JUMP_FAILED_NO_VALID_CONFIGURATION_FOUND {
            get {
                return ResourceManager.GetString("JUMP_FAILED_NO_VALID_CONFIGURATION_FOUND", resourceCulture);
            }
        }
        
        internal static string MODPOS_TARGET_UPDATED {
            get {
                return ResourceManager.GetString("MODPOS_TARGET_UPDATED", resourceCulture);
            }
        }
        
        internal static string MOTION_TYPE_CIRCULAR_TEXT {
            get {
                return ResourceManager.GetString("MOTION_TYPE_CIRCULAR_TEXT", resourceCulture);
            }
        }
        
        internal static string MOTION_TYPE_JOINT_TEXT {
            get {
                return ResourceManager.GetString("MOTION_TYPE_JOINT_TEXT", resourceCulture);
            }
        }
        
        internal static string MOTION_TYPE_LINEAR_TEXT {
            get {
                return ResourceManager.GetString("MOTION_TYPE_LINEAR_TEXT", resourceCulture);
            }
        }
        
        internal static string MOVE_INSTRUCTION_TO_PATH_FAILED {
            get {
                return ResourceManager.GetString("MOVE_INSTRUCTION_TO_PATH_FAILED", resourceCulture);
            }
        }
        
        internal static string MOVE_INSTRUCTIONS_CONVERTED_TO_CIRCULAR {
            get {
                return ResourceManager.GetString("MOVE_INSTRUCTIONS_CONVERTED_TO_CIRCULAR", resourceCulture);
            }
        }
        
        internal static string MOVE_PATH_TO_TASK_FAILED {
            get {
                return ResourceManager.GetString("MOVE_PATH_TO_TASK_FAILED", resourceCulture);
            }
        }
        
        internal static string MOVE_TARGET_TO_WOBJ_FAILED {
            get {
                return ResourceManager.GetString("MOVE_TARGET_TO_WOBJ_FAILED", resourceCulture);
            }
        }
        
        internal static string MOVE_TASK_CONENT_FAILED {
            get {
                return ResourceManager.GetString("MOVE_TASK_CONENT_FAILED", resourceCulture);
            }
        }
        
        internal static string MOVE_TASKDATA_DIFFERENT_MECHMODEL {
            get {
                return ResourceManager.GetString("MOVE_TASKDATA_DIFFERENT_MECHMODEL", resourceCulture);
            }
        }
        
        internal static string MOVE_TASKDATA_INSTRUCTIONDESCRIPTIONS_MISSING {
            get {
                return ResourceManager.GetString("MOVE_TASKDATA_INSTRUCTIONDESCRIPTIONS_MISSING", resourceCulture);
            }
        }
        
        internal static string MOVE_TASKDATA_QUESTION_REPOSITION_FIXED_TOOL {
            get {
                return ResourceManager.GetString("MOVE_TASKDATA_QUESTION_REPOSITION_FIXED_TOOL", resourceCulture);
            }
        }
        
        internal static string MOVE_TASKDATA_QUESTION_REPOSITION_TOOLWOBJ {
            get {
                return ResourceManager.GetString("MOVE_TASKDATA_QUESTION_REPOSITION_TOOLWOBJ", resourceCulture);
            }
        }
        
        internal static string MOVE_TASKDATA_QUESTION_REPOSITION_WOBJ {
            get {
                return ResourceManager.GetString("MOVE_TASKDATA_QUESTION_REPOSITION_WOBJ", resourceCulture);
            }
        }
        
        internal static string MOVE_TASKDATA_WORKOBJECT_BF_CHANGED {
            get {
                return ResourceManager.GetString("MOVE_TASKDATA_WORKOBJECT_BF_CHANGED", resourceCulture);
            }
        }
        
        internal static string MOVE_TOOL_TO_TASK_FAILED {
            get {
                return ResourceManager.GetString("MOVE_TOOL_TO_TASK_FAILED", resourceCulture);
            }
        }
        
        internal static string MOVE_WOBJ_TO_TASK {
            get {
                return ResourceManager.GetString("MOVE_WOBJ_TO_TASK", resourceCulture);
            }
        }
        
        internal static string MOVE_WOBJ_TO_TASK_FAILED {
            get {
                return ResourceManager.GetString("MOVE_WOBJ_TO_TASK_FAILED", resourceCulture);
            }
        }
        
        internal static string MOVEINSTRUCTIONS_CREATED {
            get {
                return ResourceManager.GetString("MOVEINSTRUCTIONS_CREATED", resourceCulture);
            }
        }
        
        internal static string NO_TEMPLATE_EXISTS {
            get {
                return ResourceManager.GetString("NO_TEMPLATE_EXISTS", resourceCulture);
            }
        }
        
        internal static string NO_UNUSED_TARGETS_FOUND {
            get {
                return ResourceManager.GetString("NO_UNUSED_TARGETS_FOUND", resourceCulture);
            }
        }
        
        internal static string NO_VALID_CONFIGURATIONS_FOUND {
            get {
                return ResourceManager.GetString("NO_VALID_CONFIGURATIONS_FOUND", resourceCulture);
            }
        }
        
        internal static string NOT_STORED_EXTAX_VALUES {
            get {
                return ResourceManager.GetString("NOT_STORED_EXTAX_VALUES", resourceCulture);
            }
        }
        
        internal static string NOT_STORED_ROBOT_CONFIG {
            get {
                return ResourceManager.GetString("NOT_STORED_ROBOT_CONFIG", resourceCulture);
            }
        }
        
        internal static string NOTIFY_DEFAULT_DATA_NOT_RECOMMENDED {
            get {
                return ResourceManager.GetString("NOTIFY_DEFAULT_DATA_NOT_RECOMMENDED", resourceCulture);
            }
        }
        
        internal static string NOTIFY_DEFAULT_DATAS_NOT_RECOMMENDED {
            get {
                return ResourceManager.GetString("NOTIFY_DEFAULT_DATAS_NOT_RECOMMENDED", resourceCulture);
            }
        }
        
        internal static string NOTIFY_NEW_INSTR_WITH_DEFAULT_DATA {
            get {
                return ResourceManager.GetString("NOTIFY_NEW_INSTR_WITH_DEFAULT_DATA", resourceCulture);
            }
        }
        
        internal static string NOTIFY_NEW_INSTR_WITH_DEFAULT_DATAS {
            get {
                return ResourceManager.GetString("NOTIFY_NEW_INSTR_WITH_DEFAULT_DATAS", resourceCulture);
            }
        }
        
        internal static string OPTIMIZECONFIGURATION_DONE {
            get {
                return ResourceManager.GetString("OPTIMIZECONFIGURATION_DONE", resourceCulture);
            }
        }
        
        internal static string PATH_COPIED_TO_TASK {
            get {
                return ResourceManager.GetString("PATH_COPIED_TO_TASK", resourceCulture);
            }
        }
        
        internal static string PATH_CREATED_MESSAGE {
            get {
                return ResourceManager.GetString("PATH_CREATED_MESSAGE", resourceCulture);
            }
        }
        
        internal static string PATH_MOVED_TO_TASK {
            get {
                return ResourceManager.GetString("PATH_MOVED_TO_TASK", resourceCulture);
            }
        }
        
        internal static string PATH_NO_ZONES_REDUCED {
            get {
                return ResourceManager.GetString("PATH_NO_ZONES_REDUCED", resourceCulture);
            }
        }
        
        internal static string PATH_POPUP_FIRST {
            get {
                return ResourceManager.GetString("PATH_POPUP_FIRST", resourceCulture);
            }
        }
        
        internal static string PATH_POPUP_LAST {
            get {
                return ResourceManager.GetString("PATH_POPUP_LAST", resourceCulture);
            }
        }
        
        internal static string PATH_REDUCED_ZONES {
            get {
                return ResourceManager.GetString("PATH_REDUCED_ZONES", resourceCulture);
            }
        }
        
        internal static string PROCESS_DEF_HEADER {
            get {
                return ResourceManager.GetString("PROCESS_DEF_HEADER", resourceCulture);
            }
        }
        
        internal static string QUESTION_CONTINUE_WITH_OPERATION {
            get {
                return ResourceManager.GetString("QUESTION_CONTINUE_WITH_OPERATION", resourceCulture);
            }
        }
        
        internal static string QUESTION_USE_DEFAULT_SYNC_LOCATION {
            get {
                return ResourceManager.GetString("QUESTION_USE_DEFAULT_SYNC_LOCATION", resourceCulture);
            }
        }
        
        internal static string REFERENCED_DATA_COPIED_TO_TASK {
            get {
                return ResourceManager.GetString("REFERENCED_DATA_COPIED_TO_TASK", resourceCulture);
            }
        }
        
        internal static string REFERENCED_TARGET_COPIED {
            get {
                return ResourceManager.GetString("REFERENCED_TARGET_COPIED", resourceCulture);
            }
        }
        
        internal static string REMOVE_UNUSED_TARGETS_SUCCESS {
            get {
                return ResourceManager.GetString("REMOVE_UNUSED_TARGETS_SUCCESS", resourceCulture);
            }
        }
        
        internal static string REPOS_QUESTION {
            get {
                return ResourceManager.GetString("REPOS_QUESTION", resourceCulture);
            }
        }
        
        internal static string REPOS_TITLE {
            get {
                return ResourceManager.GetString("REPOS_TITLE", resourceCulture);
            }
        }
        
        internal static string RequiredArgumentDefault {
            get {
                return ResourceManager.GetString("RequiredArgumentDefault", resourceCulture);
            }
        }
        
        internal static string RequiredArgumentEmpty {
            get {
                return ResourceManager.GetString("RequiredArgumentEmpty", resourceCulture);
            }
        }
        
        internal static string REVERSE_PATH {
            get {
                return ResourceManager.GetString("REVERSE_PATH", resourceCulture);
            }
        }
        
        internal static string REVERSE_PATH_ABORTED {
            get {
                return ResourceManager.GetString("REVERSE_PATH_ABORTED", resourceCulture);
            }
        }
        
        internal static string REVERSE_PATH_ACTION_QUESTION {
            get {
                return ResourceManager.GetString("REVERSE_PATH_ACTION_QUESTION", resourceCulture);
            }
        }
        
        internal static string REVERSE_PATH_JOINT_TARGET_ERROR {
            get {
                return ResourceManager.GetString("REVERSE_PATH_JOINT_TARGET_ERROR", resourceCulture);
            }
        }
        
        internal static string REVERSE_PATH_LOGGER_ERROR {
            get {
                return ResourceManager.GetString("REVERSE_PATH_LOGGER_ERROR", resourceCulture);
            }
        }
        
        internal static string REVERSE_PATH_LOGGER_SUCCESS {
            get {
                return ResourceManager.GetString("REVERSE_PATH_LOGGER_SUCCESS", resourceCulture);
            }
        }
        
        internal static string REVERSE_PATH_NO_VC {
            get {
                return ResourceManager.GetString("REVERSE_PATH_NO_VC", resourceCulture);
            }
        }
        
        internal static string REVERSE_PATH_OUTSIDE_LIMITS {
            get {
                return ResourceManager.GetString("REVERSE_PATH_OUTSIDE_LIMITS", resourceCulture);
            }
        }
        
        internal static string REVERSE_PATH_VRT_NAME {
            get {
                return ResourceManager.GetString("REVERSE_PATH_VRT_NAME", resourceCulture);
            }
        }
        
        internal static string REVERSE_PATH_WARN_LOST_ACTION {
            get {
                return ResourceManager.GetString("REVERSE_PATH_WARN_LOST_ACTION", resourceCulture);
            }
        }
        
        internal static string SET_CONFIG {
            get {
                return ResourceManager.GetString("SET_CONFIG", resourceCulture);
            }
        }
        
        internal static string STORED_EXTAX_VALUES {
            get {
                return ResourceManager.GetString("STORED_EXTAX_VALUES", resourceCulture);
            }
        }
        
        internal static string STORED_ROBOT_CONFIG {
            get {
                return ResourceManager.GetString("STORED_ROBOT_CONFIG", resourceCulture);
            }
        }
        
        internal static string TARGET_AND_MOVEINSTRUCTION_CREATED {
            get {
                return ResourceManager.GetString("TARGET_AND_MOVEINSTRUCTION_CREATED", resourceCulture);
            }
        }
        
        internal static string TARGET_CREATED {
            get {
                return ResourceManager.GetString("TARGET_CREATED", resourceCulture);
            }
        }
        
        internal static string TARGETS_COPIED_TO_WOBJ {
            get {
                return ResourceManager.GetString("TARGETS_COPIED_TO_WOBJ", resourceCulture);
            }
        }
        
        internal static string TARGETS_MOVED_TO_WOBJ {
            get {
                return ResourceManager.GetString("TARGETS_MOVED_TO_WOBJ", resourceCulture);
            }
        }
        
        internal static string TASK_CONTENT_COPIED {
            get {
                return ResourceManager.GetString("TASK_CONTENT_COPIED", resourceCulture);
            }
        }
        
        internal static string TASK_CONTENT_MOVED {
            get {
                return ResourceManager.GetString("TASK_CONTENT_MOVED", resourceCulture);
            }
        }
        
        internal static string TASK_NAME_EXISTS {
            get {
                return ResourceManager.GetString("TASK_NAME_EXISTS", resourceCulture);
            }
        }
        
        internal static string TASK_RAPID_WRONG_STATE {
            get {
                return ResourceManager.GetString("TASK_RAPID_WRONG_STATE", resourceCulture);
            }
        }
        
        internal static string TEACH_MI_NO_ACTIVE_PATH {
            get {
                return ResourceManager.GetString("TEACH_MI_NO_ACTIVE_PATH", resourceCulture);
            }
        }
        
        internal static string TEACH_MI_NO_ACTIVE_TASK {
            get {
                return ResourceManager.GetString("TEACH_MI_NO_ACTIVE_TASK", resourceCulture);
            }
        }
        
        internal static string TEACH_MI_NO_ACTIVE_WORK_OBJECT {
            get {
                return ResourceManager.GetString("TEACH_MI_NO_ACTIVE_WORK_OBJECT", resourceCulture);
            }
        }
        
        internal static string TEST_CONFIG {
            get {
                return ResourceManager.GetString("TEST_CONFIG", resourceCulture);
            }
        }
        
        internal static string THE_CALCULATED_CONFIGURATION_COULD_NOT_BE_SET {
            get {
                return ResourceManager.GetString("THE_CALCULATED_CONFIGURATION_COULD_NOT_BE_SET", resourceCulture);
            }
        }
        
        internal static string Tool {
            get {
                return ResourceManager.GetString("Tool", resourceCulture);
            }
        }
        
        internal static string TOOL_COPIED_TO_TASK {
            get {
                return ResourceManager.GetString("TOOL_COPIED_TO_TASK", resourceCulture);
            }
        }
        
        internal static string TOOL_MOVED_TO_TASK {
            get {
                return ResourceManager.GetString("TOOL_MOVED_TO_TASK", resourceCulture);
            }
        }
        
        internal static string UNDO_ACTIVE_COMBOBOX {
            get {
                return ResourceManager.GetString("UNDO_ACTIVE_COMBOBOX", resourceCulture);
            }
        }
        
        internal static string UNDO_ADD_TARGETS_TO_ACTIVE_PATH {
            get {
                return ResourceManager.GetString("UNDO_ADD_TARGETS_TO_ACTIVE_PATH", resourceCulture);
            }
        }
        
        internal static string UNDO_ADD_TARGETS_TO_PATH {
            get {
                return ResourceManager.GetString("UNDO_ADD_TARGETS_TO_PATH", resourceCulture);
            }
        }
        
        internal static string UNDO_CONVERT_TO_MOVEC {
            get {
                return ResourceManager.GetString("UNDO_CONVERT_TO_MOVEC", resourceCulture);
            }
        }
        
        internal static string UNDO_MOVE_TARGET_TO_WOBJ {
            get {
                return ResourceManager.GetString("UNDO_MOVE_TARGET_TO_WOBJ", resourceCulture);
            }
        }
        
        internal static string UNDO_NEW_PATH {
            get {
                return ResourceManager.GetString("UNDO_NEW_PATH", resourceCulture);
            }
        }
        
        internal static string UNDO_NEW_PATH_WITH_TARGETS {
            get {
                return ResourceManager.GetString("UNDO_NEW_PATH_WITH_TARGETS", resourceCulture);
            }
        }
        
        internal static string UNDO_REMOVE_UNUSED_TARGETS {
            get {
                return ResourceManager.GetString("UNDO_REMOVE_UNUSED_TARGETS", resourceCulture);
            }
        }
        
        internal static string UNDO_REVERSE_PATH {
            get {
                return ResourceManager.GetString("UNDO_REVERSE_PATH", resourceCulture);
            }
        }
        
        internal static string UNDO_SET_AS_ACTIVE_PATH {
            get {
                return ResourceManager.GetString("UNDO_SET_AS_ACTIVE_PATH", resourceCulture);
            }
        }
        
        internal static string UNDO_SET_AS_ACTIVE_TASK {
            get {
                return ResourceManager.GetString("UNDO_SET_AS_ACTIVE_TASK", resourceCulture);
            }
        }
        
        internal static string UNDO_SET_AS_ACTIVE_TOOL {
            get {
                return ResourceManager.GetString("UNDO_SET_AS_ACTIVE_TOOL", resourceCulture);
            }
        }
        
        internal static string UNDO_SET_AS_ACTIVE_WORKOBJECT {
            get {
                return ResourceManager.GetString("UNDO_SET_AS_ACTIVE_WORKOBJECT", resourceCulture);
            }
        }
        
        internal static string UNUSED_TARGET_QUESTION {
            get {
                return ResourceManager.GetString("UNUSED_TARGET_QUESTION", resourceCulture);
            }
        }
        
        internal static string VERIFYCONFIGURATION_DONE {
            get {
                return ResourceManager.GetString("VERIFYCONFIGURATION_DONE", resourceCulture);
            }
        }
        
        internal static string ViewRobotAtTargetActive {
            get {
                return ResourceManager.GetString("ViewRobotAtTargetActive", resourceCulture);
            }
        }
        
        internal static string WOBJ_COPIED_TO_TASK {
            get {
                return ResourceManager.GetString("WOBJ_COPIED_TO_TASK", resourceCulture);
            }
        }
        
        internal static string WOBJ_MOVED_TO_TASK {
            get {
                return ResourceManager.GetString("WOBJ_MOVED_TO_TASK", resourceCulture);
            }
        }
        
        internal static string WorkObject {
            get {
                return ResourceManager.GetString("WorkObject", resourceCulture);
            }
        }
    }
}
