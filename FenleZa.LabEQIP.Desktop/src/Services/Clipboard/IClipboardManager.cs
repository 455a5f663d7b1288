/*
 * Reads and writes a whole collection of entities of one type through the clipboard, limited to
 * self-referencing EntityBase types.
 */
using System.Collections.Generic;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.Services.Clipboard
{
	public interface IClipboardManager
	{
		IEnumerable<TEntity> GetEntities<TEntity>() where TEntity : EntityBase<TEntity>;
		void SetEntities<TEntity>(IEnumerable<TEntity> entities) where TEntity : EntityBase<TEntity>;
    }
}
