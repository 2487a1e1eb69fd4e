using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BELLENO.WS1
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "DicomObject", Namespace = "http://schemas.datacontract.org/2004/07/BELLENO.WS1")]
    public class DicomObject : object, System.Runtime.Serialization.IExtensibleDataObject
    {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private int InstanceNumberField;

        private string PathField;

        private string SeriesInstanceUIDField;

        private int SeriesNumberField;

        private System.DateTime StudyDateTimeField;

        private string StudyInstanceUIDField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int InstanceNumber
        {
            get
            {
                return this.InstanceNumberField;
            }
            set
            {
                this.InstanceNumberField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Path
        {
            get
            {
                return this.PathField;
            }
            set
            {
                this.PathField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SeriesInstanceUID
        {
            get
            {
                return this.SeriesInstanceUIDField;
            }
            set
            {
                this.SeriesInstanceUIDField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SeriesNumber
        {
            get
            {
                return this.SeriesNumberField;
            }
            set
            {
                this.SeriesNumberField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime StudyDateTime
        {
            get
            {
                return this.StudyDateTimeField;
            }
            set
            {
                this.StudyDateTimeField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StudyInstanceUID
        {
            get
            {
                return this.StudyInstanceUIDField;
            }
            set
            {
                this.StudyInstanceUIDField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "RecallReport", Namespace = "http://schemas.datacontract.org/2004/07/BELLENO.WS1")]
    public class RecallReport : object, System.Runtime.Serialization.IExtensibleDataObject
    {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private string AccessionNumberField;

        private string BodyPartField;

        private BELLENO.WS1.DcmCurrentStudy CurrentField;

        private string GeneratorCompanyNameField;

        private string GeneratorProductNameField;

        private string GeneratorProductVersionField;

        private string GeneratorStationField;

        private BELLENO.WS1.MarkupImage[] ImagesField;

        private string InstituteField;

        private string ModalityField;

        private bool NegativeField;

        private string PatientAgeField;

        private string PatientDOBField;

        private string PatientIDField;

        private string PatientNameField;

        private string PatientSexField;

        private BELLENO.WS1.DcmStudy[] PriorsField;

        private string RadiologistField;

        private string RadiologistCommentsField;

        private string RadiologistIDField;

        private BELLENO.WS1.RecallInfo RecallField;

        private string ReferringPhysicianField;

        private System.DateTime ReportDateTimeField;

        private System.DateTime ReviewStartDateTimeField;

        private string StudyDateField;

        private string StudyIDField;

        private string StudyInstanceUIDField;

        private string StudyReasonField;

        private string StudyTimeField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccessionNumber
        {
            get
            {
                return this.AccessionNumberField;
            }
            set
            {
                this.AccessionNumberField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BodyPart
        {
            get
            {
                return this.BodyPartField;
            }
            set
            {
                this.BodyPartField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public BELLENO.WS1.DcmCurrentStudy Current
        {
            get
            {
                return this.CurrentField;
            }
            set
            {
                this.CurrentField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GeneratorCompanyName
        {
            get
            {
                return this.GeneratorCompanyNameField;
            }
            set
            {
                this.GeneratorCompanyNameField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GeneratorProductName
        {
            get
            {
                return this.GeneratorProductNameField;
            }
            set
            {
                this.GeneratorProductNameField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GeneratorProductVersion
        {
            get
            {
                return this.GeneratorProductVersionField;
            }
            set
            {
                this.GeneratorProductVersionField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GeneratorStation
        {
            get
            {
                return this.GeneratorStationField;
            }
            set
            {
                this.GeneratorStationField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public BELLENO.WS1.MarkupImage[] Images
        {
            get
            {
                return this.ImagesField;
            }
            set
            {
                this.ImagesField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Institute
        {
            get
            {
                return this.InstituteField;
            }
            set
            {
                this.InstituteField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Modality
        {
            get
            {
                return this.ModalityField;
            }
            set
            {
                this.ModalityField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Negative
        {
            get
            {
                return this.NegativeField;
            }
            set
            {
                this.NegativeField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PatientAge
        {
            get
            {
                return this.PatientAgeField;
            }
            set
            {
                this.PatientAgeField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PatientDOB
        {
            get
            {
                return this.PatientDOBField;
            }
            set
            {
                this.PatientDOBField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PatientID
        {
            get
            {
                return this.PatientIDField;
            }
            set
            {
                this.PatientIDField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PatientName
        {
            get
            {
                return this.PatientNameField;
            }
            set
            {
                this.PatientNameField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PatientSex
        {
            get
            {
                return this.PatientSexField;
            }
            set
            {
                this.PatientSexField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public BELLENO.WS1.DcmStudy[] Priors
        {
            get
            {
                return this.PriorsField;
            }
            set
            {
                this.PriorsField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Radiologist
        {
            get
            {
                return this.RadiologistField;
            }
            set
            {
                this.RadiologistField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RadiologistComments
        {
            get
            {
                return this.RadiologistCommentsField;
            }
            set
            {
                this.RadiologistCommentsField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RadiologistID
        {
            get
            {
                return this.RadiologistIDField;
            }
            set
            {
                this.RadiologistIDField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public BELLENO.WS1.RecallInfo Recall
        {
            get
            {
                return this.RecallField;
            }
            set
            {
                this.RecallField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReferringPhysician
        {
            get
            {
                return this.ReferringPhysicianField;
            }
            set
            {
                this.ReferringPhysicianField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ReportDateTime
        {
            get
            {
                return this.ReportDateTimeField;
            }
            set
            {
                this.ReportDateTimeField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ReviewStartDateTime
        {
            get
            {
                return this.ReviewStartDateTimeField;
            }
            set
            {
                this.ReviewStartDateTimeField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StudyDate
        {
            get
            {
                return this.StudyDateField;
            }
            set
            {
                this.StudyDateField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StudyID
        {
            get
            {
                return this.StudyIDField;
            }
            set
            {
                this.StudyIDField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StudyInstanceUID
        {
            get
            {
                return this.StudyInstanceUIDField;
            }
            set
            {
                this.StudyInstanceUIDField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StudyReason
        {
            get
            {
                return this.StudyReasonField;
            }
            set
            {
                this.StudyReasonField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StudyTime
        {
            get
            {
                return this.StudyTimeField;
            }
            set
            {
                this.StudyTimeField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "DcmCurrentStudy", Namespace = "http://schemas.datacontract.org/2004/07/BELLENO.WS1")]
    public class DcmCurrentStudy : BELLENO.WS1.DcmStudy
    {

        private string AgeField;

        private string DescriptionField;

        private BELLENO.WS1.DcmCurrentImage[] ImagesField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Age
        {
            get
            {
                return this.AgeField;
            }
            set
            {
                this.AgeField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description
        {
            get
            {
                return this.DescriptionField;
            }
            set
            {
                this.DescriptionField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public BELLENO.WS1.DcmCurrentImage[] Images
        {
            get
            {
                return this.ImagesField;
            }
            set
            {
                this.ImagesField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "RecallInfo", Namespace = "http://schemas.datacontract.org/2004/07/BELLENO.WS1")]
    public class RecallInfo : object, System.Runtime.Serialization.IExtensibleDataObject
    {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private string AbnormalityField;

        private string BIRADSField;

        private string BIRADSLocalField;

        private string BreastDensityField;

        private string BreastDensityLocalField;

        private int ProcedureMinutesField;

        private BELLENO.WS1.RecallProcedureReason ProcedureReasonField;

        private BELLENO.WS1.RecallProcedures ProceduresField;

        private string[] RepeatViewsField;

        private string SideField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Abnormality
        {
            get
            {
                return this.AbnormalityField;
            }
            set
            {
                this.AbnormalityField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BIRADS
        {
            get
            {
                return this.BIRADSField;
            }
            set
            {
                this.BIRADSField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BIRADSLocal
        {
            get
            {
                return this.BIRADSLocalField;
            }
            set
            {
                this.BIRADSLocalField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BreastDensity
        {
            get
            {
                return this.BreastDensityField;
            }
            set
            {
                this.BreastDensityField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BreastDensityLocal
        {
            get
            {
                return this.BreastDensityLocalField;
            }
            set
            {
                this.BreastDensityLocalField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProcedureMinutes
        {
            get
            {
                return this.ProcedureMinutesField;
            }
            set
            {
                this.ProcedureMinutesField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public BELLENO.WS1.RecallProcedureReason ProcedureReason
        {
            get
            {
                return this.ProcedureReasonField;
            }
            set
            {
                this.ProcedureReasonField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public BELLENO.WS1.RecallProcedures Procedures
        {
            get
            {
                return this.ProceduresField;
            }
            set
            {
                this.ProceduresField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] RepeatViews
        {
            get
            {
                return this.RepeatViewsField;
            }
            set
            {
                this.RepeatViewsField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Side
        {
            get
            {
                return this.SideField;
            }
            set
            {
                this.SideField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "MarkupImage", Namespace = "http://schemas.datacontract.org/2004/07/BELLENO.WS1")]
    public class MarkupImage : object, System.Runtime.Serialization.IExtensibleDataObject
    {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private BELLENO.WS1.MarkupRectangle BreastField;

        private BELLENO.WS1.MarkupItem[] FindingsField;

        private string ForProcessingInstanceUIDField;

        private BELLENO.WS1.MarkupSize FullField;

        private string InstanceUIDField;

        private string SideField;

        private string SourcePatientOrientationField;

        private float SourcePixelSizeField;

        private string ViewField;

        private string ViewModifierField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public BELLENO.WS1.MarkupRectangle Breast
        {
            get
            {
                return this.BreastField;
            }
            set
            {
                this.BreastField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public BELLENO.WS1.MarkupItem[] Findings
        {
            get
            {
                return this.FindingsField;
            }
            set
            {
                this.FindingsField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ForProcessingInstanceUID
        {
            get
            {
                return this.ForProcessingInstanceUIDField;
            }
            set
            {
                this.ForProcessingInstanceUIDField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public BELLENO.WS1.MarkupSize Full
        {
            get
            {
                return this.FullField;
            }
            set
            {
                this.FullField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string InstanceUID
        {
            get
            {
                return this.InstanceUIDField;
            }
            set
            {
                this.InstanceUIDField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Side
        {
            get
            {
                return this.SideField;
            }
            set
            {
                this.SideField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SourcePatientOrientation
        {
            get
            {
                return this.SourcePatientOrientationField;
            }
            set
            {
                this.SourcePatientOrientationField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public float SourcePixelSize
        {
            get
            {
                return this.SourcePixelSizeField;
            }
            set
            {
                this.SourcePixelSizeField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string View
        {
            get
            {
                return this.ViewField;
            }
            set
            {
                this.ViewField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ViewModifier
        {
            get
            {
                return this.ViewModifierField;
            }
            set
            {
                this.ViewModifierField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "DcmStudy", Namespace = "http://schemas.datacontract.org/2004/07/BELLENO.WS1")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(BELLENO.WS1.DcmCurrentStudy))]
    public class DcmStudy : object, System.Runtime.Serialization.IExtensibleDataObject
    {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private string AccessionNumberField;

        private string StudyDateField;

        private string StudyIDField;

        private string StudyInstanceUIDField;

        private string StudyTimeField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccessionNumber
        {
            get
            {
                return this.AccessionNumberField;
            }
            set
            {
                this.AccessionNumberField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StudyDate
        {
            get
            {
                return this.StudyDateField;
            }
            set
            {
                this.StudyDateField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StudyID
        {
            get
            {
                return this.StudyIDField;
            }
            set
            {
                this.StudyIDField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StudyInstanceUID
        {
            get
            {
                return this.StudyInstanceUIDField;
            }
            set
            {
                this.StudyInstanceUIDField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StudyTime
        {
            get
            {
                return this.StudyTimeField;
            }
            set
            {
                this.StudyTimeField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "MarkupRectangle", Namespace = "http://schemas.datacontract.org/2004/07/BELLENO.WS1")]
    public class MarkupRectangle : object, System.Runtime.Serialization.IExtensibleDataObject
    {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private float HeightField;

        private float WidthField;

        private float XField;

        private float YField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public float Height
        {
            get
            {
                return this.HeightField;
            }
            set
            {
                this.HeightField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public float Width
        {
            get
            {
                return this.WidthField;
            }
            set
            {
                this.WidthField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public float X
        {
            get
            {
                return this.XField;
            }
            set
            {
                this.XField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public float Y
        {
            get
            {
                return this.YField;
            }
            set
            {
                this.YField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "MarkupItem", Namespace = "http://schemas.datacontract.org/2004/07/BELLENO.WS1")]
    public class MarkupItem : object, System.Runtime.Serialization.IExtensibleDataObject
    {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private float AreaField;

        private string CalcDistributionField;

        private string CalcTypeField;

        private string CategoryAssessField;

        private string ClockLocationField;

        private bool ClockLocationChangedField;

        private string DensityMarginField;

        private string DensityShapeField;

        private float DiameterField;

        private int FrameNumberField;

        private float HeightField;

        private float InsideLineMeasureField;

        private string LabelField;

        private BELLENO.WS1.MarkupPoint PositionField;

        private BELLENO.WS1.RecallProcedures ProceduresField;

        private float SuspicionField;

        private string TypeField;

        private float WidthField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public float Area
        {
            get
            {
                return this.AreaField;
            }
            set
            {
                this.AreaField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CalcDistribution
        {
            get
            {
                return this.CalcDistributionField;
            }
            set
            {
                this.CalcDistributionField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CalcType
        {
            get
            {
                return this.CalcTypeField;
            }
            set
            {
                this.CalcTypeField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CategoryAssess
        {
            get
            {
                return this.CategoryAssessField;
            }
            set
            {
                this.CategoryAssessField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ClockLocation
        {
            get
            {
                return this.ClockLocationField;
            }
            set
            {
                this.ClockLocationField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ClockLocationChanged
        {
            get
            {
                return this.ClockLocationChangedField;
            }
            set
            {
                this.ClockLocationChangedField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DensityMargin
        {
            get
            {
                return this.DensityMarginField;
            }
            set
            {
                this.DensityMarginField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DensityShape
        {
            get
            {
                return this.DensityShapeField;
            }
            set
            {
                this.DensityShapeField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public float Diameter
        {
            get
            {
                return this.DiameterField;
            }
            set
            {
                this.DiameterField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int FrameNumber
        {
            get
            {
                return this.FrameNumberField;
            }
            set
            {
                this.FrameNumberField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public float Height
        {
            get
            {
                return this.HeightField;
            }
            set
            {
                this.HeightField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public float InsideLineMeasure
        {
            get
            {
                return this.InsideLineMeasureField;
            }
            set
            {
                this.InsideLineMeasureField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Label
        {
            get
            {
                return this.LabelField;
            }
            set
            {
                this.LabelField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public BELLENO.WS1.MarkupPoint Position
        {
            get
            {
                return this.PositionField;
            }
            set
            {
                this.PositionField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public BELLENO.WS1.RecallProcedures Procedures
        {
            get
            {
                return this.ProceduresField;
            }
            set
            {
                this.ProceduresField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public float Suspicion
        {
            get
            {
                return this.SuspicionField;
            }
            set
            {
                this.SuspicionField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Type
        {
            get
            {
                return this.TypeField;
            }
            set
            {
                this.TypeField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public float Width
        {
            get
            {
                return this.WidthField;
            }
            set
            {
                this.WidthField = value;
            }
        }
    }
}
