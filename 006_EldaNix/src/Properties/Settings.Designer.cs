using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace EldaNix.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		public static Settings Default
		{
			get
			{
				return Settings.defaultInstance;
			}
		}

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("D:\\ZALLERIA\\EACM\\Backup\\CSV")]
		public string CSVBackup
		{
			get
			{
				return (string)this["CSVBackup"];
			}
		}

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("D:\\ZALLERIA\\EACM\\Execution\\Config\\Meta.config.xml")]
		public string MetaConfigFile
		{
			get
			{
				return (string)this["MetaConfigFile"];
			}
		}

		[DefaultSettingValue("XHolidays.csv")]
		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		public string HolidaysConfigFile
		{
			get
			{
				return (string)this["HolidaysConfigFile"];
			}
		}

		private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());
	}
}
