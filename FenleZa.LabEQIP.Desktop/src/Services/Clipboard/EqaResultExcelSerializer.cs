/*
 * Converts an EQA result to and from an ordered sequence of strings, one per property: the site
 * first, then the date, analyte, unit and the rest in the order both methods list them.
 * ConstructEntity consumes the sequence through a single enumerator, so each GetNext call takes
 * the next position. GetFields must emit values in exactly that order for a round trip to line up.
 * Site, date and subscription id are required, and a missing one rejects the row.
 */
using System;
using System.Collections.Generic;
using FenleZa.LabEQIP.Data.Entities;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.Services.Clipboard
{
    public class EqaResultExcelSerializer : ExcelSerializerBase<EqaResult>
    {
        /// <summary>
        /// Returns null at the first required field that fails, checked in the order Site, Date,
        /// SubscriptionId. Fields after a failing one are never read; a row whose date yields no
        /// value leaves the analyte and everything after it unconsumed.
        /// </summary>
        protected override EqaResult ConstructEntity(IEnumerable<String> fields)
        {
            var enumerator = fields.GetEnumerator();
            enumerator.Reset();

            var eqaResult = CSObject<EqaResult>.New();

            eqaResult.Site = GetNext<Site>(enumerator);
            if (eqaResult.Site == null)
                return null;

            DateTime? date = GetNextDateTime(enumerator);
            if (!date.HasValue)
                return null;
            eqaResult.Date = date.Value;

            eqaResult.Analyte = GetNextString(enumerator);

            eqaResult.Unit = GetNextString(enumerator);

            eqaResult.ReasonCode = GetNextString(enumerator);

            // Unlike the later count fields, which take GetNextLong's result as it is, a null here
            // rejects the row.
            Int64? subscriptionId = GetNextLong(enumerator);
            if (!subscriptionId.HasValue)
                return null;

            eqaResult.SubscriptionId = subscriptionId.Value;

            eqaResult.Instrument = GetNextString(enumerator);

            eqaResult.Reagent = GetNextString(enumerator);

            eqaResult.Sample = GetNextString(enumerator);

            // Result and every field after it are assigned without a check. A null returned here
            // leaves the property null instead of dropping the row.
            eqaResult.Result = GetNextDouble(enumerator);

            eqaResult.AP = GetNextString(enumerator);

            eqaResult.StatisticalOutlier = GetNextString(enumerator);

            eqaResult.ActualResultsCount = GetNextLong(enumerator);

            eqaResult.PeerGroupStatisticalCount = GetNextLong(enumerator);

            eqaResult.PeerGroupMean = GetNextDouble(enumerator);

            eqaResult.PeerGroupSD = GetNextDouble(enumerator);

            eqaResult.PeerGroupCVPercent = GetNextDouble(enumerator);

            eqaResult.PeerGroupCode = GetNextString(enumerator);

            eqaResult.Grade = GetNextString(enumerator);

            eqaResult.Score = GetNextDouble(enumerator);

            eqaResult.EvaluationCriteriaStatisticalCount = GetNextLong(enumerator);

            eqaResult.EvaluationCriteriaPI = GetNextDouble(enumerator);

            eqaResult.EvaluationCriteriaTarget = GetNextDouble(enumerator);

            eqaResult.EvaluationCriteriaLimit = GetNextDouble(enumerator);

            eqaResult.EvaluationCriteriaSD = GetNextDouble(enumerator);

            eqaResult.EvaluationCriteriaCVPercent = GetNextDouble(enumerator);

            eqaResult.EvaluationCriteriaSDI = GetNextDouble(enumerator);

            eqaResult.EvaluationCriteriaLowerLimit = GetNextDouble(enumerator);

            eqaResult.EvaluationCriteriaUpperLimit = GetNextDouble(enumerator);

            return eqaResult;
        }

        /// <summary>
        /// Positions must stay matched with ConstructEntity. Inserting or reordering a yield here
        /// shifts every later value into the wrong property when the sequence is read back.
        /// </summary>
        protected override IEnumerable<String> GetFields(EqaResult eqaResult)
        {
            // Site must be set, or Site.Name throws NullReferenceException once enumeration
            // reaches this point.
            yield return eqaResult.Site.Name;

            // ToShortDateString drops any time of day and uses the current culture. The same date
            // can come out month-first or day-first depending on the machine's settings.
            yield return eqaResult.Date.ToShortDateString();

            yield return eqaResult.Analyte;

            yield return eqaResult.Unit;

            yield return eqaResult.ReasonCode;

            yield return eqaResult.SubscriptionId.ToString();

            yield return eqaResult.Instrument;

            yield return eqaResult.Reagent;

            yield return eqaResult.Sample;

            // An absent value becomes an empty string that still occupies its position, so the
            // fields after it keep their places.
            yield return eqaResult.Result.HasValue ? eqaResult.Result.ToString() : string.Empty;

            yield return eqaResult.AP;

            yield return eqaResult.StatisticalOutlier;

            yield return eqaResult.ActualResultsCount.HasValue ? eqaResult.ActualResultsCount.ToString() : String.Empty;

            yield return eqaResult.PeerGroupStatisticalCount.HasValue ? eqaResult.PeerGroupStatisticalCount.ToString() : String.Empty;

            yield return eqaResult.PeerGroupMean.HasValue ? eqaResult.PeerGroupMean.ToString() : String.Empty;

            yield return eqaResult.PeerGroupSD.HasValue ? eqaResult.PeerGroupSD.ToString() : String.Empty;

            yield return eqaResult.PeerGroupCVPercent.HasValue ? eqaResult.PeerGroupCVPercent.ToString() : String.Empty;

            yield return eqaResult.PeerGroupCode;

            yield return eqaResult.Grade;

            yield return eqaResult.Score.HasValue ? eqaResult.Score.ToString() : String.Empty;

            yield return eqaResult.EvaluationCriteriaStatisticalCount.HasValue
                ? eqaResult.EvaluationCriteriaStatisticalCount.ToString()
                : String.Empty;

            yield return eqaResult.EvaluationCriteriaPI.HasValue ? eqaResult.EvaluationCriteriaPI.ToString() : String.Empty;

            yield return eqaResult.EvaluationCriteriaTarget.HasValue ? eqaResult.EvaluationCriteriaTarget.ToString() : String.Empty;

            yield return eqaResult.EvaluationCriteriaLimit.HasValue ? eqaResult.EvaluationCriteriaLimit.ToString() : String.Empty;

            yield return eqaResult.EvaluationCriteriaSD.HasValue ? eqaResult.EvaluationCriteriaSD.ToString() : String.Empty;

            yield return eqaResult.EvaluationCriteriaCVPercent.HasValue ? eqaResult.EvaluationCriteriaCVPercent.ToString() : String.Empty;

            yield return eqaResult.EvaluationCriteriaSDI.HasValue ? eqaResult.EvaluationCriteriaSDI.ToString() : String.Empty;

            yield return eqaResult.EvaluationCriteriaLowerLimit.HasValue ? eqaResult.EvaluationCriteriaLowerLimit.ToString() : String.Empty;

            yield return eqaResult.EvaluationCriteriaUpperLimit.HasValue ? eqaResult.EvaluationCriteriaUpperLimit.ToString() : String.Empty;
        }
    }
}
