using System;
using System.Collections.Generic;
using FenleZa.LabEQIP.Data.Entities;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.Services.Clipboard
{
    public class EqaResultExcelSerializer : ExcelSerializerBase<EqaResult>
    {
        /// <summary>
        /// Site, date and subscription id are required; any missing one rejects the whole row.
        /// </summary>
        protected override EqaResult ConstructEntity(IEnumerable<String> fields)
        {
            var enumerator = fields.GetEnumerator();
            enumerator.Reset();

            var cd4EqaData = CSObject<EqaResult>.New();

            // The site is assigned before it is checked, but the object is discarded when it is
            // null.
            cd4EqaData.Site = GetNext<Site>(enumerator);
            if (cd4EqaData.Site == null)
                return null;

            // Dates are parsed from text, so the pasted text must be readable by the date parser
            // for the row to survive.
            DateTime? date = GetNextDateTime(enumerator);
            if (!date.HasValue)
                return null;
            cd4EqaData.Date = date.Value;

            // Text columns are taken as they are and may be empty; only the three key columns can
            // reject a row.
            cd4EqaData.Analyte = GetNextString(enumerator);

            cd4EqaData.Unit = GetNextString(enumerator);

            cd4EqaData.ReasonCode = GetNextString(enumerator);

            Int64? subscriptionId = GetNextLong(enumerator);
            if (!subscriptionId.HasValue)
                return null;

            cd4EqaData.SubscriptionId = subscriptionId.Value;

            cd4EqaData.Instrument = GetNextString(enumerator);

            cd4EqaData.Reagent = GetNextString(enumerator);

            cd4EqaData.Sample = GetNextString(enumerator);

            // Numeric columns stay nullable, so a blank cell stays unset instead of becoming zero.
            cd4EqaData.Result = GetNextDouble(enumerator);

            cd4EqaData.AP = GetNextString(enumerator);

            cd4EqaData.StatisticalOutlier = GetNextString(enumerator);

            // Counts are read as 64-bit values to match the nullable long properties.
            cd4EqaData.ActualResultsCount = GetNextLong(enumerator);

            cd4EqaData.PeerGroupStatisticalCount = GetNextLong(enumerator);

            cd4EqaData.PeerGroupMean = GetNextDouble(enumerator);

            cd4EqaData.PeerGroupSD = GetNextDouble(enumerator);

            cd4EqaData.PeerGroupCVPercent = GetNextDouble(enumerator);

            cd4EqaData.PeerGroupCode = GetNextString(enumerator);

            cd4EqaData.Grade = GetNextString(enumerator);

            cd4EqaData.Score = GetNextDouble(enumerator);

            cd4EqaData.EvaluationCriteriaStatisticalCount = GetNextLong(enumerator);

            cd4EqaData.EvaluationCriteriaPI = GetNextDouble(enumerator);

            cd4EqaData.EvaluationCriteriaTarget = GetNextDouble(enumerator);

            cd4EqaData.EvaluationCriteriaLimit = GetNextDouble(enumerator);

            cd4EqaData.EvaluationCriteriaSD = GetNextDouble(enumerator);

            cd4EqaData.EvaluationCriteriaCVPercent = GetNextDouble(enumerator);

            cd4EqaData.EvaluationCriteriaSDI = GetNextDouble(enumerator);

            cd4EqaData.EvaluationCriteriaLowerLimit = GetNextDouble(enumerator);

            cd4EqaData.EvaluationCriteriaUpperLimit = GetNextDouble(enumerator);

            return cd4EqaData;
        }

        /// <summary>
        /// Column order here must match ConstructEntity exactly; inserting or moving a column
        /// shifts every later field on paste.
        /// </summary>
        protected override IEnumerable<String> GetFields(EqaResult cd4EqaData)
        {
            yield return cd4EqaData.Site.Name;

            // The short date format follows the current culture, so the same culture is needed to
            // read it back.
            yield return cd4EqaData.Date.ToShortDateString();

            yield return cd4EqaData.Analyte;

            yield return cd4EqaData.Unit;

            yield return cd4EqaData.ReasonCode;

            yield return cd4EqaData.SubscriptionId.ToString();

            yield return cd4EqaData.Instrument;

            yield return cd4EqaData.Reagent;

            yield return cd4EqaData.Sample;

            // Unset numbers are written as empty cells so they stay unset when pasted back.
            yield return cd4EqaData.Result.HasValue ? cd4EqaData.Result.ToString() : string.Empty;

            yield return cd4EqaData.AP;

            yield return cd4EqaData.StatisticalOutlier;

            yield return cd4EqaData.ActualResultsCount.HasValue ? cd4EqaData.ActualResultsCount.ToString() : String.Empty;

            yield return cd4EqaData.PeerGroupStatisticalCount.HasValue ? cd4EqaData.PeerGroupStatisticalCount.ToString() : String.Empty;

            yield return cd4EqaData.PeerGroupMean.HasValue ? cd4EqaData.PeerGroupMean.ToString() : String.Empty;

            yield return cd4EqaData.PeerGroupSD.HasValue ? cd4EqaData.PeerGroupSD.ToString() : String.Empty;

            yield return cd4EqaData.PeerGroupCVPercent.HasValue ? cd4EqaData.PeerGroupCVPercent.ToString() : String.Empty;

            yield return cd4EqaData.PeerGroupCode;

            yield return cd4EqaData.Grade;

            yield return cd4EqaData.Score.HasValue ? cd4EqaData.Score.ToString() : String.Empty;

            yield return cd4EqaData.EvaluationCriteriaStatisticalCount.HasValue
                ? cd4EqaData.EvaluationCriteriaStatisticalCount.ToString()
                : String.Empty;

            yield return cd4EqaData.EvaluationCriteriaPI.HasValue ? cd4EqaData.EvaluationCriteriaPI.ToString() : String.Empty;

            yield return cd4EqaData.EvaluationCriteriaTarget.HasValue ? cd4EqaData.EvaluationCriteriaTarget.ToString() : String.Empty;

            yield return cd4EqaData.EvaluationCriteriaLimit.HasValue ? cd4EqaData.EvaluationCriteriaLimit.ToString() : String.Empty;

            yield return cd4EqaData.EvaluationCriteriaSD.HasValue ? cd4EqaData.EvaluationCriteriaSD.ToString() : String.Empty;

            yield return cd4EqaData.EvaluationCriteriaCVPercent.HasValue ? cd4EqaData.EvaluationCriteriaCVPercent.ToString() : String.Empty;

            yield return cd4EqaData.EvaluationCriteriaSDI.HasValue ? cd4EqaData.EvaluationCriteriaSDI.ToString() : String.Empty;

            yield return cd4EqaData.EvaluationCriteriaLowerLimit.HasValue ? cd4EqaData.EvaluationCriteriaLowerLimit.ToString() : String.Empty;

            yield return cd4EqaData.EvaluationCriteriaUpperLimit.HasValue ? cd4EqaData.EvaluationCriteriaUpperLimit.ToString() : String.Empty;
        }
    }
}
