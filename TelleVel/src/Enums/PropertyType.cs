/*
 * Two enums list the properties an item can show and the kinds of editor a property can use. Each
 * member carries a System.ComponentModel Description attribute whose text is the display label
 * instead of the member name. No member has an explicit value, so each takes its position in
 * declaration order, starting at zero.
 */
namespace TelleVel.Enums
{
    using System.ComponentModel;

    /// <summary>
    /// Numeric values follow declaration order: ProjectName is 0, SystemName 1 and Version 7.
    /// Inserting or reordering a member shifts every value after it, which changes the meaning of
    /// any value stored or compared as a number. ToString returns the member name, such as
    /// ProjectUserLevel, not its label, such as User level; the label comes only from the
    /// attribute.
    /// </summary>
    public enum PropertiesType
    {
        [Description("Project name")]
        ProjectName,
        [Description("System name")]
        SystemName,
        [Description("Module group name")]
        ModuleGroupName,
        [Description("Module name")]
        ModuleName,
        [Description("Controls group name")]
        ControlsGroupName,
        [Description("Module entry name")]
        ModuleEntryName,
        [Description("Data entry name")]
        DataEntryName,
        [Description("Version")]
        Version,
        [Description("Description")]
        Description,
        [Description("Creation date")]
        CreationDate,
        [Description("Visibility")]
        Visibility,
        [Description("Editability")]
        Editability,
        [Description("Node Id")]
        NodeId,
        [Description("User level")]
        ProjectUserLevel,
        [Description("Index")]
        ODEntryIndex,
        [Description("Sub index")]
        ODEntrySubIndex,
        [Description("OD Format")]
        ODFormat,
        [Description("Help index")]
        HelpTopicIndex,
        [Description("OD Type")]
        ODType,
        [Description("Stop auto refresh")]
        AutoRefresh,
        [Description("Bit number")]
        BitNumber,
        [Description("Bit description")]
        BitDescription,
        [Description("Bit FALSE text")]
        BitFalseText,
        [Description("Bit TRUE text")]
        BitTrueText,
        [Description("Combo Box Items")]
        ComboBoxItems,
        [Description("Add to Monitor")]
        AddToMonitoring,
        [Description("Mask")]
        BitMask,
        [Description("Mask description")]
        BitMaskDescription,
        [Description("Bit shift")]
        BitShift,
        [Description("Items list")]
        ItemsList,
        [Description("Actual bit")]
        ActualBit,
        [Description("Auto import actual values")]
        AutoImportActualValues,
        [Description("Auto read object")]
        AutoReadObject,
        [Description("Bool value")]
        BoolValue,
        [Description("Boxes")]
        Boxes,
        [Description("Button")]
        Button1,
        [Description("Default color")]
        DefaultColor,
        [Description("Default text")]
        DefaultText,
        [Description("File content")]
        IDLCodeEditorFileContent,
        [Description("File path")]
        IDLCodeEditorFilePath,
        [Description("Code")]
        IDLCodeEditorText,
        [Description("Write protected")]
        IsMechWriteProtected,
        [Description("Mask value")]
        MaskValue,
        [Description("Max value")]
        MaxValue,
        [Description("Min value")]
        MinValue,
        [Description("Name")]
        Name,
        [Description("Object type")]
        ObjectType,
        [Description("Type")]
        Type,
        [Description("Unique identifier")]
        UniqueIdentifier,
        [Description("Unit")]
        Unit,
        /// <summary>
        /// As the last member, Value equals 50. A member appended after it takes 51 and leaves all
        /// earlier values unchanged.
        /// </summary>
        [Description("Value")]
        Value,
    }

    /// <summary>
    /// Six editor kinds, valued 0 to 5 in declaration order, so ComboBox is 1 and ColorPicker 5.
    /// Each label matches its member name except for the two pickers, whose labels split into two
    /// words.
    /// </summary>
    public enum PropertyTypeEnum
    {
        [Description("TextBox")]
        TextBox,
        [Description("ComboBox")]
        ComboBox,
        [Description("CheckBox")]
        CheckBox,
        [Description("Button")]
        Button,
        [Description("Date picker")]
        DatePicker,
        [Description("Color picker")]
        ColorPicker
    }
}
