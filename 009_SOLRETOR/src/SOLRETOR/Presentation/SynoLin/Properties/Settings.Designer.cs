//------------------------------------------------------------------------------
// Written as Visual Studio's SettingsSingleFileGenerator writes Settings.Designer.cs, for the one
// setting the editor reads: InternetReferences, the title -> web address pairs listed under
// Help > Internet References. App.config (RSRMapper.exe.config) may override the default below.
//------------------------------------------------------------------------------

namespace SOLRETOR.Presentation.SynoLin.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SettingsSerializeAsAttribute(global::System.Configuration.SettingsSerializeAs.Xml)]
        [global::System.Configuration.DefaultSettingValueAttribute("<SerializableStringDictionary></SerializableStringDictionary>")]
        public global::SOLRETOR.Business.Helpers.SerializableStringDictionary InternetReferences
        {
            get
            {
                return ((global::SOLRETOR.Business.Helpers.SerializableStringDictionary)(this["InternetReferences"]));
            }
        }
    }
}
