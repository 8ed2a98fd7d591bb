namespace MideRen.Properties {
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Resources {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;
        internal Resources() {
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new System.Resources.ResourceManager("MideRen.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get => resourceCulture;
            set => resourceCulture = value;
        }
        internal static string DataAxis_DataAxis_F1 {
            get => ResourceManager.GetString("DataAxis_DataAxis_F1", resourceCulture);
        }
        internal static string DataAxis_DoMouseMoved_Δ {
            get => ResourceManager.GetString("DataAxis_DoMouseMoved_Δ", resourceCulture);
        }
        internal static string OscilloscopeViewComposition_Update_Color {
            get => ResourceManager.GetString("OscilloscopeViewComposition_Update_Color", resourceCulture);
        }
        internal static string OscilloscopeViewComposition_Update_Description {
            get => ResourceManager.GetString("OscilloscopeViewComposition_Update_Description", resourceCulture);
        }
        internal static string MideRen_MideRen_Background {
            get => ResourceManager.GetString("MideRen_MideRen_Background", resourceCulture);
        }
        internal static string MideRenView_DrawTimeGuideLines_F {
            get => ResourceManager.GetString("MideRenView_DrawTimeGuideLines_F", resourceCulture);
        }
        internal static string MideRenView_Legend_Background {
            get => ResourceManager.GetString("MideRenView_Legend_Background", resourceCulture);
        }
        internal static string MideRenView_MideRenView_Crosshair {
            get => ResourceManager.GetString("MideRenView_MideRenView_Crosshair", resourceCulture);
        }
        internal static string ZenneTraViewPort_ZenneTraViewPort_Start_time_must_be_before_the_end_time {
            get => ResourceManager.GetString("ZenneTraViewPort_ZenneTraViewPort_Start_time_must_be_before_the_end_time", resourceCulture);
        }
        internal static string ZenneTraViewPort_Zoom_Zoom_factor_must_be_positive_value {
            get => ResourceManager.GetString("ZenneTraViewPort_Zoom_Zoom_factor_must_be_positive_value", resourceCulture);
        }
        internal static string RectC_Height_RectC_Height_is_set_on_an_RectC_Empty_rectangle {
            get => ResourceManager.GetString("RectC_Height_RectC_Height_is_set_on_an_RectC_Empty_rectangle", resourceCulture);
        }
        internal static string RectC_Inflate_Inflate_is_called_on_an_RectC_Empty_rectangle {
            get => ResourceManager.GetString("RectC_Inflate_Inflate_is_called_on_an_RectC_Empty_rectangle", resourceCulture);
        }
        internal static string RectC_Location_RectC_Location_is_set_on_an_RectC_Empty_rectangle {
            get => ResourceManager.GetString("RectC_Location_RectC_Location_is_set_on_an_RectC_Empty_rectangle", resourceCulture);
        }
        internal static string RectC_Offset_Offset_is_called_on_an_RectC_Empty_rectangle {
            get => ResourceManager.GetString("RectC_Offset_Offset_is_called_on_an_RectC_Empty_rectangle", resourceCulture);
        }
        internal static string RectC_RectC_RectC_Height_is_set_to_a_negative_value {
            get => ResourceManager.GetString("RectC_RectC_RectC_Height_is_set_to_a_negative_value", resourceCulture);
        }
        internal static string RectC_RectC_RectC_Width_is_set_to_a_negative_value {
            get => ResourceManager.GetString("RectC_RectC_RectC_Width_is_set_to_a_negative_value", resourceCulture);
        }
        internal static string RectC_Size_RectC_Size_is_set_on_an_RectC_Empty_rectangle {
            get => ResourceManager.GetString("RectC_Size_RectC_Size_is_set_on_an_RectC_Empty_rectangle", resourceCulture);
        }
        internal static string RectC_Width_RectC_Width_is_set_on_an_RectC_Empty_rectangle {
            get => ResourceManager.GetString("RectC_Width_RectC_Width_is_set_on_an_RectC_Empty_rectangle", resourceCulture);
        }
        internal static string RectC_X_RectC_X_is_set_on_an_RectC_Empty_rectangle {
            get => ResourceManager.GetString("RectC_X_RectC_X_is_set_on_an_RectC_Empty_rectangle", resourceCulture);
        }
        internal static string RectC_Y_RectC_Y_is_set_on_an_RectC_Empty_rectangle {
            get => ResourceManager.GetString("RectC_Y_RectC_Y_is_set_on_an_RectC_Empty_rectangle", resourceCulture);
        }
        internal static string SampleDataBlock_AddData_The_data_block_is_full {
            get => ResourceManager.GetString("SampleDataBlock_AddData_The_data_block_is_full", resourceCulture);
        }
        internal static string TimeAxis__foregroundBinding_Foreground {
            get => ResourceManager.GetString("TimeAxis__foregroundBinding_Foreground", resourceCulture);
        }
    }
}
