/*
 * Stores one key and value string pair per Setting row; SettingsManager writes the SettingKey enum
 * name into Key.
 */
using FenleZa.LabEQIP.Data.Entities;
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities.Settings
{
    [MapTo("Setting")]
	public abstract class Setting : EntityBase<Setting>
	{
		public abstract string Key { get; set; }
		public abstract string Value { get; set; }

		protected Setting()
		{
		}
	}
}
