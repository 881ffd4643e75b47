/*
 * Settings partial class with an empty constructor and two empty handlers for setting-changing and
 * settings-saving events.
 */
namespace SOLRETOR.Presentation.SynoLin.Properties
{
    using System.ComponentModel;
    using System.Configuration;

    internal sealed partial class Settings
    {
        public Settings()
        {
        }

        private void SettingChangingEventHandler(object sender, SettingChangingEventArgs e)
        {
        }

        private void SettingsSavingEventHandler(object sender, CancelEventArgs e)
        {
        }
    }
}
