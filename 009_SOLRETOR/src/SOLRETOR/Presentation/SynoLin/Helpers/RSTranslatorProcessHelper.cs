using SOLRETOR.Business;
using SOLRETOR.Data.Enums;
using SOLRETOR.Presentation.SynoLin.Forms;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
  /// <summary>
  /// Helper for handling processing flow
  /// </summary>
  public class RSTranslatorProcessHelper
  {
    /// <summary>
    /// Gets or sets the Controller
    /// </summary>
    private RSTranslatorController Controller;


    /// <summary>
    /// RS Translator Layer Configuration currently selected by the user (child Form)
    /// </summary>
    private SynoLinMDIChildForm ActiveChildForm;

    private SynoLinMainForm FormMain;

    /// <summary>
    /// Initializes a new instance of the <see cref="RSTranslatorProcessHelper" /> class.
    /// </summary>
    /// <param name="controller">The controller.</param>
    /// <param name="activeChildForm">The active child form.</param>
    /// <param name="mainForm">The form main.</param>
    public RSTranslatorProcessHelper(
                                     RSTranslatorController controller,
                                     SynoLinMDIChildForm activeChildForm,
                                     SynoLinMainForm mainForm)
    {
      Controller = controller;
      ActiveChildForm = activeChildForm;
      FormMain = mainForm;
    }


    /// <summary>
    /// Opens the source dataset validates mapping and reports potential problems
    /// </summary>
    public void  Start()
    {
      if (Controller == null)
      {
        return;
      }

      // The controller state is checked before the main form runs its own validation with this
      // child form.
      Controller.ControllerState.ValidateMapping(ActiveChildForm.LayerManager);

      // The flag is set only while the main form validates and cleared afterwards; an exception in
      // ValidateMapping leaves it set.
      FormMain.IsCalledFromOutside = true;

      FormMain.ValidateMapping(Controller, ActiveChildForm, true, true, false);

      FormMain.IsCalledFromOutside = false;
    }
  }
}
