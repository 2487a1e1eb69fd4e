/*
 * Guides a user through a fixed, forward-only sequence: five landmark clicks, then sizing a
 * bounding box, then Done. Each clicked point is written into the shared TalairachOrientationState
 * passed to the constructor. Callers should check CanSetPoint or CanSetBoundingBox before the
 * matching setter, because the setters throw when the current step does not accept that action.
 * CurrentWorkflowText supplies the instruction text for whichever step is current. Nothing in this
 * class moves the step backward or restarts it.
 */
using System;
using System.Linq;
using System.Text;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Atlas
{
    class TalairachWorkflow
    {
        /// <summary>
        /// Shared with whoever constructed this workflow; this class only writes landmark points
        /// into it and never reads them back.
        /// </summary>
        TalairachOrientationState _state;

        public enum WorkflowSteps
        {
            AcquireAC,
            AcquirePC,
            AcquireMidSagittalSuperior,
            AcquireMidSagittalInferior,
            AcquireMidSagittalPosterior,
            SizeBoundingBox,
            Done
        };

        /// <summary>
        /// Not explicitly initialised, so it starts at the enum's default value, AcquireAC, the
        /// first member.
        /// </summary>
        WorkflowSteps _currentStep;

        /// <summary>
        /// The state is stored without a null check; a null state only fails, with a
        /// NullReferenceException, on the first SetPoint.
        /// </summary>
        public TalairachWorkflow(TalairachOrientationState state)
        {
            _state = state;
        }

        public WorkflowSteps CurrentWorkflowStep
        {
            get
            {
                return _currentStep;
            }
        }

        public string CurrentWorkflowText
        {
            get
            {
                return GetWorkflowStepText(_currentStep);
            }
        }

        /// <summary>
        /// True for the five point-acquisition steps; false for SizeBoundingBox and Done, since
        /// neither is listed in the switch.
        /// </summary>
        public bool CanSetPoint()
        {
            bool canDo = false;
            switch (_currentStep)
            {
                case WorkflowSteps.AcquireAC:
                case WorkflowSteps.AcquirePC:
                case WorkflowSteps.AcquireMidSagittalSuperior:
                case WorkflowSteps.AcquireMidSagittalInferior:
                case WorkflowSteps.AcquireMidSagittalPosterior:
                    canDo = true;
                    break;
            }
            return canDo;
        }

        /// <summary>
        /// Stores the point in the state field for the current step, then advances exactly one
        /// step. For example, after three calls the state holds AC, PC and the superior
        /// mid-sagittal point, and the step is AcquireMidSagittalInferior.
        /// </summary>
        public void SetPoint(Vector3 v)
        {
            // Once all five points are recorded, the step is SizeBoundingBox or Done, so any
            // further call throws here.
            if (!CanSetPoint())
                throw new InvalidOperationException();

            switch (_currentStep)
            {
                case WorkflowSteps.AcquireAC:
                    _state.ACPoint = v;
                    _currentStep = WorkflowSteps.AcquirePC;
                    break;

                case WorkflowSteps.AcquirePC:
                    _state.PCPoint = v;
                    _currentStep = WorkflowSteps.AcquireMidSagittalSuperior;
                    break;

                case WorkflowSteps.AcquireMidSagittalSuperior:
                    _state.MidSagittalSuperiorPoint = v;
                    _currentStep = WorkflowSteps.AcquireMidSagittalInferior;
                    break;

                case WorkflowSteps.AcquireMidSagittalInferior:
                    _state.MidSagittalInferiorPoint = v;
                    _currentStep = WorkflowSteps.AcquireMidSagittalPosterior;
                    break;

                case WorkflowSteps.AcquireMidSagittalPosterior:
                    _state.MidSagittalPosteriorPoint = v;
                    // Leaving the point steps here makes CanSetPoint false from now on, and
                    // CanSetBoundingBox becomes true.
                    _currentStep = WorkflowSteps.SizeBoundingBox;
                    break;
            }
        }

        public bool CanSetBoundingBox()
        {
            bool canDo = false;
            switch (_currentStep)
            {
                case WorkflowSteps.SizeBoundingBox:
                    canDo = true;
                    break;

            }
            return canDo;
        }

        /// <summary>
        /// Takes no box dimensions and only advances the step to Done. A second call throws,
        /// because Done fails CanSetBoundingBox.
        /// </summary>
        public void SetBoundingBox()
        {
            if (!CanSetBoundingBox())
                throw new InvalidOperationException();
            _currentStep = WorkflowSteps.Done;
        }

        /// <summary>
        /// An enum value not matched by the switch, such as an out-of-range cast integer, yields an
        /// empty string.
        /// </summary>
        string GetWorkflowStepText(WorkflowSteps wfs)
        {
            StringBuilder sb = new StringBuilder();

            switch (wfs)
            {
                case WorkflowSteps.AcquireAC:
                    sb.Append(@"In the sagittal view, locate and click on the superior edge of the anterior commissure (AC).");
                    break;

                case WorkflowSteps.AcquirePC:
                    sb.Append(@"In the sagittal view, locate and click on the inferior edge of the posterior commissure (PC).");
                    break;

                case WorkflowSteps.AcquireMidSagittalSuperior:
                    sb.Append(@"In the coronal view, locate and click on a point along the mid-sagittal plane separating the right and left hemispheres toward the top of the head.");
                    break;

                case WorkflowSteps.AcquireMidSagittalInferior:
                    sb.Append(@"In the coronal view, locate and click on a point along the mid-sagittal plane separating the right and left hemispheres toward the bottom of the head.");
                    break;

                case WorkflowSteps.AcquireMidSagittalPosterior:
                    sb.Append(@"In the axial/transverse view, locate and click on a point along the mid-sagittal plane separating the right and left hemispheres toward the back of the head.");
                    break;

                case WorkflowSteps.SizeBoundingBox:
                    // Append followed by an empty AppendLine puts the heading on its own line. The
                    // multi-line text ends with a newline, unlike the single-sentence steps.
                    sb.Append(@"Adjust the size of the bounding box as follows:");
                    sb.AppendLine();
                    sb.AppendLine(@"   - The top of the box touches the highest point of the parietal cortex.");
                    sb.AppendLine(@"   - The rear of the box touches the most posterior point of the occipital cortex.");
                    sb.AppendLine(@"   - The bottom of the box touches the lowest point of the temporal cortex.");
                    sb.AppendLine(@"   - The front of the box touches the most anterior point of the frontal cortex.");
                    sb.AppendLine(@"   - The sides of the box touch the most lateral points of the parietotemporal cortex.");
                    sb.AppendLine();
                    sb.AppendLine(@"When you have the bounding box correctly sized click the 'Capture Clicks' button to start identifying structures.");
                    break;

                case WorkflowSteps.Done:
                    sb.Append(@"Click on areas of interest to see names of structures.");
                    break;
            }

            return sb.ToString();
        }
    }
}
