/*
 * Merges imported entities into existing data, limited to the named fields, and reports the
 * outcome as a bool.
 */
using System.Collections.Generic;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.Services.IOServices
{
	public interface IMergeService<TEntity> where TEntity : EntityBase<TEntity>
	{
		bool DoMerge(IEnumerable<TEntity> importedData, IEnumerable<string> fieldsToMerge);
	}
}
