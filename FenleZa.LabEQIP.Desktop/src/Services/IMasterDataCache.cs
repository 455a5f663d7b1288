/*
 * Hands out cached entity lists by type, a variant that includes an empty entry, and Filter
 * entities looked up either by entity type or by table name.
 */
using System.Collections.Generic;
using FenleZa.LabEQIP.Data.Entities;
using FilterEntity = FenleZa.LabEQIP.Data.Entities.Filter;

namespace FenleZa.LabEQIP.Desktop.Services
{
	public interface IMasterDataCache
	{
		IList<T> GetFor<T>() where T : EntityBase<T>;
		IList<T> GetWithEmptyFor<T>() where T : EntityBase<T>;
		IList<FilterEntity> GetFiltersFor<T>() where T : EntityBase<T>;
		IList<FilterEntity> GetFiltersFor(string tableName);
	}
}
