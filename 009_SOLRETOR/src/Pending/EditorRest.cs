// Placeholders for [editor-rest] (see Pending.cs): options, project versions, synchronization,
// renaming, the XML sample and licence activation.
using System.Collections.Generic;
using SOLRETOR.Business;
using SOLRETOR.Data;
using SOLRETOR.FeatureManager;
using SOLRETOR.Presentation.SynoLin.Forms;
using SOLRETOR.Presentation.SynoLin.Pending;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>Placeholder for the missing OptionsForm.</summary>
    public class OptionsForm : PendingDialog
    {
        public OptionsForm(bool activeProject, bool postProcessingEnabled, FeatureValidator featureValidator, List<string> resultPositions, List<string> reportPositions) { }
        public bool PostProcessingEnabled { get; }
    }

    /// <summary>Placeholder for the missing UpdateProjVersionDialog.</summary>
    public class UpdateProjVersionDialog : PendingDialog
    {
        public UpdateProjVersionDialog(RSTranslatorControllerState state) { }
        public string Description { get; }
    }

    /// <summary>Placeholder for the missing ProjVersionsLogForm.</summary>
    public class ProjVersionsLogForm : PendingDialog
    {
        public ProjVersionsLogForm(List<ProjectVersionDescriptor> versionsLog) { }
    }

    /// <summary>Placeholder for the missing SynchronizationForm.</summary>
    public class SynchronizationForm : PendingDialog
    {
        public SynchronizationForm(RSTranslatorController controller, bool needCancel, SynoLinMainForm mainForm) { }
    }

    /// <summary>Placeholder for the missing ChangeProjectNameDialog.</summary>
    public class ChangeProjectNameDialog : PendingDialog
    {
        public ChangeProjectNameDialog(string projectName) { }
        public string NewProjectName { get; }
    }

    /// <summary>Placeholder for the missing ViewResultXMLDialog.</summary>
    public class ViewResultXMLDialog : PendingDialog
    {
        public ViewResultXMLDialog(string xml) { }
    }
}

namespace SOLRETOR.Presentation.SynoLin.Forms
{
    /// <summary>Placeholder for LicenseActivationForm.cs (out of the build: it needs QlmControls).</summary>
    public class LicenseActivationForm : PendingDialog
    {
    }
}
