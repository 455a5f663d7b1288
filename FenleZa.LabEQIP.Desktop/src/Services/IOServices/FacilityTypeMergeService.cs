/*
 * Deletes facility types during an import merge. Before each type is deleted, every site map layer
 * that points at it is cleared, so no layer keeps a reference to a removed type. A failure on any
 * entity is wrapped in an EntityDeleteException whose message lists that entity's import key
 * values joined by "/". The exception ends the loop, and the entities deleted before it stay
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Core.Exceptions;
using Exception = System.Exception;

namespace FenleZa.LabEQIP.Desktop.Services.IOServices {
    public class FacilityTypeMergeService : MergeService<FacilityType> {
        protected override void Delete(IEnumerable<FacilityType> entitiesToDelete) {
            foreach (FacilityType entity in entitiesToDelete) {
                try {
                    SetNullSiteMapLayers(entity);
                    entity.Delete();
                } catch (Exception ex) {
                    throw new EntityDeleteException(string.Format(StringResources.Import_DeleteErrorMessage, string.Join("/", ImportKeyHelper.GetImportKeyValues(entity))), ex);
                }
            }
        }

        private void SetNullSiteMapLayers(FacilityType entity) {

            // All layers are listed and then filtered in memory. Each matching layer is saved with
            // a null facility type before the type itself is deleted.
            SiteMapLayer.List()
                        .Where(m => m.FacilityType != null && m.FacilityType.Equals(entity))
                        .ToList()
                        .ForEach(m => {
                                    m.FacilityType = null;
                                    m.Save();
                        });

        }
    }
}
