namespace LP.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Resources() {
        }
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LP.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static string IDS_AddPoint_prompt {
            get {
                return ResourceManager.GetString("IDS_AddPoint_prompt", resourceCulture);
            }
        }
        internal static string IDS_AskForEdges_prompt {
            get {
                return ResourceManager.GetString("IDS_AskForEdges_prompt", resourceCulture);
            }
        }
        internal static string IDS_Axis_Edit_KWord {
            get {
                return ResourceManager.GetString("IDS_Axis_Edit_KWord", resourceCulture);
            }
        }
        internal static string IDS_Axis_Kind {
            get {
                return ResourceManager.GetString("IDS_Axis_Kind", resourceCulture);
            }
        }
        internal static string IDS_BaseKm_KWord {
            get {
                return ResourceManager.GetString("IDS_BaseKm_KWord", resourceCulture);
            }
        }
        internal static string IDS_Close {
            get {
                return ResourceManager.GetString("IDS_Close", resourceCulture);
            }
        }
        internal static string IDS_Continue_KWord {
            get {
                return ResourceManager.GetString("IDS_Continue_KWord", resourceCulture);
            }
        }
        internal static string IDS_Crossection_BaseLevel_prompt {
            get {
                return ResourceManager.GetString("IDS_Crossection_BaseLevel_prompt", resourceCulture);
            }
        }
        internal static string IDS_Crossection_dlg_Attributes_Label {
            get {
                return ResourceManager.GetString("IDS_Crossection_dlg_Attributes_Label", resourceCulture);
            }
        }
        internal static string IDS_Crossection_Draw_position_prompt {
            get {
                return ResourceManager.GetString("IDS_Crossection_Draw_position_prompt", resourceCulture);
            }
        }
        internal static string IDS_Crossection_Draw_Select_prompt {
            get {
                return ResourceManager.GetString("IDS_Crossection_Draw_Select_prompt", resourceCulture);
            }
        }
        internal static string IDS_Crossection_Mode_Orto_kword {
            get {
                return ResourceManager.GetString("IDS_Crossection_Mode_Orto_kword", resourceCulture);
            }
        }
        internal static string IDS_Crossection_Mode_prompt {
            get {
                return ResourceManager.GetString("IDS_Crossection_Mode_prompt", resourceCulture);
            }
        }
        internal static string IDS_Crossection_Mode_Real_kword {
            get {
                return ResourceManager.GetString("IDS_Crossection_Mode_Real_kword", resourceCulture);
            }
        }
        internal static string IDS_Crossection_Rescale_InvalidSelection_prompt {
            get {
                return ResourceManager.GetString("IDS_Crossection_Rescale_InvalidSelection_prompt", resourceCulture);
            }
        }
        internal static string IDS_Crossection_Rescale_Scale_header {
            get {
                return ResourceManager.GetString("IDS_Crossection_Rescale_Scale_header", resourceCulture);
            }
        }
        internal static string IDS_Crossection_Rescale_SelectCrossection_prompt {
            get {
                return ResourceManager.GetString("IDS_Crossection_Rescale_SelectCrossection_prompt", resourceCulture);
            }
        }
        internal static string IDS_Crossection_ResetBaseLevel_InvalidSelection_prompt {
            get {
                return ResourceManager.GetString("IDS_Crossection_ResetBaseLevel_InvalidSelection_prompt", resourceCulture);
            }
        }
        internal static string IDS_Crossection_ResetBaseLevel_SelectCrossection_prompt {
            get {
                return ResourceManager.GetString("IDS_Crossection_ResetBaseLevel_SelectCrossection_prompt", resourceCulture);
            }
        }
        internal static string IDS_CurveSelector_RejectedMessage {
            get {
                return ResourceManager.GetString("IDS_CurveSelector_RejectedMessage", resourceCulture);
            }
        }
        internal static string IDS_DescriptionKilometrage_Select_Prompt {
            get {
                return ResourceManager.GetString("IDS_DescriptionKilometrage_Select_Prompt", resourceCulture);
            }
        }
        internal static string IDS_Descriptions_Align_InvalidSelection_prompt {
            get {
                return ResourceManager.GetString("IDS_Descriptions_Align_InvalidSelection_prompt", resourceCulture);
            }
        }
        internal static string IDS_Descriptions_Align_SelectBase_prompt {
            get {
                return ResourceManager.GetString("IDS_Descriptions_Align_SelectBase_prompt", resourceCulture);
            }
        }
        internal static string IDS_Descriptions_Align_SelectMLeaders_prompt {
            get {
                return ResourceManager.GetString("IDS_Descriptions_Align_SelectMLeaders_prompt", resourceCulture);
            }
        }
        internal static string IDS_Descriptions_fileLocked_error {
            get {
                return ResourceManager.GetString("IDS_Descriptions_fileLocked_error", resourceCulture);
            }
        }
        internal static string IDS_Descriptions_getFile_header {
            get {
                return ResourceManager.GetString("IDS_Descriptions_getFile_header", resourceCulture);
            }
        }
        internal static string IDS_Descriptions_importsummary_message {
            get {
                return ResourceManager.GetString("IDS_Descriptions_importsummary_message", resourceCulture);
            }
        }
        internal static string IDS_Descriptions_MoveMany_Select_prompt {
            get {
                return ResourceManager.GetString("IDS_Descriptions_MoveMany_Select_prompt", resourceCulture);
            }
        }
        internal static string IDS_Descriptions_MoveMany_Start_prompt {
            get {
                return ResourceManager.GetString("IDS_Descriptions_MoveMany_Start_prompt", resourceCulture);
            }
        }
        internal static string IDS_Descriptions_MoveMany_Target_prompt {
            get {
                return ResourceManager.GetString("IDS_Descriptions_MoveMany_Target_prompt", resourceCulture);
            }
        }
        internal static string IDS_Descriptions_NoArrow_InvalidSelection_prompt {
            get {
                return ResourceManager.GetString("IDS_Descriptions_NoArrow_InvalidSelection_prompt", resourceCulture);
            }
        }
        internal static string IDS_Descriptions_NoArrow_SelectMLeaders_prompt {
            get {
                return ResourceManager.GetString("IDS_Descriptions_NoArrow_SelectMLeaders_prompt", resourceCulture);
            }
        }
        internal static string IDS_Descriptions_Rotate_SelectTemplate_prompt {
            get {
                return ResourceManager.GetString("IDS_Descriptions_Rotate_SelectTemplate_prompt", resourceCulture);
            }
        }
        internal static string IDS_Draw {
            get {
                return ResourceManager.GetString("IDS_Draw", resourceCulture);
            }
        }
        internal static string IDS_Draw_Curve_InputNumbers_prompt {
            get {
                return ResourceManager.GetString("IDS_Draw_Curve_InputNumbers_prompt", resourceCulture);
            }
        }
        internal static string IDS_Draw_Curve_prompt {
            get {
                return ResourceManager.GetString("IDS_Draw_Curve_prompt", resourceCulture);
            }
        }
        internal static string IDS_Draw_Curve_SelectAxis_prompt {
            get {
                return ResourceManager.GetString("IDS_Draw_Curve_SelectAxis_prompt", resourceCulture);
            }
        }
        internal static string IDS_DrawAxis_BaseKm_promp {
            get {
                return ResourceManager.GetString("IDS_DrawAxis_BaseKm_promp", resourceCulture);
            }
        }
        internal static string IDS_EmptyFilePath_Error {
            get {
                return ResourceManager.GetString("IDS_EmptyFilePath_Error", resourceCulture);
            }
        }
        internal static string IDS_Error {
            get {
                return ResourceManager.GetString("IDS_Error", resourceCulture);
            }
        }
        internal static string IDS_Import_ColumnsGroup_Label {
            get {
                return ResourceManager.GetString("IDS_Import_ColumnsGroup_Label", resourceCulture);
            }
        }
        internal static string IDS_Import_ColumnsOrder_Label {
            get {
                return ResourceManager.GetString("IDS_Import_ColumnsOrder_Label", resourceCulture);
            }
        }
        internal static string IDS_Import_ColumnsOrdersGroup_Label {
            get {
                return ResourceManager.GetString("IDS_Import_ColumnsOrdersGroup_Label", resourceCulture);
            }
        }
        internal static string IDS_Import_ColumnsSeparator_Label {
            get {
                return ResourceManager.GetString("IDS_Import_ColumnsSeparator_Label", resourceCulture);
            }
        }
        internal static string IDS_Import_DataColumnLayer_Header {
            get {
                return ResourceManager.GetString("IDS_Import_DataColumnLayer_Header", resourceCulture);
            }
        }
        internal static string IDS_Import_DataColumnNr_Header {
            get {
                return ResourceManager.GetString("IDS_Import_DataColumnNr_Header", resourceCulture);
            }
        }
        internal static string IDS_Import_DataColumnOpis_Header {
            get {
                return ResourceManager.GetString("IDS_Import_DataColumnOpis_Header", resourceCulture);
            }
        }
        internal static string IDS_Import_DataColumnX_Header {
            get {
                return ResourceManager.GetString("IDS_Import_DataColumnX_Header", resourceCulture);
            }
        }
        internal static string IDS_Import_DataColumnY_Header {
            get {
                return ResourceManager.GetString("IDS_Import_DataColumnY_Header", resourceCulture);
            }
        }
        internal static string IDS_Import_DataColumnZ_Header {
            get {
                return ResourceManager.GetString("IDS_Import_DataColumnZ_Header", resourceCulture);
            }
        }
        internal static string IDS_Import_DataGroup_Label {
            get {
                return ResourceManager.GetString("IDS_Import_DataGroup_Label", resourceCulture);
            }
        }
        internal static string IDS_Import_DataPathGroup_Label {
            get {
                return ResourceManager.GetString("IDS_Import_DataPathGroup_Label", resourceCulture);
            }
        }
        internal static string IDS_Import_Dialog_Label {
            get {
                return ResourceManager.GetString("IDS_Import_Dialog_Label", resourceCulture);
            }
        }
        internal static string IDS_Import_FormatGroup_Label {
            get {
                return ResourceManager.GetString("IDS_Import_FormatGroup_Label", resourceCulture);
            }
        }
        internal static string IDS_Import_FormatTemplate_Label {
            get {
                return ResourceManager.GetString("IDS_Import_FormatTemplate_Label", resourceCulture);
            }
        }
        internal static string IDS_Import_Size_Label {
            get {
                return ResourceManager.GetString("IDS_Import_Size_Label", resourceCulture);
            }
        }
        internal static string IDS_Kilometrage_Axis_prompt {
            get {
                return ResourceManager.GetString("IDS_Kilometrage_Axis_prompt", resourceCulture);
            }
        }
        internal static string IDS_Kilometrage_Select_ByAxisKWord {
            get {
                return ResourceManager.GetString("IDS_Kilometrage_Select_ByAxisKWord", resourceCulture);
            }
        }
        internal static string IDS_Kilometrage_Select_PromptForAdding {
            get {
                return ResourceManager.GetString("IDS_Kilometrage_Select_PromptForAdding", resourceCulture);
            }
        }
        internal static string IDS_Kilometrage_Select_PromptForRemoval {
            get {
                return ResourceManager.GetString("IDS_Kilometrage_Select_PromptForRemoval", resourceCulture);
            }
        }
        internal static string IDS_KWordSelector_NoSelection_prompt {
            get {
                return ResourceManager.GetString("IDS_KWordSelector_NoSelection_prompt", resourceCulture);
            }
        }
        internal static string IDS_KWordSelector_OK_label {
            get {
                return ResourceManager.GetString("IDS_KWordSelector_OK_label", resourceCulture);
            }
        }
        internal static string IDS_Layer_label {
            get {
                return ResourceManager.GetString("IDS_Layer_label", resourceCulture);
            }
        }
        internal static string IDS_NoDataFormatSelected_Error {
            get {
                return ResourceManager.GetString("IDS_NoDataFormatSelected_Error", resourceCulture);
            }
        }
        internal static string IDS_NoExistingFile_Error {
            get {
                return ResourceManager.GetString("IDS_NoExistingFile_Error", resourceCulture);
            }
        }
        internal static string IDS_Number_kword {
            get {
                return ResourceManager.GetString("IDS_Number_kword", resourceCulture);
            }
        }
        internal static string IDS_Number_label {
            get {
                return ResourceManager.GetString("IDS_Number_label", resourceCulture);
            }
        }
        internal static string IDS_PointDlg_meaning_label {
            get {
                return ResourceManager.GetString("IDS_PointDlg_meaning_label", resourceCulture);
            }
        }
        internal static string IDS_PointDlg_missing {
            get {
                return ResourceManager.GetString("IDS_PointDlg_missing", resourceCulture);
            }
        }
        internal static string IDS_PointInsert_prompt {
            get {
                return ResourceManager.GetString("IDS_PointInsert_prompt", resourceCulture);
            }
        }
        internal static string IDS_Points_Import_summary {
            get {
                return ResourceManager.GetString("IDS_Points_Import_summary", resourceCulture);
            }
        }
        internal static string IDS_PointToDescribe_prompt {
            get {
                return ResourceManager.GetString("IDS_PointToDescribe_prompt", resourceCulture);
            }
        }
        internal static string IDS_Profile_Config_DialogHeader {
            get {
                return ResourceManager.GetString("IDS_Profile_Config_DialogHeader", resourceCulture);
            }
        }
        internal static string IDS_Profile_Config_OK_label {
            get {
                return ResourceManager.GetString("IDS_Profile_Config_OK_label", resourceCulture);
            }
        }
        internal static string IDS_Profile_Config_TextSizeScale_label {
            get {
                return ResourceManager.GetString("IDS_Profile_Config_TextSizeScale_label", resourceCulture);
            }
        }
        internal static string IDS_Profile_Config_XScale_label {
            get {
                return ResourceManager.GetString("IDS_Profile_Config_XScale_label", resourceCulture);
            }
        }
        internal static string IDS_Profile_Config_YScale_label {
            get {
                return ResourceManager.GetString("IDS_Profile_Config_YScale_label", resourceCulture);
            }
        }
        internal static string IDS_Profile_dlg_Attributes_Label {
            get {
                return ResourceManager.GetString("IDS_Profile_dlg_Attributes_Label", resourceCulture);
            }
        }
        internal static string IDS_Profile_InvalidKind_prompt {
            get {
                return ResourceManager.GetString("IDS_Profile_InvalidKind_prompt", resourceCulture);
            }
        }
        internal static string IDS_Profile_Position_prompt {
            get {
                return ResourceManager.GetString("IDS_Profile_Position_prompt", resourceCulture);
            }
        }
        internal static string IDS_Profile_SelectEdgeorAxis_prompt {
            get {
                return ResourceManager.GetString("IDS_Profile_SelectEdgeorAxis_prompt", resourceCulture);
            }
        }
        internal static string IDS_Profile_SelectTemplate_defaultExtension {
            get {
                return ResourceManager.GetString("IDS_Profile_SelectTemplate_defaultExtension", resourceCulture);
            }
        }
        internal static string IDS_Profile_SelectTemplate_Header {
            get {
                return ResourceManager.GetString("IDS_Profile_SelectTemplate_Header", resourceCulture);
            }
        }
        internal static string IDS_Question {
            get {
                return ResourceManager.GetString("IDS_Question", resourceCulture);
            }
        }
        internal static string IDS_Select_AnyCurveToAddPoint_prompt {
            get {
                return ResourceManager.GetString("IDS_Select_AnyCurveToAddPoint_prompt", resourceCulture);
            }
        }
        internal static string IDS_Select_AnyCurveToRemovePoint_prompt {
            get {
                return ResourceManager.GetString("IDS_Select_AnyCurveToRemovePoint_prompt", resourceCulture);
            }
        }
        internal static string IDS_Select_Axis_prompt {
            get {
                return ResourceManager.GetString("IDS_Select_Axis_prompt", resourceCulture);
            }
        }
        internal static string IDS_Select_CrossectionAxis_prompt {
            get {
                return ResourceManager.GetString("IDS_Select_CrossectionAxis_prompt", resourceCulture);
            }
        }
        internal static string IDS_Select_Edge_prompt {
            get {
                return ResourceManager.GetString("IDS_Select_Edge_prompt", resourceCulture);
            }
        }
        internal static string IDS_Select_EdgeType_prompt {
            get {
                return ResourceManager.GetString("IDS_Select_EdgeType_prompt", resourceCulture);
            }
        }
        internal static string IDS_Select_EdgeTypeOrName_prompt {
            get {
                return ResourceManager.GetString("IDS_Select_EdgeTypeOrName_prompt", resourceCulture);
            }
        }
        internal static string IDS_Select_label {
            get {
                return ResourceManager.GetString("IDS_Select_label", resourceCulture);
            }
        }
        internal static string IDS_SelectPointByAxis_prompt {
            get {
                return ResourceManager.GetString("IDS_SelectPointByAxis_prompt", resourceCulture);
            }
        }
        internal static string IDS_SelectPointByAxis_summary {
            get {
                return ResourceManager.GetString("IDS_SelectPointByAxis_summary", resourceCulture);
            }
        }
        internal static string IDS_Space_Kword {
            get {
                return ResourceManager.GetString("IDS_Space_Kword", resourceCulture);
            }
        }
        internal static string IDS_TAB_Kword {
            get {
                return ResourceManager.GetString("IDS_TAB_Kword", resourceCulture);
            }
        }
        internal static string IDS_Undo_kword {
            get {
                return ResourceManager.GetString("IDS_Undo_kword", resourceCulture);
            }
        }
        internal static string IDS_Visibility_Layer_prompt {
            get {
                return ResourceManager.GetString("IDS_Visibility_Layer_prompt", resourceCulture);
            }
        }
    }
}
