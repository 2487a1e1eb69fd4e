namespace BELLENO.WS1 {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MarkupPoint", Namespace="http://schemas.datacontract.org/2004/07/BELLENO.WS1")]
    public class MarkupPoint : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private float XField;
        
        private float YField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float X {
            get {
                return this.XField;
            }
            set {
                this.XField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float Y {
            get {
                return this.YField;
            }
            set {
                this.YField = value;
            }
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://BELLENO.WS1.BE", ConfigurationName="IEnterpriseControl", CallbackContract=typeof(IEnterpriseControlCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
public interface IEnterpriseControl {
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/Heartbeat")]
    void Heartbeat(int seq);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ApplicationQuit")]
    void ApplicationQuit(bool force);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ApplicationHide")]
    void ApplicationHide(BELLENO.WS1.Screens screen);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ApplicationRestore")]
    void ApplicationRestore(BELLENO.WS1.Screens screen);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ViewCase")]
    void ViewCase(string patient_id);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ViewCaseStartingAt")]
    void ViewCaseStartingAt(string patient_id, string accession_number);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ViewAs")]
    void ViewAs(string patient_id, string patient_name, BELLENO.WS1.ModalityGroup[] modalities);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/NextCaseHint")]
    void NextCaseHint(string patient_id);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/AddCase")]
    void AddCase(string patient_id);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/CloseCase")]
    void CloseCase(bool force);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/DeleteCase")]
    void DeleteCase(string patient_id);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/DeleteObjects")]
    void DeleteObjects(string[] instance_uids);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BELLENO.WS1.BE/IEnterpriseControl/GetCaseStatus", ReplyAction="http://BELLENO.WS1.BE/IEnterpriseControl/GetCaseStatusResponse")]
    string GetCaseStatus(string patient_id);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/RulesCase")]
    void RulesCase(string patient_id);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/SetCaseStatus")]
    void SetCaseStatus(string patient_id, string status, string user);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/SetOverallCaseStatus")]
    void SetOverallCaseStatus(string patient_id, string status);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/SetUserOne")]
    void SetUserOne(string patient_id, string user_value);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/SetUserTwo")]
    void SetUserTwo(string patient_id, string user_value);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ReadyCase")]
    void ReadyCase(string patient_id, bool ready);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/RequestSync")]
    void RequestSync();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BELLENO.WS1.BE/IEnterpriseControl/IsPatientPresent", ReplyAction="http://BELLENO.WS1.BE/IEnterpriseControl/IsPatientPresentResponse")]
    bool IsPatientPresent(string patient_id);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BELLENO.WS1.BE/IEnterpriseControl/IsAccessionPresent", ReplyAction="http://BELLENO.WS1.BE/IEnterpriseControl/IsAccessionPresentResponse")]
    bool IsAccessionPresent(string patient_id, string accession_number);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BELLENO.WS1.BE/IEnterpriseControl/IsStudyPresent", ReplyAction="http://BELLENO.WS1.BE/IEnterpriseControl/IsStudyPresentResponse")]
    bool IsStudyPresent(string patient_id, string study_instance_uid);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BELLENO.WS1.BE/IEnterpriseControl/AccessionImageCount", ReplyAction="http://BELLENO.WS1.BE/IEnterpriseControl/AccessionImageCountResponse")]
    int AccessionImageCount(string patient_id, string accession_number);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://BELLENO.WS1.BE/IEnterpriseControl/StudyImageCount", ReplyAction="http://BELLENO.WS1.BE/IEnterpriseControl/StudyImageCountResponse")]
    int StudyImageCount(string patient_id, string study_instance_uid);

    [System.ServiceModel.OperationContractAttribute(Action="http://BELLENO.WS1.BE/IEnterpriseControl/Subscribe", ReplyAction="http://BELLENO.WS1.BE/IEnterpriseControl/SubscribeResponse")]
    void Subscribe(string event_type);

    [System.ServiceModel.OperationContractAttribute(Action="http://BELLENO.WS1.BE/IEnterpriseControl/Unsubscribe", ReplyAction="http://BELLENO.WS1.BE/IEnterpriseControl/UnsubscribeResponse")]
    void Unsubscribe(string event_type);
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public interface IEnterpriseControlCallback {
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/HeartbeatResponse")]
    void HeartbeatResponse(int seq);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/StatusChanged")]
    void StatusChanged(string patient_id, string status, string reader);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/OverallOverride")]
    void OverallOverride(string patient_id, string accession_number, string status);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ReportUserFieldOne")]
    void ReportUserFieldOne(string patient_id, string user_one);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ReportUserFieldTwo")]
    void ReportUserFieldTwo(string patient_id, string user_two);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ReportReadyChanged")]
    void ReportReadyChanged(string patient_id, bool ready);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ReportViewingCase")]
    void ReportViewingCase(string patient_id, string reader);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ReportClosedCase")]
    void ReportClosedCase(string patient_id);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/ExportGenerated")]
    void ExportGenerated(string patient_id, string path);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://BELLENO.WS1.BE/IEnterpriseControl/RecallReportGenerated")]
    void RecallReportGenerated(BELLENO.WS1.RecallReport report);
}

namespace BELLENO.WS1 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RecallProcedureReason", Namespace="http://schemas.datacontract.org/2004/07/BELLENO.WS1")]
    [System.FlagsAttribute()]
    public enum RecallProcedureReason : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Screening = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Technical = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Position = 4,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RecallProcedures", Namespace="http://schemas.datacontract.org/2004/07/BELLENO.WS1")]
    [System.FlagsAttribute()]
    public enum RecallProcedures : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MLO = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CC = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        XCC = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ML90 = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mags = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Spot = 32,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Rolled = 64,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Fronts = 128,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Nipple = 256,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StepObliques = 512,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CBE = 1024,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        US = 2048,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MRI = 4096,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BxUS = 8192,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BxStereo = 16384,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BxMRI = 32768,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Surgical = 65536,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other1 = 131072,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other2 = 262144,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other3 = 524288,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Screens", Namespace="http://schemas.datacontract.org/2004/07/BELLENO.WS1")]
    [System.FlagsAttribute()]
    public enum Screens : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Navigation = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Images = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        All = 3,
    }
}
