using System.Collections.Generic;
using System.Linq;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Core.Exceptions;
using Exception = System.Exception;

namespace FenleZa.LabEQIP.Desktop.Services.IOServices {
    public class TestTypeMergeService : MergeService<TestType> {
        /// <summary>
        /// As for facility types: any failure is wrapped with the entity's import key values
        /// joined by "/", and the loop stops at the first failing entity.
        /// </summary>
        protected override void Delete(IEnumerable<TestType> entitiesToDelete) {
            foreach (TestType entity in entitiesToDelete) {
                try {
                    // Map layers that show one test type lose the link first, so that no layer
                    // still points to the deleted test type.
                    SetNullMapLayers(entity);
                    entity.Delete();
                } catch (Exception ex) {
                    throw new EntityDeleteException(string.Format(StringResources.Import_DeleteErrorMessage, string.Join("/", ImportKeyHelper.GetImportKeyValues(entity))), ex);
                }
            }
        }

        private void SetNullMapLayers(TestType entity) {
            SiteMapLayer.List().Where(m => m.TestType != null && m.TestType.Equals(entity)).ToList()
                        .ForEach(m => { m.TestType = null; m.Save(); });
            CurrentNetworkMapLayer.List().Where(m => m.TestType != null && m.TestType.Equals(entity)).ToList()
                                  .ForEach(m => { m.TestType = null; m.Save(); });
            EquipmentUtilizationMapLayer.List().Where(m => m.TestType != null && m.TestType.Equals(entity)).ToList()
                                        .ForEach(m => { m.TestType = null; m.Save(); });
            EQAPerformanceMapLayer.List().Where(m => m.TestType != null && m.TestType.Equals(entity)).ToList()
                                  .ForEach(m => { m.TestType = null; m.Save(); });
        }
    }
}
