/*
 * Maps one row of the EqaResult table through CoolStorage, which supplies the abstract properties
 * at run time, and links it to its Site and TestType. Most of the peer-group and
 * evaluation-criteria statistics are nullable, yet the constructor starts every one of them at 0
 * and every string at empty. As a result a freshly built record reads no null until a caller
 * clears a field. Date is the only value taken from the environment, the local clock at
 * construction.
 */
using System;
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Data.Validation;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("EqaResult")]
    [Validator(typeof(EqaResultValidator))]
    public abstract class EqaResult : EntityBase<EqaResult>
    {
        /// <summary>
        /// Prefetch asks CoolStorage to load the site and the test type together with the result
        /// rather than on first access.
        /// </summary>
        [ManyToOne(LocalKey = "SiteId", ForeignKey = "Id"), Prefetch]
        public abstract Site Site { get; set; }

        [ManyToOne(LocalKey = "TestTypeId", ForeignKey = "Id"), Prefetch]
        public abstract TestType TestType { get; set; }

        public abstract DateTime Date { get; set; }
        public abstract string Analyte { get; set; }
        public abstract string Unit { get; set; }
        public abstract string ReasonCode { get; set; }
        public abstract long SubscriptionId { get; set; }
        public abstract string Instrument { get; set; }
        public abstract string Reagent { get; set; }
        public abstract string Sample { get; set; }
        /// <summary>
        /// Result and the statistics below are nullable, so a stored row can leave them empty; on
        /// new objects only the constructor's 0 makes them non-null.
        /// </summary>
        public abstract double? Result { get; set; }
        public abstract string AP { get; set; }
        public abstract string StatisticalOutlier { get; set; }
        public abstract long? ActualResultsCount { get; set; }
        public abstract long? PeerGroupStatisticalCount { get; set; }
        public abstract double? PeerGroupMean { get; set; }
        public abstract double? PeerGroupSD { get; set; }
        public abstract double? PeerGroupCVPercent { get; set; }
        public abstract string PeerGroupCode { get; set; }
        public abstract string Grade { get; set; }
        public abstract double? Score { get; set; }
        public abstract long? EvaluationCriteriaStatisticalCount { get; set; }
        public abstract double? EvaluationCriteriaPI { get; set; }
        public abstract double? EvaluationCriteriaTarget { get; set; }
        public abstract double? EvaluationCriteriaLimit { get; set; }
        public abstract double? EvaluationCriteriaSD { get; set; }
        public abstract double? EvaluationCriteriaCVPercent { get; set; }
        public abstract double? EvaluationCriteriaSDI { get; set; }
        public abstract double? EvaluationCriteriaLowerLimit { get; set; }
        public abstract double? EvaluationCriteriaUpperLimit { get; set; }

        protected EqaResult()
        {
            // Date takes the local clock time when the object is built and keeps it unless a
            // caller overwrites it.
            Date = DateTime.Now;
            Analyte = string.Empty;
            Unit = string.Empty;
            ReasonCode = string.Empty;
            SubscriptionId = 0;
            Instrument = string.Empty;
            Reagent = string.Empty;
            Sample = string.Empty;
            // Nullable values are set to 0 rather than left null, so a result nobody fills in
            // reads 0, not "no value".
            Result = 0;
            AP = string.Empty;
            StatisticalOutlier = string.Empty;
            ActualResultsCount = 0;
            PeerGroupStatisticalCount = 0;
            PeerGroupMean = 0;
            PeerGroupSD = 0;
            PeerGroupCVPercent = 0;
            PeerGroupCode = string.Empty;
            Grade = string.Empty;
            Score = 0;
            EvaluationCriteriaStatisticalCount = 0;
            EvaluationCriteriaPI = 0;
            EvaluationCriteriaTarget = 0;
            EvaluationCriteriaLimit = 0;
            EvaluationCriteriaSD = 0;
            EvaluationCriteriaCVPercent = 0;
            EvaluationCriteriaSDI = 0;
            EvaluationCriteriaLowerLimit = 0;
            EvaluationCriteriaUpperLimit = 0;

        }
    }
}
