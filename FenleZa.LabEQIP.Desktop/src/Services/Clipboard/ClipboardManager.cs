/*
 * Routes requests to read or write entities of a given type to the serializer registered for that
 * exact type, and defines the serializer for transit time overrides. Each serializer turns one
 * entity into an ordered sequence of strings in GetFields and rebuilds an entity from such a
 * sequence in ConstructEntity. Because of this, both methods must use the same field positions.
 * The manager's GetEntities and SetEntities only pick the serializer and forward the call.
 */
using System;
using System.Collections.Generic;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.Services.Clipboard
{
    public class TransitTimeOverrideExcelSerializer : ExcelSerializerBase<TransitTimeOverride>
    {
        /// <summary>
        /// Reads fields in the order GetFields writes them: first site, second site, time. It
        /// returns null as soon as a site can't be resolved, so a row with an unresolved first site
        /// stops before the second site is read.
        /// </summary>
        protected override TransitTimeOverride ConstructEntity(IEnumerable<String> fields)
        {
            var enumerator = fields.GetEnumerator();
            enumerator.Reset();

            var transitTimeOverride = CSObject<TransitTimeOverride>.New();

            var site1 = GetNext<Site>(enumerator);
            if (site1 == null)
                return null;

            transitTimeOverride.Site1 = site1;

            var site2 = GetNext<Site>(enumerator);
            if (site2 == null)
                return null;

            transitTimeOverride.Site2 = site2;

            transitTimeOverride.Time = GetNextString(enumerator);
            return transitTimeOverride;
        }

        /// <summary>
        /// The first two positions hold site names. A null Site1 or Site2 throws
        /// NullReferenceException only when the sequence is enumerated, not when this method is
        /// called.
        /// </summary>
        protected override IEnumerable<String> GetFields(TransitTimeOverride transitTimeOverride)
        {
            yield return transitTimeOverride.Site1.Name;
            yield return transitTimeOverride.Site2.Name;
            yield return transitTimeOverride.Time;
        }
    }

    public class ClipboardManager : IClipboardManager
    {
        /// <summary>
        /// Values are typed as Object because each key needs a differently closed
        /// ExcelSerializerBase&lt;T&gt;. GetSerializer restores the type with a cast, which holds
        /// only while each entry pairs a type with its own serializer.
        /// </summary>
        private readonly Dictionary<Type, Object> _excelSerializers;

        public ClipboardManager()
        {
            // Keys must be the exact entity type, since lookup uses typeof(TEntity) and a base or
            // derived type will not match. The map is built once per manager and never changed
            // afterwards.
            _excelSerializers = new Dictionary<Type, Object>
            {
                {
                    typeof (Equipment), new EquipmentExcelSerializer()
                },
                {
                    typeof(TestSitesInfo), new TestSitesInfoExcelSerializer()
                },
                {
                    typeof(TestType), new TestTypeExcelSerializer()
                },
                {
                    typeof(FacilityType), new FacilityTypeExcelSerializer()
                },
                {
                    typeof(Site), new SiteExcelSerializer()
                },
                {
                    typeof(EqaResult), new EqaResultExcelSerializer()
                },
                {
                    typeof(CountryHrRequirement), new CountryHrRequirementExcelSerializer()
                },
				{
                	typeof(FacilityLevel), new FacilityLevelExcelSerializer()
				},
                {
                	typeof(OptimizationResult), new OptimizationResultExcelSerializer()
                },
                {
                    typeof(ReferralLinkage), new ReferralLinkageExcelSerializer()
                },
                {
                    typeof(TransitTimeOverride), new TransitTimeOverrideExcelSerializer()
                }
            };
        }

        public IEnumerable<TEntity> GetEntities<TEntity>()
            where TEntity : EntityBase<TEntity>
        {
            var serializer = GetSerializer<TEntity>();
            return serializer.GetEntities();
        }

        public void SetEntities<TEntity>(IEnumerable<TEntity> entities)
            where TEntity : EntityBase<TEntity>
        {
            var serializer = GetSerializer<TEntity>();
            serializer.SetEntities(entities);
        }

        /// <summary>
        /// For example, GetSerializer&lt;Site&gt;() finds the SiteExcelSerializer entry and casts
        /// it. Any type absent from the map throws NotImplementedException, with the type formatted
        /// into the resource message.
        /// </summary>
        private ExcelSerializerBase<TEntity> GetSerializer<TEntity>()
            where TEntity : EntityBase<TEntity>
        {
            object serializer;
            if (_excelSerializers.TryGetValue(typeof(TEntity), out serializer))
                return (ExcelSerializerBase<TEntity>) serializer;

            throw new NotImplementedException(
                String.Format(StringResources.ExcelSerializer_NotImplemented, typeof(TEntity)));
        }
    }
}
