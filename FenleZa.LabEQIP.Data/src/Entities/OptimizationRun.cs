/*
 * Maps one optimization run to the OptimizationRun table. It records the run's name, description
 * and timestamp, the circuity factor, transportation speed and cutoff used, and per-test-type
 * inputs. For CD4 and viral load these are two test counts each, for EID one count, and each of
 * the three has a flag for a capacity constraint. Through OptimizationRunId the run links to its
 * results, test-site infos, sites, map layers and summaries. OptimizationSummary reads the
 * test-site infos and summaries back to build its utilization range. Transportation speed is held
 * in kilometre terms, with a miles view.
 */
using System;
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Data.Validation;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("OptimizationRun")]
    [Validator(typeof(OptimizationRunValidator))]
    public abstract class OptimizationRun : EntityBase<OptimizationRun>
    {
        public abstract string Name { get; set; }
        public abstract string Description { get; set; }
        public abstract DateTime Timestamp { get; set; }
        public abstract double CircuityFactor { get; set; }
        public abstract double TransportationSpeed { get; set; }
        public abstract string CutOff { get; set; }
        public abstract double HivPrevalencePercent { get; set; }

        public abstract double CD4PatientsOnTreatmentTestCount { get; set; }
        public abstract double CD4PatientsOnPreTreatmentTestCount { get; set; }
        public abstract bool CD4UseCapacityConstraint { get; set; }

        public abstract double ViralLoadPatientsOnTreatmentTestCount { get; set; }
        public abstract double ViralLoadPatientsOnPreTreatmentTestCount { get; set; }
        public abstract bool ViralLoadUseCapacityConstraint { get; set; }

        public abstract double EIDPregnantWomenTestCount { get; set; }
        public abstract bool EIDUseCapacityConstraint { get; set; }

        [OneToMany(LocalKey = "Id", ForeignKey = "OptimizationRunId")]
        public abstract CSList<OptimizationResult> Results { get; set; }

        [OneToMany(LocalKey = "Id", ForeignKey = "OptimizationRunId")]
        public abstract CSList<OptimizationTestSitesInfo> OptimizationTestSitesInfos { get; set; }
        
        [OneToMany(LocalKey = "Id", ForeignKey = "OptimizationRunId")]
        public abstract CSList<OptimizationSite> OptimizationSites { get; set; }


        #region MapLayers OneToManyLinks

        [OneToMany(LocalKey = "Id", ForeignKey = "OptimizationRunId")]
        public abstract CSList<OptimizationNetworkMapLayer> OptimizationMapLayers { get; set; }

        /// <summary>
        /// OptimizationSummaries holds every summary of the run, including the one asking;
        /// OptimizationSummary.UtilizationRange filters itself out of this list when its own
        /// TestType is empty.
        /// </summary>
        [OneToMany(LocalKey = "Id", ForeignKey = "OptimizationRunId")]
        public abstract CSList<OptimizationSummary> OptimizationSummaries { get; set; }

        #endregion

        #region Dynamic Properties

        public double TransportationSpeedInMiles
        {
            get
            {
                // Same conversion as the distance properties: TransportationSpeed divided by
                // KmInMile and rounded to three decimals.
                return Math.Round(this.TransportationSpeed / UniversalConsts.KmInMile, 3);
            }

            set
            {
                // The setter multiplies back without rounding, so only the getter rounds.
                TransportationSpeed = value * UniversalConsts.KmInMile;
            }
        }

        #endregion
    }
}
