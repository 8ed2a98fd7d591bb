using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace TelleVel.Properties
{
    /// <summary>
    /// Strongly typed access to the strings in Resources.resx (embedded as TelleVel.Properties.Resources).
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("TelleVel.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AccessToStringConverter_Convert_N_A
        {
            get { return ResourceManager.GetString("AccessToStringConverter_Convert_N_A", resourceCulture); }
        }

        internal static string AccessToStringConverter_Convert_R
        {
            get { return ResourceManager.GetString("AccessToStringConverter_Convert_R", resourceCulture); }
        }

        internal static string AccessToStringConverter_Convert_R_W
        {
            get { return ResourceManager.GetString("AccessToStringConverter_Convert_R_W", resourceCulture); }
        }

        internal static string AccessToStringConverter_Convert_W
        {
            get { return ResourceManager.GetString("AccessToStringConverter_Convert_W", resourceCulture); }
        }

        internal static string ActionDlgCommand_ActionDlgCommand_You_must_specify_an_Action_T__
        {
            get { return ResourceManager.GetString("ActionDlgCommand_ActionDlgCommand_You_must_specify_an_Action_T__", resourceCulture); }
        }

        internal static string ActualBaseControlsViewModel_EntryName__0____1_____2__
        {
            get { return ResourceManager.GetString("ActualBaseControlsViewModel_EntryName__0____1_____2__", resourceCulture); }
        }

        internal static string ActualBaseControlsViewModel_OnCurrentCellChanged_Invalid_input_
        {
            get { return ResourceManager.GetString("ActualBaseControlsViewModel_OnCurrentCellChanged_Invalid_input_", resourceCulture); }
        }

        internal static string ActualBaseControlsViewModel_OnCurrentCellChanged_od__0___1_
        {
            get { return ResourceManager.GetString("ActualBaseControlsViewModel_OnCurrentCellChanged_od__0___1_", resourceCulture); }
        }

        internal static string ActualBaseControlsViewModel_OnCurrentCellChanged_Unknown_parameter__0_____1_
        {
            get { return ResourceManager.GetString("ActualBaseControlsViewModel_OnCurrentCellChanged_Unknown_parameter__0_____1_", resourceCulture); }
        }

        internal static string ActualBaseControlsViewModel_ParseODFormat_Invalid_OD_format_
        {
            get { return ResourceManager.GetString("ActualBaseControlsViewModel_ParseODFormat_Invalid_OD_format_", resourceCulture); }
        }

        internal static string ActualBaseControlsViewModel_ToolTipText__0____1_____2__
        {
            get { return ResourceManager.GetString("ActualBaseControlsViewModel_ToolTipText__0____1_____2__", resourceCulture); }
        }

        internal static string ActualGroupsViewModel_OnAddActualValuesParameter_Module_Entry__1
        {
            get { return ResourceManager.GetString("ActualGroupsViewModel_OnAddActualValuesParameter_Module_Entry__1", resourceCulture); }
        }

        internal static string ActualModulesViewModel_ActualModulesViewModel_Monitor
        {
            get { return ResourceManager.GetString("ActualModulesViewModel_ActualModulesViewModel_Monitor", resourceCulture); }
        }

        internal static string ActualModulesViewModel_OnAddActualValuesGroup_New_group
        {
            get { return ResourceManager.GetString("ActualModulesViewModel_OnAddActualValuesGroup_New_group", resourceCulture); }
        }

        internal static string ActualModulesViewModel_OnExportActualValueModule__0__avm
        {
            get { return ResourceManager.GetString("ActualModulesViewModel_OnExportActualValueModule__0__avm", resourceCulture); }
        }

        internal static string ActualModulesViewModel_OnExportActualValueModule__avm
        {
            get { return ResourceManager.GetString("ActualModulesViewModel_OnExportActualValueModule__avm", resourceCulture); }
        }

        internal static string ActualModulesViewModel_OnExportActualValueModule_Actual_values_modules___avm
        {
            get { return ResourceManager.GetString("ActualModulesViewModel_OnExportActualValueModule_Actual_values_modules___avm", resourceCulture); }
        }

        internal static string ActualValuesWizardViewModel_ChangeNextButtonText_Finish
        {
            get { return ResourceManager.GetString("ActualValuesWizardViewModel_ChangeNextButtonText_Finish", resourceCulture); }
        }

        internal static string ActualValuesWizardViewModel_WindowCaption_Add_Monitoring_Parameter
        {
            get { return ResourceManager.GetString("ActualValuesWizardViewModel_WindowCaption_Add_Monitoring_Parameter", resourceCulture); }
        }

        internal static string BaseControlViewModel_editItemsButtonCaption_Edit_List___
        {
            get { return ResourceManager.GetString("BaseControlViewModel_editItemsButtonCaption_Edit_List___", resourceCulture); }
        }

        internal static string BlobDataEntry_GetValueAsInt_BLOB_objects_cannot_be_represented_as_string
        {
            get { return ResourceManager.GetString("BlobDataEntry_GetValueAsInt_BLOB_objects_cannot_be_represented_as_string", resourceCulture); }
        }

        internal static string BlobEntity_GetByIdQuery_BLOB_Entries_have_no_own_ID_s
        {
            get { return ResourceManager.GetString("BlobEntity_GetByIdQuery_BLOB_Entries_have_no_own_ID_s", resourceCulture); }
        }

        internal static string BootloaderFakeFatCommand_BootloaderFakeFatCommand_The_header__0__is_not_allowed_
        {
            get { return ResourceManager.GetString("BootloaderFakeFatCommand_BootloaderFakeFatCommand_The_header__0__is_not_allowed_", resourceCulture); }
        }

        internal static string BootloaderGeneralCommand_BootloaderGeneralCommand_The_header_length_has_to_be_8_but_is_
        {
            get { return ResourceManager.GetString("BootloaderGeneralCommand_BootloaderGeneralCommand_The_header_length_has_to_be_8_but_is_", resourceCulture); }
        }

        internal static string BootloaderGeneralCommand_BootloaderGeneralCommand_Unknown_Data_Flash_Command__0__
        {
            get { return ResourceManager.GetString("BootloaderGeneralCommand_BootloaderGeneralCommand_Unknown_Data_Flash_Command__0__", resourceCulture); }
        }

        internal static string BootloaderVersion3Command_BootloaderVersion3Command_The_header_length_has_to_be_32_but_is_
        {
            get { return ResourceManager.GetString("BootloaderVersion3Command_BootloaderVersion3Command_The_header_length_has_to_be_32_but_is_", resourceCulture); }
        }

        internal static string BootloaderVersion3Command_BootloaderVersion3Command_The_header_version_has_to_be_0x0300_but_is__0_
        {
            get { return ResourceManager.GetString("BootloaderVersion3Command_BootloaderVersion3Command_The_header_version_has_to_be_0x0300_but_is__0_", resourceCulture); }
        }

        internal static string CanOpenConsoleViewModel_AddResponse____0__1____2__3_
        {
            get { return ResourceManager.GetString("CanOpenConsoleViewModel_AddResponse____0__1____2__3_", resourceCulture); }
        }

        internal static string CanOpenConsoleViewModel_AddResponse_prefix_ERROR
        {
            get { return ResourceManager.GetString("CanOpenConsoleViewModel_AddResponse_prefix_ERROR", resourceCulture); }
        }

        internal static string CanOpenConsoleViewModel_AddResponse_prefix_WARNING
        {
            get { return ResourceManager.GetString("CanOpenConsoleViewModel_AddResponse_prefix_WARNING", resourceCulture); }
        }

        internal static string CanOpenConsoleViewModel_Default_console_text
        {
            get { return ResourceManager.GetString("CanOpenConsoleViewModel_Default_console_text", resourceCulture); }
        }

        internal static string CanSettingsModuleEntry_CreateDefaultDataEntries_Baudrate
        {
            get { return ResourceManager.GetString("CanSettingsModuleEntry_CreateDefaultDataEntries_Baudrate", resourceCulture); }
        }

        internal static string CanSettingsModuleEntry_CreateDefaultDataEntries_Device_ID
        {
            get { return ResourceManager.GetString("CanSettingsModuleEntry_CreateDefaultDataEntries_Device_ID", resourceCulture); }
        }

        internal static string CommService_DisconnectAdapter_Not_called_from_UI_thread_
        {
            get { return ResourceManager.GetString("CommService_DisconnectAdapter_Not_called_from_UI_thread_", resourceCulture); }
        }

        internal static string CommService_OnDeviceCommException_Adapter_not_available
        {
            get { return ResourceManager.GetString("CommService_OnDeviceCommException_Adapter_not_available", resourceCulture); }
        }

        internal static string CommService_ScanEventHandler_Abort
        {
            get { return ResourceManager.GetString("CommService_ScanEventHandler_Abort", resourceCulture); }
        }

        internal static string CommService_SelectAdapter_Adapter_not_found_
        {
            get { return ResourceManager.GetString("CommService_SelectAdapter_Adapter_not_found_", resourceCulture); }
        }

        internal static string ComplexParametersViewModel_ComplexParametersViewModel_Autosetup
        {
            get { return ResourceManager.GetString("ComplexParametersViewModel_ComplexParametersViewModel_Autosetup", resourceCulture); }
        }

        internal static string ComplexParametersViewModel_ComplexParametersViewModel_CAN_Settings
        {
            get { return ResourceManager.GetString("ComplexParametersViewModel_ComplexParametersViewModel_CAN_Settings", resourceCulture); }
        }

        internal static string ComplexParametersViewModel_ComplexParametersViewModel_CANopen_PDO_Mapping
        {
            get { return ResourceManager.GetString("ComplexParametersViewModel_ComplexParametersViewModel_CANopen_PDO_Mapping", resourceCulture); }
        }

        internal static string ComplexParametersViewModel_ComplexParametersViewModel_Ethernet_Settings
        {
            get { return ResourceManager.GetString("ComplexParametersViewModel_ComplexParametersViewModel_Ethernet_Settings", resourceCulture); }
        }

        internal static string ComplexParametersViewModel_ComplexParametersViewModel_Firmware_Update
        {
            get { return ResourceManager.GetString("ComplexParametersViewModel_ComplexParametersViewModel_Firmware_Update", resourceCulture); }
        }

        internal static string ComplexParametersViewModel_ComplexParametersViewModel_Jog_Console
        {
            get { return ResourceManager.GetString("ComplexParametersViewModel_ComplexParametersViewModel_Jog_Console", resourceCulture); }
        }

        internal static string ComplexParametersViewModel_ComplexParametersViewModel_Memo_Text
        {
            get { return ResourceManager.GetString("ComplexParametersViewModel_ComplexParametersViewModel_Memo_Text", resourceCulture); }
        }

        internal static string ComplexParametersViewModel_ComplexParametersViewModel_Modbus_RTU_Settings
        {
            get { return ResourceManager.GetString("ComplexParametersViewModel_ComplexParametersViewModel_Modbus_RTU_Settings", resourceCulture); }
        }

        internal static string ComplexParametersViewModel_ComplexParametersViewModel_Motion_Test
        {
            get { return ResourceManager.GetString("ComplexParametersViewModel_ComplexParametersViewModel_Motion_Test", resourceCulture); }
        }

        internal static string ComplexParametersViewModel_ComplexParametersViewModel_NanoJ_Control
        {
            get { return ResourceManager.GetString("ComplexParametersViewModel_ComplexParametersViewModel_NanoJ_Control", resourceCulture); }
        }

        internal static string ComplexParametersViewModel_OnAddControlCommand_Please_select_complex_control_
        {
            get { return ResourceManager.GetString("ComplexParametersViewModel_OnAddControlCommand_Please_select_complex_control_", resourceCulture); }
        }

        internal static string CreateFromTemplateViewModel_OnCreateProjectClick_NoProjectName_MessageBox_Caption
        {
            get { return ResourceManager.GetString("CreateFromTemplateViewModel_OnCreateProjectClick_NoProjectName_MessageBox_Caption", resourceCulture); }
        }

        internal static string CreateFromTemplateViewModel_OnCreateProjectClick_NoProjectName_MessageBox_Text
        {
            get { return ResourceManager.GetString("CreateFromTemplateViewModel_OnCreateProjectClick_NoProjectName_MessageBox_Text", resourceCulture); }
        }

        internal static string CreateFromTemplateViewModel_OnCreateProjectClick_NoTemplateSeleced_MessageBox_Caption
        {
            get { return ResourceManager.GetString("CreateFromTemplateViewModel_OnCreateProjectClick_NoTemplateSeleced_MessageBox_Caption", resourceCulture); }
        }

        internal static string CreateFromTemplateViewModel_OnCreateProjectClick_NoTemplateSeleced_MessageBox_Text
        {
            get { return ResourceManager.GetString("CreateFromTemplateViewModel_OnCreateProjectClick_NoTemplateSeleced_MessageBox_Text", resourceCulture); }
        }

        internal static string CreateFromTemplateViewModel_OnDeleteCustomTemplate_DeletionConformationMessageBox_Caption
        {
            get { return ResourceManager.GetString("CreateFromTemplateViewModel_OnDeleteCustomTemplate_DeletionConformationMessageBox_Caption", resourceCulture); }
        }

        internal static string CreateFromTemplateViewModel_OnDeleteCustomTemplate_DeletionConformationMessageBox_Text
        {
            get { return ResourceManager.GetString("CreateFromTemplateViewModel_OnDeleteCustomTemplate_DeletionConformationMessageBox_Text", resourceCulture); }
        }

        internal static string CreateFromTemplateViewModel_OnSelectedItemChanged_ProjectNameTemplate
        {
            get { return ResourceManager.GetString("CreateFromTemplateViewModel_OnSelectedItemChanged_ProjectNameTemplate", resourceCulture); }
        }

        internal static string DataEntry_GetValueAsString__0__________E_00
        {
            get { return ResourceManager.GetString("DataEntry_GetValueAsString__0__________E_00", resourceCulture); }
        }

        internal static string DataEntry_GetValueAsString_G9
        {
            get { return ResourceManager.GetString("DataEntry_GetValueAsString_G9", resourceCulture); }
        }

        internal static string DataEntry_SetValueFromInt_The_Data_entries_of_type__0__doesn_t_support_integer_values_
        {
            get { return ResourceManager.GetString("DataEntry_SetValueFromInt_The_Data_entries_of_type__0__doesn_t_support_integer_values_", resourceCulture); }
        }

        internal static string DataEntry_SetValueFromString_The_Data_entries_of_type__0__doesn_t_support_set_from_string_
        {
            get { return ResourceManager.GetString("DataEntry_SetValueFromString_The_Data_entries_of_type__0__doesn_t_support_set_from_string_", resourceCulture); }
        }

        internal static string DataStructure_version__1_0
        {
            get { return ResourceManager.GetString("DataStructure_version__1_0", resourceCulture); }
        }

        internal static string DataStructureEntity_InsertQuery_yyyy_MM_dd_HH_mm_ss
        {
            get { return ResourceManager.GetString("DataStructureEntity_InsertQuery_yyyy_MM_dd_HH_mm_ss", resourceCulture); }
        }

        internal static string delete
        {
            get { return ResourceManager.GetString("delete", resourceCulture); }
        }

        internal static string DeviceDescriptorBusIdKeys_GetKey_INVALID
        {
            get { return ResourceManager.GetString("DeviceDescriptorBusIdKeys_GetKey_INVALID", resourceCulture); }
        }

        internal static string DeviceSystemInfoViewModel_ConfigMode_Active
        {
            get { return ResourceManager.GetString("DeviceSystemInfoViewModel_ConfigMode_Active", resourceCulture); }
        }

        internal static string DeviceSystemInfoViewModel_ConfigMode_Inactive
        {
            get { return ResourceManager.GetString("DeviceSystemInfoViewModel_ConfigMode_Inactive", resourceCulture); }
        }

        internal static string DeviceSystemInfoViewModel_ControllerErrorDescription__0_X4_
        {
            get { return ResourceManager.GetString("DeviceSystemInfoViewModel_ControllerErrorDescription__0_X4_", resourceCulture); }
        }

        internal static string DeviceSystemInfoViewModel_ControllerErrorDescription__0x_0____1_
        {
            get { return ResourceManager.GetString("DeviceSystemInfoViewModel_ControllerErrorDescription__0x_0____1_", resourceCulture); }
        }

        internal static string DeviceSystemInfoViewModel_ControllerErrorDescription_No_Error
        {
            get { return ResourceManager.GetString("DeviceSystemInfoViewModel_ControllerErrorDescription_No_Error", resourceCulture); }
        }

        internal static string DeviceSystemInfoViewModel_GetDeviceName__0___ID___1__
        {
            get { return ResourceManager.GetString("DeviceSystemInfoViewModel_GetDeviceName__0___ID___1__", resourceCulture); }
        }

        internal static string DeviceSystemInfoViewModel_NanoJStatusText_Error
        {
            get { return ResourceManager.GetString("DeviceSystemInfoViewModel_NanoJStatusText_Error", resourceCulture); }
        }

        internal static string DeviceSystemInfoViewModel_NanoJStatusText_OFF
        {
            get { return ResourceManager.GetString("DeviceSystemInfoViewModel_NanoJStatusText_OFF", resourceCulture); }
        }

        internal static string DeviceSystemInfoViewModel_NanoJStatusText_RUN
        {
            get { return ResourceManager.GetString("DeviceSystemInfoViewModel_NanoJStatusText_RUN", resourceCulture); }
        }

        internal static string errorNanolib_0x05030000
        {
            get { return ResourceManager.GetString("errorNanolib_0x05030000", resourceCulture); }
        }

        internal static string errorNanolib_0x05040000
        {
            get { return ResourceManager.GetString("errorNanolib_0x05040000", resourceCulture); }
        }

        internal static string errorNanolib_0x05040001
        {
            get { return ResourceManager.GetString("errorNanolib_0x05040001", resourceCulture); }
        }

        internal static string errorNanolib_0x05040002
        {
            get { return ResourceManager.GetString("errorNanolib_0x05040002", resourceCulture); }
        }

        internal static string errorNanolib_0x05040003
        {
            get { return ResourceManager.GetString("errorNanolib_0x05040003", resourceCulture); }
        }

        internal static string errorNanolib_0x05040004
        {
            get { return ResourceManager.GetString("errorNanolib_0x05040004", resourceCulture); }
        }

        internal static string errorNanolib_0x05040005
        {
            get { return ResourceManager.GetString("errorNanolib_0x05040005", resourceCulture); }
        }

        internal static string errorNanolib_0x06010000
        {
            get { return ResourceManager.GetString("errorNanolib_0x06010000", resourceCulture); }
        }

        internal static string errorNanolib_0x06010001
        {
            get { return ResourceManager.GetString("errorNanolib_0x06010001", resourceCulture); }
        }

        internal static string errorNanolib_0x06010002
        {
            get { return ResourceManager.GetString("errorNanolib_0x06010002", resourceCulture); }
        }

        internal static string errorNanolib_0x06020000
        {
            get { return ResourceManager.GetString("errorNanolib_0x06020000", resourceCulture); }
        }

        internal static string errorNanolib_0x06040041
        {
            get { return ResourceManager.GetString("errorNanolib_0x06040041", resourceCulture); }
        }

        internal static string errorNanolib_0x06040042
        {
            get { return ResourceManager.GetString("errorNanolib_0x06040042", resourceCulture); }
        }

        internal static string errorNanolib_0x06040043
        {
            get { return ResourceManager.GetString("errorNanolib_0x06040043", resourceCulture); }
        }

        internal static string errorNanolib_0x06040047
        {
            get { return ResourceManager.GetString("errorNanolib_0x06040047", resourceCulture); }
        }

        internal static string errorNanolib_0x06060000
        {
            get { return ResourceManager.GetString("errorNanolib_0x06060000", resourceCulture); }
        }

        internal static string errorNanolib_0x06070010
        {
            get { return ResourceManager.GetString("errorNanolib_0x06070010", resourceCulture); }
        }

        internal static string errorNanolib_0x06070012
        {
            get { return ResourceManager.GetString("errorNanolib_0x06070012", resourceCulture); }
        }

        internal static string errorNanolib_0x06070013
        {
            get { return ResourceManager.GetString("errorNanolib_0x06070013", resourceCulture); }
        }

        internal static string errorNanolib_0x06090011
        {
            get { return ResourceManager.GetString("errorNanolib_0x06090011", resourceCulture); }
        }

        internal static string errorNanolib_0x06090030
        {
            get { return ResourceManager.GetString("errorNanolib_0x06090030", resourceCulture); }
        }

        internal static string errorNanolib_0x06090031
        {
            get { return ResourceManager.GetString("errorNanolib_0x06090031", resourceCulture); }
        }

        internal static string errorNanolib_0x06090032
        {
            get { return ResourceManager.GetString("errorNanolib_0x06090032", resourceCulture); }
        }

        internal static string errorNanolib_0x06090036
        {
            get { return ResourceManager.GetString("errorNanolib_0x06090036", resourceCulture); }
        }

        internal static string errorNanolib_0x060A0023
        {
            get { return ResourceManager.GetString("errorNanolib_0x060A0023", resourceCulture); }
        }

        internal static string errorNanolib_0x08000000
        {
            get { return ResourceManager.GetString("errorNanolib_0x08000000", resourceCulture); }
        }

        internal static string errorNanolib_0x08000020
        {
            get { return ResourceManager.GetString("errorNanolib_0x08000020", resourceCulture); }
        }

        internal static string errorNanolib_0x08000021
        {
            get { return ResourceManager.GetString("errorNanolib_0x08000021", resourceCulture); }
        }

        internal static string errorNanolib_0x08000022
        {
            get { return ResourceManager.GetString("errorNanolib_0x08000022", resourceCulture); }
        }

        internal static string errorNanolib_0x08000023
        {
            get { return ResourceManager.GetString("errorNanolib_0x08000023", resourceCulture); }
        }

        internal static string errorNanolib_0x08000024
        {
            get { return ResourceManager.GetString("errorNanolib_0x08000024", resourceCulture); }
        }

        internal static string errorNanolib_unknown
        {
            get { return ResourceManager.GetString("errorNanolib_unknown", resourceCulture); }
        }

        internal static string hex_string_prefix__0x
        {
            get { return ResourceManager.GetString("hex_string_prefix__0x", resourceCulture); }
        }

        internal static string Item_GetFullPath__0___1_
        {
            get { return ResourceManager.GetString("Item_GetFullPath__0___1_", resourceCulture); }
        }

        internal static string Item_PlaceObjectInContainer_The_object_is_not_a_tree_node_
        {
            get { return ResourceManager.GetString("Item_PlaceObjectInContainer_The_object_is_not_a_tree_node_", resourceCulture); }
        }

        internal static string JogModeModuleEntry_CreateDefaultDataEntries_Position_Default_Data_Entry
        {
            get { return ResourceManager.GetString("JogModeModuleEntry_CreateDefaultDataEntries_Position_Default_Data_Entry", resourceCulture); }
        }

        internal static string JogModeModuleEntry_CreateDefaultDataEntries_Velocity_Default_Data_Entry
        {
            get { return ResourceManager.GetString("JogModeModuleEntry_CreateDefaultDataEntries_Velocity_Default_Data_Entry", resourceCulture); }
        }

        internal static string Led1ActualValuesControlViewModel_OnCurrentCellChanged_Invalid__Bit_number__value_
        {
            get { return ResourceManager.GetString("Led1ActualValuesControlViewModel_OnCurrentCellChanged_Invalid__Bit_number__value_", resourceCulture); }
        }

        internal static string Led1ActualValuesControlViewModel_ToolTipText__0__Bit_____1_
        {
            get { return ResourceManager.GetString("Led1ActualValuesControlViewModel_ToolTipText__0__Bit_____1_", resourceCulture); }
        }

        internal static string Led8ActualValuesControlViewModel_OnCurrentCellChanged_Invalid_format__Please_use_DEC_formating_
        {
            get { return ResourceManager.GetString("Led8ActualValuesControlViewModel_OnCurrentCellChanged_Invalid_format__Please_use_DEC_formating_", resourceCulture); }
        }

        internal static string Led8ActualValuesControlViewModel_OnCurrentCellChanged_Invalid_format__Please_use_HEX_formating_
        {
            get { return ResourceManager.GetString("Led8ActualValuesControlViewModel_OnCurrentCellChanged_Invalid_format__Please_use_HEX_formating_", resourceCulture); }
        }

        internal static string MainViewModel_RestartController_Restart_finished_
        {
            get { return ResourceManager.GetString("MainViewModel_RestartController_Restart_finished_", resourceCulture); }
        }

        internal static string MainViewModel_RestartController_Unable_to_restart_device
        {
            get { return ResourceManager.GetString("MainViewModel_RestartController_Unable_to_restart_device", resourceCulture); }
        }

        internal static string MemoTextModuleEntry_MemoTextModuleEntry_MemoText__0_
        {
            get { return ResourceManager.GetString("MemoTextModuleEntry_MemoTextModuleEntry_MemoText__0_", resourceCulture); }
        }

        internal static string ModbusRtuSettingsModuleEntry_CreateDefaultDataEntries_Parity
        {
            get { return ResourceManager.GetString("ModbusRtuSettingsModuleEntry_CreateDefaultDataEntries_Parity", resourceCulture); }
        }

        internal static string ModuleEntry_CreateHelpIndex_od_
        {
            get { return ResourceManager.GetString("ModuleEntry_CreateHelpIndex_od_", resourceCulture); }
        }

        internal static string ModulesGroupTreeViewModel_OnAddModuleToGroupCommand_New_Module
        {
            get { return ResourceManager.GetString("ModulesGroupTreeViewModel_OnAddModuleToGroupCommand_New_Module", resourceCulture); }
        }

        internal static string ModulesGroupTreeViewModel_OnExportModulesGruopCommand__0__mg
        {
            get { return ResourceManager.GetString("ModulesGroupTreeViewModel_OnExportModulesGruopCommand__0__mg", resourceCulture); }
        }

        internal static string ModulesGroupTreeViewModel_OnExportModulesGruopCommand__mg
        {
            get { return ResourceManager.GetString("ModulesGroupTreeViewModel_OnExportModulesGruopCommand__mg", resourceCulture); }
        }

        internal static string ModulesGroupTreeViewModel_OnImportModuleCommand_Lanbenia_modules___msys
        {
            get { return ResourceManager.GetString("ModulesGroupTreeViewModel_OnImportModuleCommand_Lanbenia_modules___msys", resourceCulture); }
        }

        internal static string ModulesGroupTreeViewModel_OnRemoveModulesGroupCommand_Are_you_sure_
        {
            get { return ResourceManager.GetString("ModulesGroupTreeViewModel_OnRemoveModulesGroupCommand_Are_you_sure_", resourceCulture); }
        }

        internal static string ModulesGroupTreeViewModel_OnRemoveModulesGroupCommand_Remove_Module_Group
        {
            get { return ResourceManager.GetString("ModulesGroupTreeViewModel_OnRemoveModulesGroupCommand_Remove_Module_Group", resourceCulture); }
        }

        internal static string ModuleTreeViewModel_OnAddControlGroupCommand_New_control_group
        {
            get { return ResourceManager.GetString("ModuleTreeViewModel_OnAddControlGroupCommand_New_control_group", resourceCulture); }
        }

        internal static string ModuleTreeViewModel_OnExportModuleCommand__0__msys
        {
            get { return ResourceManager.GetString("ModuleTreeViewModel_OnExportModuleCommand__0__msys", resourceCulture); }
        }

        internal static string ModuleTreeViewModel_OnExportModuleCommand__msys
        {
            get { return ResourceManager.GetString("ModuleTreeViewModel_OnExportModuleCommand__msys", resourceCulture); }
        }

        internal static string ModuleTreeViewModel_OnImportGroupCommand_Lanbenia_properties_groups___grp
        {
            get { return ResourceManager.GetString("ModuleTreeViewModel_OnImportGroupCommand_Lanbenia_properties_groups___grp", resourceCulture); }
        }

        internal static string ModuleTreeViewModel_OnRemoveModuleCommand_Remove_Module
        {
            get { return ResourceManager.GetString("ModuleTreeViewModel_OnRemoveModuleCommand_Remove_Module", resourceCulture); }
        }

        internal static string MovingTestModuleEntry_CreateDefaultDataEntries_Move_1
        {
            get { return ResourceManager.GetString("MovingTestModuleEntry_CreateDefaultDataEntries_Move_1", resourceCulture); }
        }

        internal static string MovingTestModuleEntry_CreateDefaultDataEntries_Move_2
        {
            get { return ResourceManager.GetString("MovingTestModuleEntry_CreateDefaultDataEntries_Move_2", resourceCulture); }
        }

        internal static string msgAreYouSure
        {
            get { return ResourceManager.GetString("msgAreYouSure", resourceCulture); }
        }

        internal static string msgDelete
        {
            get { return ResourceManager.GetString("msgDelete", resourceCulture); }
        }

        internal static string NanoJModuleEntry_AddDataEntry_Application_configuration
        {
            get { return ResourceManager.GetString("NanoJModuleEntry_AddDataEntry_Application_configuration", resourceCulture); }
        }

        internal static string NanoJModuleEntry_AddDataEntry_Binary
        {
            get { return ResourceManager.GetString("NanoJModuleEntry_AddDataEntry_Binary", resourceCulture); }
        }

        internal static string NanoJModuleEntry_AddDataEntry_Project
        {
            get { return ResourceManager.GetString("NanoJModuleEntry_AddDataEntry_Project", resourceCulture); }
        }

        internal static string NanoJModuleEntry_Init_
        {
            get { return ResourceManager.GetString("NanoJModuleEntry_Init_", resourceCulture); }
        }

        internal static string ObjectDictionaryBitDataEntry_bitDescription_Bit_description
        {
            get { return ResourceManager.GetString("ObjectDictionaryBitDataEntry_bitDescription_Bit_description", resourceCulture); }
        }

        internal static string ObjectDictionaryBitDataEntry_falseBitLabel_FALSE
        {
            get { return ResourceManager.GetString("ObjectDictionaryBitDataEntry_falseBitLabel_FALSE", resourceCulture); }
        }

        internal static string ObjectDictionaryBitDataEntry_ToString_
        {
            get { return ResourceManager.GetString("ObjectDictionaryBitDataEntry_ToString_", resourceCulture); }
        }

        internal static string ObjectDictionaryBitDataEntry_trueBitLabel_TRUE
        {
            get { return ResourceManager.GetString("ObjectDictionaryBitDataEntry_trueBitLabel_TRUE", resourceCulture); }
        }

        internal static string ObjectDictionaryDataEntry_ToString_
        {
            get { return ResourceManager.GetString("ObjectDictionaryDataEntry_ToString_", resourceCulture); }
        }

        internal static string ObjectDictionaryMaskedListDataEntry_GetMaskedValue_Trying_to_set_an_invalid_value_in__0____1_
        {
            get { return ResourceManager.GetString("ObjectDictionaryMaskedListDataEntry_GetMaskedValue_Trying_to_set_an_invalid_value_in__0____1_", resourceCulture); }
        }

        internal static string ObjectDictionaryMaskedListDataEntry_ToString_
        {
            get { return ResourceManager.GetString("ObjectDictionaryMaskedListDataEntry_ToString_", resourceCulture); }
        }

        internal static string OdMonitorViewModel_OnDumpOdValuesCommand__0__Dump_txt
        {
            get { return ResourceManager.GetString("OdMonitorViewModel_OnDumpOdValuesCommand__0__Dump_txt", resourceCulture); }
        }

        internal static string OdMonitorViewModel_OnDumpOdValuesCommand_Fail_to_save_project___0_
        {
            get { return ResourceManager.GetString("OdMonitorViewModel_OnDumpOdValuesCommand_Fail_to_save_project___0_", resourceCulture); }
        }

        internal static string OdMonitorViewModel_OnDumpOdValuesCommand_Some_problem_occurred_when_trying_to_save_project___0_
        {
            get { return ResourceManager.GetString("OdMonitorViewModel_OnDumpOdValuesCommand_Some_problem_occurred_when_trying_to_save_project___0_", resourceCulture); }
        }

        internal static string OdMonitorViewModel_OnDumpOdValuesCommand_The_controller_memory_was_dumped_successfully_
        {
            get { return ResourceManager.GetString("OdMonitorViewModel_OnDumpOdValuesCommand_The_controller_memory_was_dumped_successfully_", resourceCulture); }
        }

        internal static string OdMonitorViewModel_OnDumpOdValuesCommand_yyyyMMddHHmmssffff
        {
            get { return ResourceManager.GetString("OdMonitorViewModel_OnDumpOdValuesCommand_yyyyMMddHHmmssffff", resourceCulture); }
        }

        internal static string OpenFileDialog_LanbeniaProjects_Filter
        {
            get { return ResourceManager.GetString("OpenFileDialog_LanbeniaProjects_Filter", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_Binding_The_channel_is_not_binded_to_other_channel_
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_Binding_The_channel_is_not_binded_to_other_channel_", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_BindingToolTip_The_data_will_be_displayed_in_view__0__
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_BindingToolTip_The_data_will_be_displayed_in_view__0__", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_BindingToolTip_With___0____1__of__2__
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_BindingToolTip_With___0____1__of__2__", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_UpdateBindedToChannelDescription_With_Ch___0__
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_UpdateBindedToChannelDescription_With_Ch___0__", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_ValidateField__0_X4___1_X2_
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_ValidateField__0_X4___1_X2_", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_ValidateField_Bound_channel_could_not_be_found_
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_ValidateField_Bound_channel_could_not_be_found_", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_ValidateField_Invalid_ID_of_bound_channel_
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_ValidateField_Invalid_ID_of_bound_channel_", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_ValidateField_Invalid_Object_Dictionary_entry_
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_ValidateField_Invalid_Object_Dictionary_entry_", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_ValidateField_Invalid_system_
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_ValidateField_Invalid_system_", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_ValidateField_Invalid_view_
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_ValidateField_Invalid_view_", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_ValidateField_The_minimum_Y_axis_scaling_value_must_be_less_than_the_maximum_
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_ValidateField_The_minimum_Y_axis_scaling_value_must_be_less_than_the_maximum_", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_ValidateSamplerODAddress_Object_Dictionary_entry__0__is_not_readable_
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_ValidateSamplerODAddress_Object_Dictionary_entry__0__is_not_readable_", resourceCulture); }
        }

        internal static string OscilloscopeChannelDataEntry_ValidateSamplerODAddress_Object_Dictionary_entry__0__is_of_an_unsupported_type_
        {
            get { return ResourceManager.GetString("OscilloscopeChannelDataEntry_ValidateSamplerODAddress_Object_Dictionary_entry__0__is_of_an_unsupported_type_", resourceCulture); }
        }

        internal static string OscilloscopeComboItem_ResetViewPort_Error_showing_Oscilloscope
        {
            get { return ResourceManager.GetString("OscilloscopeComboItem_ResetViewPort_Error_showing_Oscilloscope", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_BuildingStructure_The_structure_of_the_oscilloscope_is_now_built_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_BuildingStructure_The_structure_of_the_oscilloscope_is_now_built_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_FullName__0_____1_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_FullName__0_____1_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_HowToFixSamplesOverrunIssue_To_correct_this_issue__reduce_the_number_of_channels_or_duration_or_increase_the_measurement_interval_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_HowToFixSamplesOverrunIssue_To_correct_this_issue__reduce_the_number_of_channels_or_duration_or_increase_the_measurement_interval_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_OscilloscopeFileExt_osc
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_OscilloscopeFileExt_osc", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_OscilloscopesFileType_Oscilloscope_files
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_OscilloscopesFileType_Oscilloscope_files", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_OscilloscopesSubDirectory_Oscilloscopes
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_OscilloscopesSubDirectory_Oscilloscopes", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField___0____1____2_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField___0____1____2_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField__step_number_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField__step_number_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Incompatible_stop_option_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Incompatible_stop_option_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Invalid
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Invalid", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Invalid_duration_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Invalid_duration_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Invalid_interval_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Invalid_interval_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Invalid_start_option_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Invalid_start_option_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Invalid_start_trigger_bit__Please_enter_a_bit_number_between__0__and__1__
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Invalid_start_trigger_bit__Please_enter_a_bit_number_between__0__and__1__", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Invalid_start_trigger_condition_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Invalid_start_trigger_condition_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Invalid_stop_option_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Invalid_stop_option_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Invalid_stop_trigger_bit__Please_enter_a_bit_number_between__0__and__1__
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Invalid_stop_trigger_bit__Please_enter_a_bit_number_between__0__and__1__", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Invalid_stop_trigger_condition_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Invalid_stop_trigger_condition_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Invalid_value_for_overlap_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Invalid_value_for_overlap_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Invalid_value_for_start_trigger__Please_enter_a_number_between__0__and__1__
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Invalid_value_for_start_trigger__Please_enter_a_number_between__0__and__1__", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Invalid_value_for_stop_trigger__Please_enter_a_number_between__0__and__1__
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Invalid_value_for_stop_trigger__Please_enter_a_number_between__0__and__1__", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_No_channels_selected_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_No_channels_selected_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_No_OD_entry_choosen_for_the_start_trigger_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_No_OD_entry_choosen_for_the_start_trigger_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_No_OD_entry_choosen_for_the_stop_trigger_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_No_OD_entry_choosen_for_the_stop_trigger_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Object_Dictionary_entry__0__not_found_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Object_Dictionary_entry__0__not_found_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Real_time_oscilloscope_is_not_supported_for_systems_other_than_the_current_one_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Real_time_oscilloscope_is_not_supported_for_systems_other_than_the_current_one_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Repetitions_are_not_allowed_in_endless_mode_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Repetitions_are_not_allowed_in_endless_mode_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_The_number_of_buffers_required___0___is_greater_than_the_number_available___1___
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_The_number_of_buffers_required___0___is_greater_than_the_number_available___1___", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_The_number_of_selected_channels_for_the_system___0___is_greater_than_the_number_of_maximum_trackable_addresses___1___
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_The_number_of_selected_channels_for_the_system___0___is_greater_than_the_number_of_maximum_trackable_addresses___1___", resourceCulture); }
        }

        internal static string OscilloscopeSettingsDataEntry_ValidateField_Unsupported
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsDataEntry_ValidateField_Unsupported", resourceCulture); }
        }

        internal static string OscilloscopeSettingsViewModel__ODEntryRequired_OD_entry_required_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsViewModel__ODEntryRequired_OD_entry_required_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsViewModel__startTriggerTextBoxName_startTriggerTextBox
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsViewModel__startTriggerTextBoxName_startTriggerTextBox", resourceCulture); }
        }

        internal static string OscilloscopeSettingsViewModel__stopTriggerTextBoxName_stopTriggerTextBox
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsViewModel__stopTriggerTextBoxName_stopTriggerTextBox", resourceCulture); }
        }

        internal static string OscilloscopeSettingsViewModel_DeleteOscilloscopeChannels_Are_you_sure_you_want_to_delete_the_selected__0__channel_s__
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsViewModel_DeleteOscilloscopeChannels_Are_you_sure_you_want_to_delete_the_selected__0__channel_s__", resourceCulture); }
        }

        internal static string OscilloscopeSettingsViewModel_GetTriggerValueLabel_Bit
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsViewModel_GetTriggerValueLabel_Bit", resourceCulture); }
        }

        internal static string OscilloscopeSettingsViewModel_GetTriggerValueLabel_Step
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsViewModel_GetTriggerValueLabel_Step", resourceCulture); }
        }

        internal static string OscilloscopeSettingsViewModel_GetTriggerValueLabel_Value
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsViewModel_GetTriggerValueLabel_Value", resourceCulture); }
        }

        internal static string OscilloscopeSettingsViewModel_InteractiveNoOtherUnboundChannels_Bind
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsViewModel_InteractiveNoOtherUnboundChannels_Bind", resourceCulture); }
        }

        internal static string OscilloscopeSettingsViewModel_InteractiveNoOtherUnboundChannels_There_are_no_other__unbound_channels_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsViewModel_InteractiveNoOtherUnboundChannels_There_are_no_other__unbound_channels_", resourceCulture); }
        }

        internal static string OscilloscopeSettingsViewModel_RemoveOscilloscope_
        {
            get { return ResourceManager.GetString("OscilloscopeSettingsViewModel_RemoveOscilloscope_", resourceCulture); }
        }

        internal static string ParametersWizardViewModel_buttonNextButtonCaption_Next
        {
            get { return ResourceManager.GetString("ParametersWizardViewModel_buttonNextButtonCaption_Next", resourceCulture); }
        }

        internal static string ParametersWizardViewModel_WindowCaption_Add_parameter_to_____0___group
        {
            get { return ResourceManager.GetString("ParametersWizardViewModel_WindowCaption_Add_parameter_to_____0___group", resourceCulture); }
        }

        internal static string ParentChildRelationshipEntity_DeleteQuery_Parent_Child_relationship_objects_cannot_be_deleted_directly_due_they_have_no_an_ID
        {
            get { return ResourceManager.GetString("ParentChildRelationshipEntity_DeleteQuery_Parent_Child_relationship_objects_cannot_be_deleted_directly_due_they_have_no_an_ID", resourceCulture); }
        }

        internal static string ParentChildRelationshipEntity_GetByIdQuery_Parent_Child_relationship_objects_do_not_have_an_ID
        {
            get { return ResourceManager.GetString("ParentChildRelationshipEntity_GetByIdQuery_Parent_Child_relationship_objects_do_not_have_an_ID", resourceCulture); }
        }

        internal static string ParentChildRelationshipEntity_UpdateQuery_Parent_Child_relationship_objects_cannot_be_update_due_they_have_no_an_ID
        {
            get { return ResourceManager.GetString("ParentChildRelationshipEntity_UpdateQuery_Parent_Child_relationship_objects_cannot_be_update_due_they_have_no_an_ID", resourceCulture); }
        }

        internal static string PdoMappingModuleEntry_CreateDefaultDataEntries_RX_0_
        {
            get { return ResourceManager.GetString("PdoMappingModuleEntry_CreateDefaultDataEntries_RX_0_", resourceCulture); }
        }

        internal static string PdoMappingModuleEntry_CreateDefaultDataEntries_TX_0_
        {
            get { return ResourceManager.GetString("PdoMappingModuleEntry_CreateDefaultDataEntries_TX_0_", resourceCulture); }
        }

        internal static string PdoMappingService_WritePdoSettings_
        {
            get { return ResourceManager.GetString("PdoMappingService_WritePdoSettings_", resourceCulture); }
        }

        internal static string PdoMappingService_WritePdoSettings_PDO_settings_is_not_valid_
        {
            get { return ResourceManager.GetString("PdoMappingService_WritePdoSettings_PDO_settings_is_not_valid_", resourceCulture); }
        }

        internal static string PersistentObjectStorage_LoadPersistent_The_specified_file_does_not_contain_an_object_of_the_required_type_
        {
            get { return ResourceManager.GetString("PersistentObjectStorage_LoadPersistent_The_specified_file_does_not_contain_an_object_of_the_required_type_", resourceCulture); }
        }

        internal static string PortableSettingsProvider_ApplicationNodeName_Application
        {
            get { return ResourceManager.GetString("PortableSettingsProvider_ApplicationNodeName_Application", resourceCulture); }
        }

        internal static string PortableSettingsProvider_GetSettingsFileName__settings
        {
            get { return ResourceManager.GetString("PortableSettingsProvider_GetSettingsFileName__settings", resourceCulture); }
        }

        internal static string PortableSettingsProvider_SettingsRootName_Settings
        {
            get { return ResourceManager.GetString("PortableSettingsProvider_SettingsRootName_Settings", resourceCulture); }
        }

        internal static string PortableSettingsProvider_UserNodeName_User
        {
            get { return ResourceManager.GetString("PortableSettingsProvider_UserNodeName_User", resourceCulture); }
        }

        internal static string prepadded_hex_string__0x_0_
        {
            get { return ResourceManager.GetString("prepadded_hex_string__0x_0_", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_BusIdString_Address
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_BusIdString_Address", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_BusIdString_ID
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_BusIdString_ID", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_BusIdString_IP_Address
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_BusIdString_IP_Address", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_BusIdString_Location
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_BusIdString_Location", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_BusIdString_Node_ID
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_BusIdString_Node_ID", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_ConnectButtonText_Connect_to_adapter
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_ConnectButtonText_Connect_to_adapter", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_ConnectButtonText_Disconnect_adapter
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_ConnectButtonText_Disconnect_adapter", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_ProjectBusSettingsViewModel__01_02_03_04_05_06
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_ProjectBusSettingsViewModel__01_02_03_04_05_06", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_ProjectBusSettingsViewModel__192_168_0_1
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_ProjectBusSettingsViewModel__192_168_0_1", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_ProjectBusSettingsViewModel__192_168_0_2
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_ProjectBusSettingsViewModel__192_168_0_2", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_ProjectBusSettingsViewModel__255_255_255_0
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_ProjectBusSettingsViewModel__255_255_255_0", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_ProjectBusSettingsViewModel_DevName
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_ProjectBusSettingsViewModel_DevName", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_ProjectBusSettingsViewModel_Drive
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_ProjectBusSettingsViewModel_Drive", resourceCulture); }
        }

        internal static string ProjectBusSettingsViewModel_RestoreProjectBusSettings_Baudrate_1M
        {
            get { return ResourceManager.GetString("ProjectBusSettingsViewModel_RestoreProjectBusSettings_Baudrate_1M", resourceCulture); }
        }

        internal static string ProjectFile_Format
        {
            get { return ResourceManager.GetString("ProjectFile_Format", resourceCulture); }
        }

        internal static string ProjectService_OpenProjectFromFile_Creation_of_system_device_fails_
        {
            get { return ResourceManager.GetString("ProjectService_OpenProjectFromFile_Creation_of_system_device_fails_", resourceCulture); }
        }

        internal static string ProjectService_SystemToDeviceLinks_None
        {
            get { return ResourceManager.GetString("ProjectService_SystemToDeviceLinks_None", resourceCulture); }
        }

        internal static string ProjectService_UpdateProjectCanBusSettings_Adapter_name
        {
            get { return ResourceManager.GetString("ProjectService_UpdateProjectCanBusSettings_Adapter_name", resourceCulture); }
        }

        internal static string ProjectService_UpdateProjectCanBusSettings_Bus_type
        {
            get { return ResourceManager.GetString("ProjectService_UpdateProjectCanBusSettings_Bus_type", resourceCulture); }
        }

        internal static string ProjectsTreeViewModel_OnAddSystemCommand_New_System
        {
            get { return ResourceManager.GetString("ProjectsTreeViewModel_OnAddSystemCommand_New_System", resourceCulture); }
        }

        internal static string ProjectsTreeViewModel_OnImportSystemCommand_Lanbenia_projects___nsys
        {
            get { return ResourceManager.GetString("ProjectsTreeViewModel_OnImportSystemCommand_Lanbenia_projects___nsys", resourceCulture); }
        }

        internal static string ProjectsTreeViewModel_ProjectTreeItemName__0___
        {
            get { return ResourceManager.GetString("ProjectsTreeViewModel_ProjectTreeItemName__0___", resourceCulture); }
        }

        internal static string ProjectsTreeViewModel_UpdatePropertyValueByKey_yyyy_MM_dd
        {
            get { return ResourceManager.GetString("ProjectsTreeViewModel_UpdatePropertyValueByKey_yyyy_MM_dd", resourceCulture); }
        }

        internal static string PropertiesGroupTreeViewModel_OnAddControlsCommand_Module_
        {
            get { return ResourceManager.GetString("PropertiesGroupTreeViewModel_OnAddControlsCommand_Module_", resourceCulture); }
        }

        internal static string PropertiesGroupTreeViewModel_OnAddSpecialControlsCommand_Invalid_complex_control_selection_
        {
            get { return ResourceManager.GetString("PropertiesGroupTreeViewModel_OnAddSpecialControlsCommand_Invalid_complex_control_selection_", resourceCulture); }
        }

        internal static string PropertiesGroupTreeViewModel_OnExportGroupCommand__0__grp
        {
            get { return ResourceManager.GetString("PropertiesGroupTreeViewModel_OnExportGroupCommand__0__grp", resourceCulture); }
        }

        internal static string PropertiesGroupTreeViewModel_OnExportGroupCommand__grp
        {
            get { return ResourceManager.GetString("PropertiesGroupTreeViewModel_OnExportGroupCommand__grp", resourceCulture); }
        }

        internal static string PropertiesGroupTreeViewModel_OnRemoveGroupCommand_Remove_Group
        {
            get { return ResourceManager.GetString("PropertiesGroupTreeViewModel_OnRemoveGroupCommand_Remove_Group", resourceCulture); }
        }

        internal static string PropertiesGroupTreeViewModel_OnSendGroupCommand_Adapter_is_not_connected
        {
            get { return ResourceManager.GetString("PropertiesGroupTreeViewModel_OnSendGroupCommand_Adapter_is_not_connected", resourceCulture); }
        }

        internal static string SafeValuesService_CheckBitDataEntriesForDuplications_Collision_between_bit_control_objects___0___on_Index__0x_1___Subindex___0x_2_
        {
            get { return ResourceManager.GetString("SafeValuesService_CheckBitDataEntriesForDuplications_Collision_between_bit_control_objects___0___on_Index__0x_1___Subindex___0x_2_", resourceCulture); }
        }

        internal static string SafeValuesService_CombineBitDataEntries_Combined_bits_object__0__
        {
            get { return ResourceManager.GetString("SafeValuesService_CombineBitDataEntries_Combined_bits_object__0__", resourceCulture); }
        }

        internal static string SafeValuesService_PdosDataEntries_PDO_object_from_CANopen_PDO_mapping
        {
            get { return ResourceManager.GetString("SafeValuesService_PdosDataEntries_PDO_object_from_CANopen_PDO_mapping", resourceCulture); }
        }

        internal static string SelectObjectDictionaryDataEntryViewModel_WindowCaption_Object_Dictionary_Entries
        {
            get { return ResourceManager.GetString("SelectObjectDictionaryDataEntryViewModel_WindowCaption_Object_Dictionary_Entries", resourceCulture); }
        }

        internal static string String_Format_X
        {
            get { return ResourceManager.GetString("String_Format_X", resourceCulture); }
        }

        internal static string String_Format_X3
        {
            get { return ResourceManager.GetString("String_Format_X3", resourceCulture); }
        }

        internal static string SystemDevice_ConnectDeviceTask_Fail_to_read_supported_modes_
        {
            get { return ResourceManager.GetString("SystemDevice_ConnectDeviceTask_Fail_to_read_supported_modes_", resourceCulture); }
        }

        internal static string SystemDevice_ConnectDeviceTask_Unable_to_connect_to_the_device___0_
        {
            get { return ResourceManager.GetString("SystemDevice_ConnectDeviceTask_Unable_to_connect_to_the_device___0_", resourceCulture); }
        }

        internal static string SystemDevice_ConnectDeviceTask_Unable_to_init_the_device___0_
        {
            get { return ResourceManager.GetString("SystemDevice_ConnectDeviceTask_Unable_to_init_the_device___0_", resourceCulture); }
        }

        internal static string SystemDevice_ConnectDeviceTask_Unknown
        {
            get { return ResourceManager.GetString("SystemDevice_ConnectDeviceTask_Unknown", resourceCulture); }
        }

        internal static string SystemDevice_HandleCommunicationException_Lost_connection_with_a_device___0___1_
        {
            get { return ResourceManager.GetString("SystemDevice_HandleCommunicationException_Lost_connection_with_a_device___0___1_", resourceCulture); }
        }

        internal static string SystemDevice_HandleNanolibException_Inaccessable_object___0___1_
        {
            get { return ResourceManager.GetString("SystemDevice_HandleNanolibException_Inaccessable_object___0___1_", resourceCulture); }
        }

        internal static string SystemDevice_SetVelocityProfileMode_MotorJogVelocity
        {
            get { return ResourceManager.GetString("SystemDevice_SetVelocityProfileMode_MotorJogVelocity", resourceCulture); }
        }

        internal static string SystemDevice_SystemDevice_Common_Objects
        {
            get { return ResourceManager.GetString("SystemDevice_SystemDevice_Common_Objects", resourceCulture); }
        }

        internal static string SystemDevice_WriteObject_Fail_to_write_object__0x_0_X__0x_1_X___value___2_
        {
            get { return ResourceManager.GetString("SystemDevice_WriteObject_Fail_to_write_object__0x_0_X__0x_1_X___value___2_", resourceCulture); }
        }

        internal static string SystemDevice_WriteObject_Unable_to_write_non_existing_object__0x_0_X__0x_1_X___value___2_
        {
            get { return ResourceManager.GetString("SystemDevice_WriteObject_Unable_to_write_non_existing_object__0x_0_X__0x_1_X___value___2_", resourceCulture); }
        }

        internal static string SystemDevice_WriteObjectCollection_Error_while_writing_object_collection
        {
            get { return ResourceManager.GetString("SystemDevice_WriteObjectCollection_Error_while_writing_object_collection", resourceCulture); }
        }

        internal static string SystemDevice_WriteObjectEx_Unable_to_write_object_not_included_in_the_OD_XML__0x_0_X__0x_1_X___value___2_
        {
            get { return ResourceManager.GetString("SystemDevice_WriteObjectEx_Unable_to_write_object_not_included_in_the_OD_XML__0x_0_X__0x_1_X___value___2_", resourceCulture); }
        }

        internal static string SystemDeviceBusId_BusId_not_specified
        {
            get { return ResourceManager.GetString("SystemDeviceBusId_BusId_not_specified", resourceCulture); }
        }

        internal static string SystemSamplingContext_Configure_The_device_associated_with_the__0__system_does_not_support_real_time_oscilloscope_
        {
            get { return ResourceManager.GetString("SystemSamplingContext_Configure_The_device_associated_with_the__0__system_does_not_support_real_time_oscilloscope_", resourceCulture); }
        }

        internal static string SystemSamplingContext_Configure_The_device_associated_with_the__0__system_is_not_connected_
        {
            get { return ResourceManager.GetString("SystemSamplingContext_Configure_The_device_associated_with_the__0__system_is_not_connected_", resourceCulture); }
        }

        internal static string SystemSamplingContext_Configure_The_device_associated_with_the__0__system_is_not_in_firmware_mode_
        {
            get { return ResourceManager.GetString("SystemSamplingContext_Configure_The_device_associated_with_the__0__system_is_not_in_firmware_mode_", resourceCulture); }
        }

        internal static string SystemSettingsViewModel_ConnectionButonCaption_Connect
        {
            get { return ResourceManager.GetString("SystemSettingsViewModel_ConnectionButonCaption_Connect", resourceCulture); }
        }

        internal static string SystemSettingsViewModel_ConnectionButonCaption_Connecting___
        {
            get { return ResourceManager.GetString("SystemSettingsViewModel_ConnectionButonCaption_Connecting___", resourceCulture); }
        }

        internal static string SystemSettingsViewModel_ConnectionButonCaption_Disconnect
        {
            get { return ResourceManager.GetString("SystemSettingsViewModel_ConnectionButonCaption_Disconnect", resourceCulture); }
        }

        internal static string SystemSettingsViewModel_ConnectionButonCaption_Disconnecting___
        {
            get { return ResourceManager.GetString("SystemSettingsViewModel_ConnectionButonCaption_Disconnecting___", resourceCulture); }
        }

        internal static string SystemSettingsViewModel_DeviceAddressLabel_Linked_Address
        {
            get { return ResourceManager.GetString("SystemSettingsViewModel_DeviceAddressLabel_Linked_Address", resourceCulture); }
        }

        internal static string SystemSettingsViewModel_DeviceAddressLabel_Linked_IP_Address
        {
            get { return ResourceManager.GetString("SystemSettingsViewModel_DeviceAddressLabel_Linked_IP_Address", resourceCulture); }
        }

        internal static string SystemSettingsViewModel_DeviceAddressLabel_Linked_Node_ID
        {
            get { return ResourceManager.GetString("SystemSettingsViewModel_DeviceAddressLabel_Linked_Node_ID", resourceCulture); }
        }

        internal static string SystemSettingsViewModel_DeviceAddressLabel_Linked_Port
        {
            get { return ResourceManager.GetString("SystemSettingsViewModel_DeviceAddressLabel_Linked_Port", resourceCulture); }
        }

        internal static string SystemSettingsViewModel_DeviceAddressLabel_UNKNOWN
        {
            get { return ResourceManager.GetString("SystemSettingsViewModel_DeviceAddressLabel_UNKNOWN", resourceCulture); }
        }

        internal static string SystemSettingsViewModel_DeviceSecondaryAddressLabel_MAC
        {
            get { return ResourceManager.GetString("SystemSettingsViewModel_DeviceSecondaryAddressLabel_MAC", resourceCulture); }
        }

        internal static string TreeDataStructute_CheckClipboardOperational_The_type__0__does_not_support_interface_IClipboardOperational_
        {
            get { return ResourceManager.GetString("TreeDataStructute_CheckClipboardOperational_The_type__0__does_not_support_interface_IClipboardOperational_", resourceCulture); }
        }

        internal static string TreeDataStructute_CheckClipboardOperationalContainer_The_type__0__does_not_support_interface_IClipboardOperationalContainer_
        {
            get { return ResourceManager.GetString("TreeDataStructute_CheckClipboardOperationalContainer_The_type__0__does_not_support_interface_IClipboardOperationalContainer_", resourceCulture); }
        }

        internal static string TreeDataStructute_CheckPersistentObject_The_type__0__does_not_support_interface_IPersistentObject_
        {
            get { return ResourceManager.GetString("TreeDataStructute_CheckPersistentObject_The_type__0__does_not_support_interface_IPersistentObject_", resourceCulture); }
        }

        internal static string TreeDataStructute_CheckPersistentObjectContainer_The_type__0__does_not_support_interface_IPersistentObjectContainer_
        {
            get { return ResourceManager.GetString("TreeDataStructute_CheckPersistentObjectContainer_The_type__0__does_not_support_interface_IPersistentObjectContainer_", resourceCulture); }
        }

        internal static string TreeDataStructute_GetPath_The_searched_node_is_not_in_root_s_siblings
        {
            get { return ResourceManager.GetString("TreeDataStructute_GetPath_The_searched_node_is_not_in_root_s_siblings", resourceCulture); }
        }

        internal static string UCAutosetupViewModel_Autosetup_
        {
            get { return ResourceManager.GetString("UCAutosetupViewModel_Autosetup_", resourceCulture); }
        }

        internal static string UCAutosetupViewModel_Autosetup_Auto_setup
        {
            get { return ResourceManager.GetString("UCAutosetupViewModel_Autosetup_Auto_setup", resourceCulture); }
        }

        internal static string UCAutosetupViewModel_Autosetup_Autosetup_error
        {
            get { return ResourceManager.GetString("UCAutosetupViewModel_Autosetup_Autosetup_error", resourceCulture); }
        }

        internal static string UCAutosetupViewModel_Autosetup_Device_fault
        {
            get { return ResourceManager.GetString("UCAutosetupViewModel_Autosetup_Device_fault", resourceCulture); }
        }

        internal static string UCAutosetupViewModel_Autosetup_Start_
        {
            get { return ResourceManager.GetString("UCAutosetupViewModel_Autosetup_Start_", resourceCulture); }
        }

        internal static string UCAutosetupViewModel_Autosetup_Start_Auto_setup_was_interrupted_by_Emergency_stop_
        {
            get { return ResourceManager.GetString("UCAutosetupViewModel_Autosetup_Start_Auto_setup_was_interrupted_by_Emergency_stop_", resourceCulture); }
        }

        internal static string UCAutosetupViewModel_Autosetup_Start_Autosetup_completed_
        {
            get { return ResourceManager.GetString("UCAutosetupViewModel_Autosetup_Start_Autosetup_completed_", resourceCulture); }
        }

        internal static string UCAutosetupViewModel_Autosetup_Start_Device_not_connected_
        {
            get { return ResourceManager.GetString("UCAutosetupViewModel_Autosetup_Start_Device_not_connected_", resourceCulture); }
        }

        internal static string UCAutosetupViewModel_AutosetupButtonTooltip_Autosetup_running_
        {
            get { return ResourceManager.GetString("UCAutosetupViewModel_AutosetupButtonTooltip_Autosetup_running_", resourceCulture); }
        }

        internal static string UCAutosetupViewModel_AutosetupButtonTooltip_No_device_connected_
        {
            get { return ResourceManager.GetString("UCAutosetupViewModel_AutosetupButtonTooltip_No_device_connected_", resourceCulture); }
        }

        internal static string UCAutosetupViewModel_AutosetupButtonTooltip_Restarting_
        {
            get { return ResourceManager.GetString("UCAutosetupViewModel_AutosetupButtonTooltip_Restarting_", resourceCulture); }
        }

        internal static string UCAutosetupViewModel_AutosetupButtonTooltip_Start_autosetup_
        {
            get { return ResourceManager.GetString("UCAutosetupViewModel_AutosetupButtonTooltip_Start_autosetup_", resourceCulture); }
        }

        internal static string UCBaseOdViewModel_EntryName__0____1_____2__
        {
            get { return ResourceManager.GetString("UCBaseOdViewModel_EntryName__0____1_____2__", resourceCulture); }
        }

        internal static string UCBitControlViewModel_EntryName__0____1_____2___Bit_____3_
        {
            get { return ResourceManager.GetString("UCBitControlViewModel_EntryName__0____1_____2___Bit_____3_", resourceCulture); }
        }

        internal static string UCBitControlViewModel_ToggleButtonLabel_Bit___FALSE
        {
            get { return ResourceManager.GetString("UCBitControlViewModel_ToggleButtonLabel_Bit___FALSE", resourceCulture); }
        }

        internal static string UCComboBoxViewModel_LastReadValue_X2
        {
            get { return ResourceManager.GetString("UCComboBoxViewModel_LastReadValue_X2", resourceCulture); }
        }

        internal static string UCComboBoxViewModel_LastReadValue_X4
        {
            get { return ResourceManager.GetString("UCComboBoxViewModel_LastReadValue_X4", resourceCulture); }
        }

        internal static string UCComboBoxViewModel_LastReadValue_X8
        {
            get { return ResourceManager.GetString("UCComboBoxViewModel_LastReadValue_X8", resourceCulture); }
        }

        internal static string ucDropDown_help_tooltip_prefix
        {
            get { return ResourceManager.GetString("ucDropDown_help_tooltip_prefix", resourceCulture); }
        }

        internal static string ucDropDown_help_tooltip_suffix
        {
            get { return ResourceManager.GetString("ucDropDown_help_tooltip_suffix", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_cszDefaultDeviceGatewayDesc_Static_IP_gateway_address
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_cszDefaultDeviceGatewayDesc_Static_IP_gateway_address", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_cszDefaultDeviceIPConfigDesc_IP_configuration
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_cszDefaultDeviceIPConfigDesc_IP_configuration", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_cszDefaultDeviceIPDesc_Static_IP_address
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_cszDefaultDeviceIPDesc_Static_IP_address", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_cszDefaultDeviceSubnetMaskDesc_Static_IP_subnet_mask
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_cszDefaultDeviceSubnetMaskDesc_Static_IP_subnet_mask", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_cszDefaultMACAddressDesc_MAC_address
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_cszDefaultMACAddressDesc_MAC_address", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_cszGatewayToolTipDesc_Please_enter_a_valid_Gateway_
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_cszGatewayToolTipDesc_Please_enter_a_valid_Gateway_", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_cszIPToolTipDesc_Please_enter_a_valid_IP_address_
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_cszIPToolTipDesc_Please_enter_a_valid_IP_address_", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_cszSubnetMaskToolTipDesc_Please_enter_a_valid_Subnet_mask_
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_cszSubnetMaskToolTipDesc_Please_enter_a_valid_Subnet_mask_", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_cszUnableToRead_Unable_to_read_the_target_OD_entry_
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_cszUnableToRead_Unable_to_read_the_target_OD_entry_", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_cszUnavailable_unavailable
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_cszUnavailable_unavailable", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_ExtractFirmwareVersion_FIR_v
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_ExtractFirmwareVersion_FIR_v", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_GetODDescription__0_X4___1_X2___2_
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_GetODDescription__0_X4___1_X2___2_", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_IPConfigurationToString_AUTO
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_IPConfigurationToString_AUTO", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_IPConfigurationToString_DHCP
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_IPConfigurationToString_DHCP", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_IPConfigurationToString_LLMNR
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_IPConfigurationToString_LLMNR", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_IPConfigurationToString_NBIOS
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_IPConfigurationToString_NBIOS", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_IPConfigurationToString_STATIC_IP
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_IPConfigurationToString_STATIC_IP", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_WriteDeviceSettings_
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_WriteDeviceSettings_", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_WriteDeviceSettings_Info
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_WriteDeviceSettings_Info", resourceCulture); }
        }

        internal static string UCEthernetSettingsViewModel_WriteDeviceSettings_Settings_have_been_saved_successfully__you_need_to_reboot_the_device_to_take_effect_
        {
            get { return ResourceManager.GetString("UCEthernetSettingsViewModel_WriteDeviceSettings_Settings_have_been_saved_successfully__you_need_to_reboot_the_device_to_take_effect_", resourceCulture); }
        }

        internal static string UCJogModeViewModel_CheckFastSlowVelocities_The_velocity_in_slow_motion_must_be_less_than_the_velocity_in_fast_motion_
        {
            get { return ResourceManager.GetString("UCJogModeViewModel_CheckFastSlowVelocities_The_velocity_in_slow_motion_must_be_less_than_the_velocity_in_fast_motion_", resourceCulture); }
        }

        internal static string UCJogModeViewModel_LeftButtonTooltip_Move_left
        {
            get { return ResourceManager.GetString("UCJogModeViewModel_LeftButtonTooltip_Move_left", resourceCulture); }
        }

        internal static string UCJogModeViewModel_LeftButtonTooltip_No_device_connected_
        {
            get { return ResourceManager.GetString("UCJogModeViewModel_LeftButtonTooltip_No_device_connected_", resourceCulture); }
        }

        internal static string UCJogModeViewModel_MoveMotor_
        {
            get { return ResourceManager.GetString("UCJogModeViewModel_MoveMotor_", resourceCulture); }
        }

        internal static string UCJogModeViewModel_MoveMotor_Jog_movement_error
        {
            get { return ResourceManager.GetString("UCJogModeViewModel_MoveMotor_Jog_movement_error", resourceCulture); }
        }

        internal static string UCJogModeViewModel_OnCounterclockwiseMouseLeftDownCommand_Moving_started
        {
            get { return ResourceManager.GetString("UCJogModeViewModel_OnCounterclockwiseMouseLeftDownCommand_Moving_started", resourceCulture); }
        }

        internal static string UCJogModeViewModel_RightButtonTooltip_Move_right
        {
            get { return ResourceManager.GetString("UCJogModeViewModel_RightButtonTooltip_Move_right", resourceCulture); }
        }

        internal static string ucKeyValue_help_tooltip_suffix
        {
            get { return ResourceManager.GetString("ucKeyValue_help_tooltip_suffix", resourceCulture); }
        }

        internal static string UCListBoxMaskControlViewModel_OnWriteValueCommand_Invalid_value
        {
            get { return ResourceManager.GetString("UCListBoxMaskControlViewModel_OnWriteValueCommand_Invalid_value", resourceCulture); }
        }

        internal static string UCMemoViewModel_DataEntryValue_Click_to_add_text_here
        {
            get { return ResourceManager.GetString("UCMemoViewModel_DataEntryValue_Click_to_add_text_here", resourceCulture); }
        }

        internal static string UCModbusRtuSettingsViewModel_SetParams_
        {
            get { return ResourceManager.GetString("UCModbusRtuSettingsViewModel_SetParams_", resourceCulture); }
        }

        internal static string UCNanoJBaseViewModel_ToolTip_Value___0_
        {
            get { return ResourceManager.GetString("UCNanoJBaseViewModel_ToolTip_Value___0_", resourceCulture); }
        }

        internal static string UCPdoMappingViewModel_RxActiveItems_Active_Items___0__
        {
            get { return ResourceManager.GetString("UCPdoMappingViewModel_RxActiveItems_Active_Items___0__", resourceCulture); }
        }

        internal static string UCPdoTxRxContainerViewModel_ContainerCaption____
        {
            get { return ResourceManager.GetString("UCPdoTxRxContainerViewModel_ContainerCaption____", resourceCulture); }
        }

        internal static string UCPdoTxRxContainerViewModel_ContainerCaption____0x
        {
            get { return ResourceManager.GetString("UCPdoTxRxContainerViewModel_ContainerCaption____0x", resourceCulture); }
        }

        internal static string UCPdoTxRxContainerViewModel_FillTransmissionTypes__0_3__Sync_msg__cyclic_synchron_
        {
            get { return ResourceManager.GetString("UCPdoTxRxContainerViewModel_FillTransmissionTypes__0_3__Sync_msg__cyclic_synchron_", resourceCulture); }
        }

        internal static string UCPdoTxRxContainerViewModel_FillTransmissionTypes__252_Synchronous_RTR_only
        {
            get { return ResourceManager.GetString("UCPdoTxRxContainerViewModel_FillTransmissionTypes__252_Synchronous_RTR_only", resourceCulture); }
        }

        internal static string UCPdoTxRxContainerViewModel_FillTransmissionTypes__253_Asynchronous_RTR_only
        {
            get { return ResourceManager.GetString("UCPdoTxRxContainerViewModel_FillTransmissionTypes__253_Asynchronous_RTR_only", resourceCulture); }
        }

        internal static string UCPdoTxRxContainerViewModel_FillTransmissionTypes__254_Timer_interval
        {
            get { return ResourceManager.GetString("UCPdoTxRxContainerViewModel_FillTransmissionTypes__254_Timer_interval", resourceCulture); }
        }

        internal static string UCPdoTxRxContainerViewModel_FillTransmissionTypes__255_Data_changed__asynchron_
        {
            get { return ResourceManager.GetString("UCPdoTxRxContainerViewModel_FillTransmissionTypes__255_Data_changed__asynchron_", resourceCulture); }
        }

        internal static string UCPdoTxRxContainerViewModel_FillTransmissionTypes___0_Sync___data_changed__acyc__synch_
        {
            get { return ResourceManager.GetString("UCPdoTxRxContainerViewModel_FillTransmissionTypes___0_Sync___data_changed__acyc__synch_", resourceCulture); }
        }

        internal static string UCPdoTxRxContainerViewModel_OnAddMappingEntryCommand_Add_item_to_list_
        {
            get { return ResourceManager.GetString("UCPdoTxRxContainerViewModel_OnAddMappingEntryCommand_Add_item_to_list_", resourceCulture); }
        }

        internal static string UCPdoTxRxContainerViewModel_OnAddMappingEntryCommand_The_objects_count_exceeds_the_maximum_allowed_8_
        {
            get { return ResourceManager.GetString("UCPdoTxRxContainerViewModel_OnAddMappingEntryCommand_The_objects_count_exceeds_the_maximum_allowed_8_", resourceCulture); }
        }

        internal static string UCTextBoxViewModel_OnWriteValueCommand_Device_is_not_connected
        {
            get { return ResourceManager.GetString("UCTextBoxViewModel_OnWriteValueCommand_Device_is_not_connected", resourceCulture); }
        }

        internal static string UCTextBoxViewModel_OnWriteValueCommand_Write_value
        {
            get { return ResourceManager.GetString("UCTextBoxViewModel_OnWriteValueCommand_Write_value", resourceCulture); }
        }

        internal static string VersionViewModel_ManufacturerDeviceName__0_____1_
        {
            get { return ResourceManager.GetString("VersionViewModel_ManufacturerDeviceName__0_____1_", resourceCulture); }
        }

        internal static string VersionViewModel_ObjectDictionaryVersion__0____1_
        {
            get { return ResourceManager.GetString("VersionViewModel_ObjectDictionaryVersion__0____1_", resourceCulture); }
        }

        internal static string VersionViewModel_OdCompatibilityText_Common_OD
        {
            get { return ResourceManager.GetString("VersionViewModel_OdCompatibilityText_Common_OD", resourceCulture); }
        }

        internal static string VersionViewModel_OdCompatibilityText_Correct_OD
        {
            get { return ResourceManager.GetString("VersionViewModel_OdCompatibilityText_Correct_OD", resourceCulture); }
        }

        internal static string VersionViewModel_OdCompatibilityText_Incorrect_OD
        {
            get { return ResourceManager.GetString("VersionViewModel_OdCompatibilityText_Incorrect_OD", resourceCulture); }
        }

        internal static string VersionViewModel_OnChangeOdFileCommand_Object_dicitionary_file___xml
        {
            get { return ResourceManager.GetString("VersionViewModel_OnChangeOdFileCommand_Object_dicitionary_file___xml", resourceCulture); }
        }

        internal static string ViewModelLocator_AplicationVersion__0__Version___1_
        {
            get { return ResourceManager.GetString("ViewModelLocator_AplicationVersion__0__Version___1_", resourceCulture); }
        }

        internal static string ZenneTraActualValuesGroup_AddActualValueModuleEntry_Only_Module_Entries_could_be_added_to_the_project_
        {
            get { return ResourceManager.GetString("ZenneTraActualValuesGroup_AddActualValueModuleEntry_Only_Module_Entries_could_be_added_to_the_project_", resourceCulture); }
        }

        internal static string ZenneTraActualValuesGroup_InsertActualValueModuleEntry_Only_Module_Entries_could_be_included_to_the_project_
        {
            get { return ResourceManager.GetString("ZenneTraActualValuesGroup_InsertActualValueModuleEntry_Only_Module_Entries_could_be_included_to_the_project_", resourceCulture); }
        }

        internal static string ZenneTraActualValuesGroup_RemoveActualValueModuleEntry_Only_Module_Entries_could_be_handled_in_the_project_
        {
            get { return ResourceManager.GetString("ZenneTraActualValuesGroup_RemoveActualValueModuleEntry_Only_Module_Entries_could_be_handled_in_the_project_", resourceCulture); }
        }

        internal static string ZenneTraMonitoringModule_AddActualValuesGroup_Only_Properties_groups_could_be_added_to_the_project_
        {
            get { return ResourceManager.GetString("ZenneTraMonitoringModule_AddActualValuesGroup_Only_Properties_groups_could_be_added_to_the_project_", resourceCulture); }
        }

        internal static string ZenneTraMonitoringModule_InsertActualValuesGroup_Only_Properties_groups_could_be_included_to_the_project_
        {
            get { return ResourceManager.GetString("ZenneTraMonitoringModule_InsertActualValuesGroup_Only_Properties_groups_could_be_included_to_the_project_", resourceCulture); }
        }

        internal static string ZenneTraMonitoringModule_RemoveActualValuesGroup_Only_Properties_groups_could_be_handled_in_the_project_
        {
            get { return ResourceManager.GetString("ZenneTraMonitoringModule_RemoveActualValuesGroup_Only_Properties_groups_could_be_handled_in_the_project_", resourceCulture); }
        }
    }
}
