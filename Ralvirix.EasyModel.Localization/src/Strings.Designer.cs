namespace Ralvirix.EasyModel.Localization {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Ralvirix.EasyModel.Localization.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcen-Suchvorgänge, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ActionPunchAnalogueTopIntoScan {
            get {
                return ResourceManager.GetString("ActionPunchAnalogueTopIntoScan", resourceCulture);
            }
        }
        
        public static string App_Popup_AbortClose_IsSending_Description {
            get {
                return ResourceManager.GetString("App_Popup_AbortClose_IsSending_Description", resourceCulture);
            }
        }
        
        public static string App_Popup_AbortClose_IsSending_Headline {
            get {
                return ResourceManager.GetString("App_Popup_AbortClose_IsSending_Headline", resourceCulture);
            }
        }
        
        public static string AppInstallingPython {
            get {
                return ResourceManager.GetString("AppInstallingPython", resourceCulture);
            }
        }
        
        public static string AppSettings_Header {
            get {
                return ResourceManager.GetString("AppSettings_Header", resourceCulture);
            }
        }
        
        public static string AppSettings_RemovableParameterSet {
            get {
                return ResourceManager.GetString("AppSettings_RemovableParameterSet", resourceCulture);
            }
        }
        
        public static string AppStarting {
            get {
                return ResourceManager.GetString("AppStarting", resourceCulture);
            }
        }
        
        public static string Attachment_OrthodontiaLinkage_ScalePercent {
            get {
                return ResourceManager.GetString("Attachment_OrthodontiaLinkage_ScalePercent", resourceCulture);
            }
        }
        
        public static string Attachment_xSNAP_Bar_HasGuide {
            get {
                return ResourceManager.GetString("Attachment_xSNAP_Bar_HasGuide", resourceCulture);
            }
        }
        
        public static string Attachment_xSNAP_Clamp_Angle {
            get {
                return ResourceManager.GetString("Attachment_xSNAP_Clamp_Angle", resourceCulture);
            }
        }
        
        public static string Attachment_xSNAP_Clamp_JointScale {
            get {
                return ResourceManager.GetString("Attachment_xSNAP_Clamp_JointScale", resourceCulture);
            }
        }
        
        public static string AttachmentArticulatorPinsTools_Parameter {
            get {
                return ResourceManager.GetString("AttachmentArticulatorPinsTools_Parameter", resourceCulture);
            }
        }
        
        public static string AttachmentEngraving_IsAdditive {
            get {
                return ResourceManager.GetString("AttachmentEngraving_IsAdditive", resourceCulture);
            }
        }
        
        public static string AttachmentEngraving_Rotate180 {
            get {
                return ResourceManager.GetString("AttachmentEngraving_Rotate180", resourceCulture);
            }
        }
        
        public static string AttachmentType_xSNAP_Bar {
            get {
                return ResourceManager.GetString("AttachmentType_xSNAP_Bar", resourceCulture);
            }
        }
        
        public static string AttachmentType_xSNAP_Clamp {
            get {
                return ResourceManager.GetString("AttachmentType_xSNAP_Clamp", resourceCulture);
            }
        }
        
        public static string AxioprisaService_Choose_Desc {
            get {
                return ResourceManager.GetString("AxioprisaService_Choose_Desc", resourceCulture);
            }
        }
        
        public static string AxioprisaService_Choose_Headline {
            get {
                return ResourceManager.GetString("AxioprisaService_Choose_Headline", resourceCulture);
            }
        }
        
        public static string AxioprisaService_Choose_Save {
            get {
                return ResourceManager.GetString("AxioprisaService_Choose_Save", resourceCulture);
            }
        }
        
        public static string AxioprisaService_Choose_Send {
            get {
                return ResourceManager.GetString("AxioprisaService_Choose_Send", resourceCulture);
            }
        }
        
        public static string Catalogue_AndererResinDrucker {
            get {
                return ResourceManager.GetString("Catalogue_AndererResinDrucker", resourceCulture);
            }
        }
        
        public static string Catalogue_FilamentDrucker {
            get {
                return ResourceManager.GetString("Catalogue_FilamentDrucker", resourceCulture);
            }
        }
        
        public static string Catalogue_SHERAprintDrucker {
            get {
                return ResourceManager.GetString("Catalogue_SHERAprintDrucker", resourceCulture);
            }
        }
        
        public static string EditStumpDetailsToolsView_SeamsImportExport_ExportXyz {
            get {
                return ResourceManager.GetString("EditStumpDetailsToolsView_SeamsImportExport_ExportXyz", resourceCulture);
            }
        }
        
        public static string EditStumpDetailsToolsView_SeamsImportExport_Header {
            get {
                return ResourceManager.GetString("EditStumpDetailsToolsView_SeamsImportExport_Header", resourceCulture);
            }
        }
        
        public static string EditStumpDetailsToolsView_SeamsImportExport_ImportAction {
            get {
                return ResourceManager.GetString("EditStumpDetailsToolsView_SeamsImportExport_ImportAction", resourceCulture);
            }
        }
        
        public static string EditStumpDetailsToolsView_SeamsImportExport_ProjectNamePlaceholder {
            get {
                return ResourceManager.GetString("EditStumpDetailsToolsView_SeamsImportExport_ProjectNamePlaceholder", resourceCulture);
            }
        }
        
        public static string EditStumpDetailsToolsViewModel_ExportAll_Exception_Desc {
            get {
                return ResourceManager.GetString("EditStumpDetailsToolsViewModel_ExportAll_Exception_Desc", resourceCulture);
            }
        }
        
        public static string EditStumpDetailsToolsViewModel_ExportAll_Exception_Headline {
            get {
                return ResourceManager.GetString("EditStumpDetailsToolsViewModel_ExportAll_Exception_Headline", resourceCulture);
            }
        }
        
        public static string ExocadIo_Fail_CantReadToothNumberFromFileName {
            get {
                return ResourceManager.GetString("ExocadIo_Fail_CantReadToothNumberFromFileName", resourceCulture);
            }
        }
        
        public static string ExocadIo_Fail_FileGeneralDesc {
            get {
                return ResourceManager.GetString("ExocadIo_Fail_FileGeneralDesc", resourceCulture);
            }
        }
        
        public static string ExocadIo_Fail_ImportFailed_DescGeneral {
            get {
                return ResourceManager.GetString("ExocadIo_Fail_ImportFailed_DescGeneral", resourceCulture);
            }
        }
        
        public static string ExocadIo_Fail_ImportFailed_Header {
            get {
                return ResourceManager.GetString("ExocadIo_Fail_ImportFailed_Header", resourceCulture);
            }
        }
        
        public static string ExocadIo_Fail_NoImplantTransform {
            get {
                return ResourceManager.GetString("ExocadIo_Fail_NoImplantTransform", resourceCulture);
            }
        }
        
        public static string ExocadIo_Fail_NoTeethCollection {
            get {
                return ResourceManager.GetString("ExocadIo_Fail_NoTeethCollection", resourceCulture);
            }
        }
        
        public static string ExocadIo_Fail_NoToothExisting {
            get {
                return ResourceManager.GetString("ExocadIo_Fail_NoToothExisting", resourceCulture);
            }
        }
        
        public static string ExocadIo_Fail_NoTransformToScan {
            get {
                return ResourceManager.GetString("ExocadIo_Fail_NoTransformToScan", resourceCulture);
            }
        }
        
        public static string ExocadIo_Fail_SingleFile_FileContainsNoSeam {
            get {
                return ResourceManager.GetString("ExocadIo_Fail_SingleFile_FileContainsNoSeam", resourceCulture);
            }
        }
        
        public static string ExocadIo_Fail_SingleFile_Header {
            get {
                return ResourceManager.GetString("ExocadIo_Fail_SingleFile_Header", resourceCulture);
            }
        }
        
        public static string ExocadIo_Fail_WrongExtension {
            get {
                return ResourceManager.GetString("ExocadIo_Fail_WrongExtension", resourceCulture);
            }
        }
        
        public static string ImportScaninfoCommon_NoMatchingToothHere {
            get {
                return ResourceManager.GetString("ImportScaninfoCommon_NoMatchingToothHere", resourceCulture);
            }
        }
        
        public static string ImportScaninfoCommon_WarningCollectionPreamble {
            get {
                return ResourceManager.GetString("ImportScaninfoCommon_WarningCollectionPreamble", resourceCulture);
            }
        }
        
        public static string JawRidge_VestibulCaps {
            get {
                return ResourceManager.GetString("JawRidge_VestibulCaps", resourceCulture);
            }
        }
        
        public static string Login_AlwaysDoLastAction {
            get {
                return ResourceManager.GetString("Login_AlwaysDoLastAction", resourceCulture);
            }
        }
        
        public static string Login_Fail_CopyDetails {
            get {
                return ResourceManager.GetString("Login_Fail_CopyDetails", resourceCulture);
            }
        }
        
        public static string Login_Fail_Desc {
            get {
                return ResourceManager.GetString("Login_Fail_Desc", resourceCulture);
            }
        }
        
        public static string Login_Fail_Headline {
            get {
                return ResourceManager.GetString("Login_Fail_Headline", resourceCulture);
            }
        }
        
        public static string Login_ResponseParseError_Description {
            get {
                return ResourceManager.GetString("Login_ResponseParseError_Description", resourceCulture);
            }
        }
        
        public static string Login_ResponseParseError_Headline {
            get {
                return ResourceManager.GetString("Login_ResponseParseError_Headline", resourceCulture);
            }
        }
        
        public static string Login_Skip {
            get {
                return ResourceManager.GetString("Login_Skip", resourceCulture);
            }
        }
        
        public static string Login_UserNumber_ErrorGeneral {
            get {
                return ResourceManager.GetString("Login_UserNumber_ErrorGeneral", resourceCulture);
            }
        }
        
        public static string LoginDialogue_CustomerNumber {
            get {
                return ResourceManager.GetString("LoginDialogue_CustomerNumber", resourceCulture);
            }
        }
        
        public static string LoginDialogue_InvoiceNumber {
            get {
                return ResourceManager.GetString("LoginDialogue_InvoiceNumber", resourceCulture);
            }
        }
        
        public static string ManufacturingShellMandible {
            get {
                return ResourceManager.GetString("ManufacturingShellMandible", resourceCulture);
            }
        }
        
        public static string ManufacturingShellMaxilla {
            get {
                return ResourceManager.GetString("ManufacturingShellMaxilla", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_ActionNavigatePrintCreationMore {
            get {
                return ResourceManager.GetString("OrderConfigurator_ActionNavigatePrintCreationMore", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_ActionSave {
            get {
                return ResourceManager.GetString("OrderConfigurator_ActionSave", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_ActionSend {
            get {
                return ResourceManager.GetString("OrderConfigurator_ActionSend", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_AdditionalMandibleScan {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_AdditionalMandibleScan", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_AdditionalMaxillaScan {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_AdditionalMaxillaScan", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_AdditionalModels {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_AdditionalModels", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_AdditionalModels_FromAdditionalScan {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_AdditionalModels_FromAdditionalScan", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_AdditionalModels_FromScansBothSingle {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_AdditionalModels_FromScansBothSingle", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_AdditionalModelsTooltip {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_AdditionalModelsTooltip", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_Header {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_Header", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_Hint {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_Hint", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_Jaw_Lower {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_Jaw_Lower", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_Jaw_Upper {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_Jaw_Upper", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_ModelPlates {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_ModelPlates", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_ModelShape {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_ModelShape", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_ModelShape_ForOrthodontist {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_ModelShape_ForOrthodontist", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_ModelShape_Full {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_ModelShape_Full", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Dental_ModelShape_Quadrant {
            get {
                return ResourceManager.GetString("OrderConfigurator_Dental_ModelShape_Quadrant", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_DoctorSurname {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_DoctorSurname", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_Header {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_Header", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_Id {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_Id", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_MaterialModel {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_MaterialModel", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_MaterialStump {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_MaterialStump", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_OrderTypeDesignDescription {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_OrderTypeDesignDescription", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_OrderTypeDesignHeader {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_OrderTypeDesignHeader", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_OrderTypeHeader {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_OrderTypeHeader", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_OrderTypePredesignedDescription {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_OrderTypePredesignedDescription", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_OrderTypePredesignedHeader {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_OrderTypePredesignedHeader", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_PatientAlias {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_PatientAlias", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_PatientForename {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_PatientForename", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_PatientNumber {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_PatientNumber", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_PatientSurname {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_PatientSurname", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_RemarksConcerningOrderHeader {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_RemarksConcerningOrderHeader", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_Sonderartikulation {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_Sonderartikulation", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_SonderartikulationInfo {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_SonderartikulationInfo", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_SonderartikulationTooltip {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_SonderartikulationTooltip", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_Tag {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_Tag", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Details_TechnicianSurname {
            get {
                return ResourceManager.GetString("OrderConfigurator_Details_TechnicianSurname", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Druckerauswahl {
            get {
                return ResourceManager.GetString("OrderConfigurator_Druckerauswahl", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Files_AddAction {
            get {
                return ResourceManager.GetString("OrderConfigurator_Files_AddAction", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Files_Header {
            get {
                return ResourceManager.GetString("OrderConfigurator_Files_Header", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Files_Hint {
            get {
                return ResourceManager.GetString("OrderConfigurator_Files_Hint", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Files_HintEqualTypeMerge {
            get {
                return ResourceManager.GetString("OrderConfigurator_Files_HintEqualTypeMerge", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Files_HintTooManyJaws {
            get {
                return ResourceManager.GetString("OrderConfigurator_Files_HintTooManyJaws", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Files_MaxSize {
            get {
                return ResourceManager.GetString("OrderConfigurator_Files_MaxSize", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_HeaderNew {
            get {
                return ResourceManager.GetString("OrderConfigurator_HeaderNew", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_ImplantDialogue_AnyOtherManufacturerMore {
            get {
                return ResourceManager.GetString("OrderConfigurator_ImplantDialogue_AnyOtherManufacturerMore", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_ImplantDialogue_Description {
            get {
                return ResourceManager.GetString("OrderConfigurator_ImplantDialogue_Description", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_ImplantDialogue_Header {
            get {
                return ResourceManager.GetString("OrderConfigurator_ImplantDialogue_Header", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_ImplantDialogue_Manufacturer {
            get {
                return ResourceManager.GetString("OrderConfigurator_ImplantDialogue_Manufacturer", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_ImplantDialogue_OtherSystem {
            get {
                return ResourceManager.GetString("OrderConfigurator_ImplantDialogue_OtherSystem", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_ImplantDialogue_System {
            get {
                return ResourceManager.GetString("OrderConfigurator_ImplantDialogue_System", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_MandatoryFieldIndication {
            get {
                return ResourceManager.GetString("OrderConfigurator_MandatoryFieldIndication", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Popup_DeleteOrder_Abort {
            get {
                return ResourceManager.GetString("OrderConfigurator_Popup_DeleteOrder_Abort", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Popup_DeleteOrder_Description {
            get {
                return ResourceManager.GetString("OrderConfigurator_Popup_DeleteOrder_Description", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Popup_DeleteOrder_Do {
            get {
                return ResourceManager.GetString("OrderConfigurator_Popup_DeleteOrder_Do", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Popup_DeleteOrder_Headline {
            get {
                return ResourceManager.GetString("OrderConfigurator_Popup_DeleteOrder_Headline", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Popup_DeleteOrderAbort_Description {
            get {
                return ResourceManager.GetString("OrderConfigurator_Popup_DeleteOrderAbort_Description", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Popup_DeleteOrderAbort_Headline {
            get {
                return ResourceManager.GetString("OrderConfigurator_Popup_DeleteOrderAbort_Headline", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Popup_ValidationError_ElementNotSupported {
            get {
                return ResourceManager.GetString("OrderConfigurator_Popup_ValidationError_ElementNotSupported", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Popup_ValidationError_Headline {
            get {
                return ResourceManager.GetString("OrderConfigurator_Popup_ValidationError_Headline", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Popup_ValidationError_ImplantDetails {
            get {
                return ResourceManager.GetString("OrderConfigurator_Popup_ValidationError_ImplantDetails", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Popup_ValidationError_StumpFiles {
            get {
                return ResourceManager.GetString("OrderConfigurator_Popup_ValidationError_StumpFiles", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Popup_ValidationError_StumpNotation {
            get {
                return ResourceManager.GetString("OrderConfigurator_Popup_ValidationError_StumpNotation", resourceCulture);
            }
        }
        
        public static string OrderConfigurator_Popup_ValidationError_StumpUnexpectedFile {
            get {
                return ResourceManager.GetString("OrderConfigurator_Popup_ValidationError_StumpUnexpectedFile", resourceCulture);
            }
        }
        
        public static string OrderDocument_EmptyEntryDefault_Text {
            get {
                return ResourceManager.GetString("OrderDocument_EmptyEntryDefault_Text", resourceCulture);
            }
        }
        
        public static string OrderEditor_NewVersionNotice {
            get {
                return ResourceManager.GetString("OrderEditor_NewVersionNotice", resourceCulture);
            }
        }
        
        public static string OrderMinimumEditor_Files_Header {
            get {
                return ResourceManager.GetString("OrderMinimumEditor_Files_Header", resourceCulture);
            }
        }
        
        public static string OrderMinimumEditor_Files_Hint {
            get {
                return ResourceManager.GetString("OrderMinimumEditor_Files_Hint", resourceCulture);
            }
        }
        
        public static string OrderMinimumEditor_RemarksConcerningOrder_Header {
            get {
                return ResourceManager.GetString("OrderMinimumEditor_RemarksConcerningOrder_Header", resourceCulture);
            }
        }
        
        public static string OrderSent_FailDescription {
            get {
                return ResourceManager.GetString("OrderSent_FailDescription", resourceCulture);
            }
        }
        
        public static string OrderSent_FailHeader {
            get {
                return ResourceManager.GetString("OrderSent_FailHeader", resourceCulture);
            }
        }
        
        public static string OrderSent_FailOfflineDescription {
            get {
                return ResourceManager.GetString("OrderSent_FailOfflineDescription", resourceCulture);
            }
        }
        
        public static string OrderSent_FailStartDescription {
            get {
                return ResourceManager.GetString("OrderSent_FailStartDescription", resourceCulture);
            }
        }
        
        public static string OrderSent_FailTitle {
            get {
                return ResourceManager.GetString("OrderSent_FailTitle", resourceCulture);
            }
        }
        
        public static string OrderSent_SendingDescription {
            get {
                return ResourceManager.GetString("OrderSent_SendingDescription", resourceCulture);
            }
        }
        
        public static string OrderSent_SendingHeader {
            get {
                return ResourceManager.GetString("OrderSent_SendingHeader", resourceCulture);
            }
        }
        
        public static string OrderSent_SendingTitle {
            get {
                return ResourceManager.GetString("OrderSent_SendingTitle", resourceCulture);
            }
        }
        
        public static string OrderSent_SuccessDescription {
            get {
                return ResourceManager.GetString("OrderSent_SuccessDescription", resourceCulture);
            }
        }
        
        public static string OrderSent_SuccessHeader {
            get {
                return ResourceManager.GetString("OrderSent_SuccessHeader", resourceCulture);
            }
        }
        
        public static string OrderSent_SuccessTitle {
            get {
                return ResourceManager.GetString("OrderSent_SuccessTitle", resourceCulture);
            }
        }
        
        public static string OrdersNewOrderAxioPrisaButton {
            get {
                return ResourceManager.GetString("OrdersNewOrderAxioPrisaButton", resourceCulture);
            }
        }
        
        public static string OrdersNewOrderByConfiguratorButton {
            get {
                return ResourceManager.GetString("OrdersNewOrderByConfiguratorButton", resourceCulture);
            }
        }
        
        public static string OrdersNewOrderByExternalDataButton {
            get {
                return ResourceManager.GetString("OrdersNewOrderByExternalDataButton", resourceCulture);
            }
        }
        
        public static string OrdersNewOrderOrthodontiaButton {
            get {
                return ResourceManager.GetString("OrdersNewOrderOrthodontiaButton", resourceCulture);
            }
        }
        
        public static string OrdersOverviewListHeader {
            get {
                return ResourceManager.GetString("OrdersOverviewListHeader", resourceCulture);
            }
        }
        
        public static string OrdersOverviewSearchHint {
            get {
                return ResourceManager.GetString("OrdersOverviewSearchHint", resourceCulture);
            }
        }
        
        public static string Outbox_DisableInPositionByXsnap {
            get {
                return ResourceManager.GetString("Outbox_DisableInPositionByXsnap", resourceCulture);
            }
        }
        
        public static string Outbox_Report_Do {
            get {
                return ResourceManager.GetString("Outbox_Report_Do", resourceCulture);
            }
        }
        
        public static string Outbox_Report_Error {
            get {
                return ResourceManager.GetString("Outbox_Report_Error", resourceCulture);
            }
        }
        
        public static string Outbox_Report_Header {
            get {
                return ResourceManager.GetString("Outbox_Report_Header", resourceCulture);
            }
        }
        
        public static string Outbox_Report_Hint {
            get {
                return ResourceManager.GetString("Outbox_Report_Hint", resourceCulture);
            }
        }
        
        public static string Outbox_Report_IncludeOrder {
            get {
                return ResourceManager.GetString("Outbox_Report_IncludeOrder", resourceCulture);
            }
        }
        
        public static string OutboxToolsView_StumpGroupCheckbox {
            get {
                return ResourceManager.GetString("OutboxToolsView_StumpGroupCheckbox", resourceCulture);
            }
        }
        
        public static string OutputFailed {
            get {
                return ResourceManager.GetString("OutputFailed", resourceCulture);
            }
        }
        
        public static string OutputFailedDescriptionTips {
            get {
                return ResourceManager.GetString("OutputFailedDescriptionTips", resourceCulture);
            }
        }
        
        public static string ParameterSet_AttachId {
            get {
                return ResourceManager.GetString("ParameterSet_AttachId", resourceCulture);
            }
        }
        
        public static string ParameterSet_CustomHeader {
            get {
                return ResourceManager.GetString("ParameterSet_CustomHeader", resourceCulture);
            }
        }
        
        public static string ParameterSet_DefaultOrthodontiaLinkageScalePercent {
            get {
                return ResourceManager.GetString("ParameterSet_DefaultOrthodontiaLinkageScalePercent", resourceCulture);
            }
        }
        
        public static string ParameterSet_ModelHeader {
            get {
                return ResourceManager.GetString("ParameterSet_ModelHeader", resourceCulture);
            }
        }
        
        public static string ParameterSet_RalvirixHeader {
            get {
                return ResourceManager.GetString("ParameterSet_RalvirixHeader", resourceCulture);
            }
        }
        
        public static string PreconditionSeamNotClosedHelpText {
            get {
                return ResourceManager.GetString("PreconditionSeamNotClosedHelpText", resourceCulture);
            }
        }
        
        public static string PreconditionSeamNotEnoughPointsHelpText {
            get {
                return ResourceManager.GetString("PreconditionSeamNotEnoughPointsHelpText", resourceCulture);
            }
        }
        
        public static string Preview3DHeader {
            get {
                return ResourceManager.GetString("Preview3DHeader", resourceCulture);
            }
        }
        
        public static string PrintCreation_Navigation_CreateNew {
            get {
                return ResourceManager.GetString("PrintCreation_Navigation_CreateNew", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_Alignment {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_Alignment", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_AlignToJawBone {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_AlignToJawBone", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_DesignManufacturing {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_DesignManufacturing", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_Finalize {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_Finalize", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_MarkJawRidge {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_MarkJawRidge", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_OcclusionPlane {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_OcclusionPlane", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_Outbox {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_Outbox", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_ScanAxes {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_ScanAxes", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_SculptJawBones {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_SculptJawBones", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_SculptJawBones_Add {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_SculptJawBones_Add", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_SculptJawBones_ClearArtifacts {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_SculptJawBones_ClearArtifacts", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_SculptJawBones_Cut {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_SculptJawBones_Cut", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_SculptJawBones_Erase {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_SculptJawBones_Erase", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_SculptJawBones_FillHoles {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_SculptJawBones_FillHoles", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_SculptJawBones_Remove {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_SculptJawBones_Remove", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_SculptJawBones_Smooth {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_SculptJawBones_Smooth", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_Socket {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_Socket", resourceCulture);
            }
        }
        
        public static string PrintCreation_Tool_StumpsAndImplants {
            get {
                return ResourceManager.GetString("PrintCreation_Tool_StumpsAndImplants", resourceCulture);
            }
        }
        
        public static string PrintCreation_Toolbox_Manual_Header {
            get {
                return ResourceManager.GetString("PrintCreation_Toolbox_Manual_Header", resourceCulture);
            }
        }
        
        public static string PrintCreation_Toolbox_NextStep {
            get {
                return ResourceManager.GetString("PrintCreation_Toolbox_NextStep", resourceCulture);
            }
        }
        
        public static string PrintCreation_Toolbox_PreviousStep {
            get {
                return ResourceManager.GetString("PrintCreation_Toolbox_PreviousStep", resourceCulture);
            }
        }
        
        public static string Registration_Header_Object {
            get {
                return ResourceManager.GetString("Registration_Header_Object", resourceCulture);
            }
        }
        
        public static string Registration_Header_Reference {
            get {
                return ResourceManager.GetString("Registration_Header_Reference", resourceCulture);
            }
        }
        
        public static string Registration_Header_Result {
            get {
                return ResourceManager.GetString("Registration_Header_Result", resourceCulture);
            }
        }
        
        public static string RegistrationToolsView_ImportHeader {
            get {
                return ResourceManager.GetString("RegistrationToolsView_ImportHeader", resourceCulture);
            }
        }
        
        public static string RemovableParameterSetEdit_XsnapPinFitting {
            get {
                return ResourceManager.GetString("RemovableParameterSetEdit_XsnapPinFitting", resourceCulture);
            }
        }
        
        public static string SchieneSHERAprintSplintFlex {
            get {
                return ResourceManager.GetString("SchieneSHERAprintSplintFlex", resourceCulture);
            }
        }
        
        public static string SchieneSHERAprintSplintTaff {
            get {
                return ResourceManager.GetString("SchieneSHERAprintSplintTaff", resourceCulture);
            }
        }
        
        public static string Shared_OrderConfigurableDisplayNameDefault {
            get {
                return ResourceManager.GetString("Shared_OrderConfigurableDisplayNameDefault", resourceCulture);
            }
        }
        
        public static string Shared_OrderMinimumDisplayName {
            get {
                return ResourceManager.GetString("Shared_OrderMinimumDisplayName", resourceCulture);
            }
        }
        
        public static string Shared_SelectFileRequestMore {
            get {
                return ResourceManager.GetString("Shared_SelectFileRequestMore", resourceCulture);
            }
        }
        
        public static string Shared_SelectSingleItemRequestMore {
            get {
                return ResourceManager.GetString("Shared_SelectSingleItemRequestMore", resourceCulture);
            }
        }
        
        public static string Shortcut_NavigateDown {
            get {
                return ResourceManager.GetString("Shortcut_NavigateDown", resourceCulture);
            }
        }
        
        public static string Shortcut_NavigateUp {
            get {
                return ResourceManager.GetString("Shortcut_NavigateUp", resourceCulture);
            }
        }
        
        public static string Shortcut_Redo {
            get {
                return ResourceManager.GetString("Shortcut_Redo", resourceCulture);
            }
        }
        
        public static string Shortcut_ResetCamera {
            get {
                return ResourceManager.GetString("Shortcut_ResetCamera", resourceCulture);
            }
        }
        
        public static string Shortcut_Undo {
            get {
                return ResourceManager.GetString("Shortcut_Undo", resourceCulture);
            }
        }
        
        public static string ShoutMessage_Header {
            get {
                return ResourceManager.GetString("ShoutMessage_Header", resourceCulture);
            }
        }
        
        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        public static string String10 {
            get {
                return ResourceManager.GetString("String10", resourceCulture);
            }
        }
        
        public static string String11 {
            get {
                return ResourceManager.GetString("String11", resourceCulture);
            }
        }
        
        public static string String12 {
            get {
                return ResourceManager.GetString("String12", resourceCulture);
            }
        }
        
        public static string String13 {
            get {
                return ResourceManager.GetString("String13", resourceCulture);
            }
        }
        
        public static string String14 {
            get {
                return ResourceManager.GetString("String14", resourceCulture);
            }
        }
        
        public static string String15 {
            get {
                return ResourceManager.GetString("String15", resourceCulture);
            }
        }
        
        public static string String16 {
            get {
                return ResourceManager.GetString("String16", resourceCulture);
            }
        }
        
        public static string String17 {
            get {
                return ResourceManager.GetString("String17", resourceCulture);
            }
        }
        
        public static string String18 {
            get {
                return ResourceManager.GetString("String18", resourceCulture);
            }
        }
        
        public static string String19 {
            get {
                return ResourceManager.GetString("String19", resourceCulture);
            }
        }
        
        public static string String2 {
            get {
                return ResourceManager.GetString("String2", resourceCulture);
            }
        }
        
        public static string String20 {
            get {
                return ResourceManager.GetString("String20", resourceCulture);
            }
        }
        
        public static string String21 {
            get {
                return ResourceManager.GetString("String21", resourceCulture);
            }
        }
        
        public static string String22 {
            get {
                return ResourceManager.GetString("String22", resourceCulture);
            }
        }
        
        public static string String23 {
            get {
                return ResourceManager.GetString("String23", resourceCulture);
            }
        }
        
        public static string String24 {
            get {
                return ResourceManager.GetString("String24", resourceCulture);
            }
        }
        
        public static string String25 {
            get {
                return ResourceManager.GetString("String25", resourceCulture);
            }
        }
        
        public static string String26 {
            get {
                return ResourceManager.GetString("String26", resourceCulture);
            }
        }
        
        public static string String27 {
            get {
                return ResourceManager.GetString("String27", resourceCulture);
            }
        }
        
        public static string String28 {
            get {
                return ResourceManager.GetString("String28", resourceCulture);
            }
        }
        
        public static string String29 {
            get {
                return ResourceManager.GetString("String29", resourceCulture);
            }
        }
        
        public static string String3 {
            get {
                return ResourceManager.GetString("String3", resourceCulture);
            }
        }
        
        public static string String30 {
            get {
                return ResourceManager.GetString("String30", resourceCulture);
            }
        }
        
        public static string String4 {
            get {
                return ResourceManager.GetString("String4", resourceCulture);
            }
        }
        
        public static string String5 {
            get {
                return ResourceManager.GetString("String5", resourceCulture);
            }
        }
        
        public static string String6 {
            get {
                return ResourceManager.GetString("String6", resourceCulture);
            }
        }
        
        public static string String7 {
            get {
                return ResourceManager.GetString("String7", resourceCulture);
            }
        }
        
        public static string String8 {
            get {
                return ResourceManager.GetString("String8", resourceCulture);
            }
        }
        
        public static string String9 {
            get {
                return ResourceManager.GetString("String9", resourceCulture);
            }
        }
        
        public static string StumpGroup {
            get {
                return ResourceManager.GetString("StumpGroup", resourceCulture);
            }
        }
        
        public static string StumpToolsAutoAll {
            get {
                return ResourceManager.GetString("StumpToolsAutoAll", resourceCulture);
            }
        }
        
        public static string SupportFileFormatsFilterName {
            get {
                return ResourceManager.GetString("SupportFileFormatsFilterName", resourceCulture);
            }
        }
        
        public static string Toolbar_Home {
            get {
                return ResourceManager.GetString("Toolbar_Home", resourceCulture);
            }
        }
        
        public static string Toolbar_Logout {
            get {
                return ResourceManager.GetString("Toolbar_Logout", resourceCulture);
            }
        }
        
        public static string UserService_DataTransferAcceptanceText_Au {
            get {
                return ResourceManager.GetString("UserService_DataTransferAcceptanceText_Au", resourceCulture);
            }
        }
        
        public static string Validation_Design_Implants_LoadError_Desc {
            get {
                return ResourceManager.GetString("Validation_Design_Implants_LoadError_Desc", resourceCulture);
            }
        }
    }
}
