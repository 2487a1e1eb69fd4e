using System;
using System.Xml.Serialization;
using System.ServiceModel;
using System.Xml.Schema;
using System.Diagnostics;
using System.CodeDom.Compiler;
using BELLENO.WS1;


[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public class EnterpriseControlClient : System.ServiceModel.DuplexClientBase<IEnterpriseControl>, IEnterpriseControl {

    public EnterpriseControlClient(System.ServiceModel.InstanceContext callbackInstance)
        :
            base(callbackInstance)
    {
    }

    public EnterpriseControlClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName)
        :
            base(callbackInstance, endpointConfigurationName)
    {
    }

    public EnterpriseControlClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress)
        :
            base(callbackInstance, endpointConfigurationName, remoteAddress)
    {
    }

    public EnterpriseControlClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress)
        :
            base(callbackInstance, endpointConfigurationName, remoteAddress)
    {
    }

    public EnterpriseControlClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress)
        :
            base(callbackInstance, binding, remoteAddress)
    {
    }

    public void Heartbeat(int seq) {
        base.Channel.Heartbeat(seq);
    }

    public void ApplicationQuit(bool force) {
        base.Channel.ApplicationQuit(force);
    }

    public void ApplicationHide(BELLENO.WS1.Screens screen) {
        base.Channel.ApplicationHide(screen);
    }

    public void ApplicationRestore(BELLENO.WS1.Screens screen) {
        base.Channel.ApplicationRestore(screen);
    }

    public void ViewCase(string patient_id) {
        base.Channel.ViewCase(patient_id);
    }

    public void ViewCaseStartingAt(string patient_id, string accession_number) {
        base.Channel.ViewCaseStartingAt(patient_id, accession_number);
    }

    public void ViewAs(string patient_id, string patient_name, BELLENO.WS1.ModalityGroup[] modalities) {
        base.Channel.ViewAs(patient_id, patient_name, modalities);
    }

    public void NextCaseHint(string patient_id) {
        base.Channel.NextCaseHint(patient_id);
    }

    public void AddCase(string patient_id) {
        base.Channel.AddCase(patient_id);
    }

    public void CloseCase(bool force) {
        base.Channel.CloseCase(force);
    }

    public void DeleteCase(string patient_id) {
        base.Channel.DeleteCase(patient_id);
    }

    public void DeleteObjects(string[] instance_uids) {
        base.Channel.DeleteObjects(instance_uids);
    }

    public string GetCaseStatus(string patient_id) {
        return base.Channel.GetCaseStatus(patient_id);
    }

    public void RulesCase(string patient_id) {
        base.Channel.RulesCase(patient_id);
    }

    public void SetCaseStatus(string patient_id, string status, string user) {
        base.Channel.SetCaseStatus(patient_id, status, user);
    }

    public void SetOverallCaseStatus(string patient_id, string status) {
        base.Channel.SetOverallCaseStatus(patient_id, status);
    }

    public void SetUserOne(string patient_id, string user_value) {
        base.Channel.SetUserOne(patient_id, user_value);
    }

    public void SetUserTwo(string patient_id, string user_value) {
        base.Channel.SetUserTwo(patient_id, user_value);
    }

    public void ReadyCase(string patient_id, bool ready) {
        base.Channel.ReadyCase(patient_id, ready);
    }

    public void RequestSync() {
        base.Channel.RequestSync();
    }

    public bool IsPatientPresent(string patient_id) {
        return base.Channel.IsPatientPresent(patient_id);
    }

    public bool IsAccessionPresent(string patient_id, string accession_number) {
        return base.Channel.IsAccessionPresent(patient_id, accession_number);
    }

    public bool IsStudyPresent(string patient_id, string study_instance_uid) {
        return base.Channel.IsStudyPresent(patient_id, study_instance_uid);
    }

    public int AccessionImageCount(string patient_id, string accession_number) {
        return base.Channel.AccessionImageCount(patient_id, accession_number);
    }

    public int StudyImageCount(string patient_id, string study_instance_uid) {
        return base.Channel.StudyImageCount(patient_id, study_instance_uid);
    }

    public void Subscribe(string event_type) {
        base.Channel.Subscribe(event_type);
    }

    public void Unsubscribe(string event_type) {
        base.Channel.Unsubscribe(event_type);
    }
}
