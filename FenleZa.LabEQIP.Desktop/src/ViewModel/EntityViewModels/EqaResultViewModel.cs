/*
 * Exposes one EqaResult entity field by field for editing in bound views. Each settable property
 * writes straight to the wrapped Model and then raises its own change notification. The base class
 * follows that notification with one for HasErrors. No value is cached here, so the entity is the
 * only store. When no entity is given, the base constructor supplies a new one, so every property
 * reads a live Model.
 */
using System;
using System.Linq.Expressions;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels {
    public class EqaResultViewModel : EntityViewModelBase<EqaResult> {

        /// <summary>
        /// Passing null makes the base create a new, unsaved EqaResult. Its errors stay hidden
        /// until it becomes dirty.
        /// </summary>
        public EqaResultViewModel() : base(null) { }

        /// <summary>
        /// Wraps an existing entity. Edits go to that same instance, so any other code holding it
        /// sees them at once.
        /// </summary>
        public EqaResultViewModel(EqaResult model) : base(model) { }

        /// <summary>
        /// Read-only because there is no setter. BeginEdit's reflection snapshot skips it, and
        /// CancelEdit never writes it.
        /// </summary>
        public long Id { get { return Model.Id; } }

        /// <summary>
        /// Holds the Site entity itself rather than a key. CancelEdit restores the reference that
        /// was captured at BeginEdit.
        /// </summary>
        public Site Site {
            get { return Model.Site; }
            set {
                Model.Site = value;
                RaisePropertyChanged(() => Site);
            }
        }

        /// <summary>
        /// DateTime is a value type, so the snapshot keeps the date itself and a cancel restores it
        /// exactly.
        /// </summary>
        public DateTime Date {
            get { return Model.Date; }
            set {
                Model.Date = value;
                RaisePropertyChanged(() => Date);
            }
        }
        /// <summary>
        /// Strings are stored as given, null included. Any rule on them comes back through the
        /// entity's error indexer, not from this setter.
        /// </summary>
        public string Analyte {
            get {
                return Model.Analyte;
            }
            set {
                Model.Analyte = value;
                RaisePropertyChanged(() => Analyte);
            }
        }

        public string Unit {
            get { return Model.Unit; }
            set {
                Model.Unit = value;
                RaisePropertyChanged(() => Unit);
            }
        }

        public string ReasonCode {
            get { return Model.ReasonCode; }
            set {
                Model.ReasonCode = value;
                RaisePropertyChanged(() => ReasonCode);
            }
        }

        /// <summary>
        /// Unlike the counts further down, this is a plain long. It has no null state and always
        /// holds a number.
        /// </summary>
        public long SubscriptionId {
            get { return Model.SubscriptionId; }
            set {
                Model.SubscriptionId = value;
                RaisePropertyChanged(() => SubscriptionId);
            }
        }

        public string Instrument {
            get { return Model.Instrument; }
            set {
                Model.Instrument = value;
                RaisePropertyChanged(() => Instrument);
            }
        }

        public string Reagent {
            get { return Model.Reagent; }
            set {
                Model.Reagent = value;
                RaisePropertyChanged(() => Reagent);
            }
        }

        public string Sample {
            get { return Model.Sample; }
            set {
                Model.Sample = value;
                RaisePropertyChanged(() => Sample);
            }
        }

        /// <summary>
        /// Nullable, so a result can be left empty. Null is handed to the entity unchanged.
        /// </summary>
        public double? Result {
            get { return Model.Result; }
            set {
                Model.Result = value;
                RaisePropertyChanged(() => Result);
            }
        }

        public string AP {
            get { return Model.AP; }
            set {
                Model.AP = value;
                RaisePropertyChanged(() => AP);
            }
        }

        public string StatisticalOutlier {
            get { return Model.StatisticalOutlier; }
            set {
                Model.StatisticalOutlier = value;
                RaisePropertyChanged(() => StatisticalOutlier);
            }
        }

        /// <summary>
        /// Nullable count, so null and zero stay distinct values.
        /// </summary>
        public long? ActualResultsCount {
            get { return Model.ActualResultsCount; }
            set {
                Model.ActualResultsCount = value;
                RaisePropertyChanged(() => ActualResultsCount);
            }
        }

        public long? PeerGroupStatisticalCount {
            get { return Model.PeerGroupStatisticalCount; }
            set {
                Model.PeerGroupStatisticalCount = value;
                RaisePropertyChanged(() => PeerGroupStatisticalCount);
            }
        }

        /// <summary>
        /// The peer group properties share one pattern. Each is written straight to the entity and
        /// raises its own name, then HasErrors. None of these setters touches another property.
        /// </summary>
        public double? PeerGroupMean {
            get { return Model.PeerGroupMean; }
            set {
                Model.PeerGroupMean = value;
                RaisePropertyChanged(() => PeerGroupMean);
            }
        }

        public double? PeerGroupSD {
            get { return Model.PeerGroupSD; }
            set {
                Model.PeerGroupSD = value;
                RaisePropertyChanged(() => PeerGroupSD);
            }
        }

        public double? PeerGroupCVPercent {
            get { return Model.PeerGroupCVPercent; }
            set {
                Model.PeerGroupCVPercent = value;
                RaisePropertyChanged(() => PeerGroupCVPercent);
            }
        }

        public string PeerGroupCode {
            get { return Model.PeerGroupCode; }
            set {
                Model.PeerGroupCode = value;
                RaisePropertyChanged(() => PeerGroupCode);
            }
        }

        public string Grade {
            get { return Model.Grade; }
            set {
                Model.Grade = value;
                RaisePropertyChanged(() => Grade);
            }
        }

        /// <summary>
        /// Nullable like the figures around it, so an unscored result can hold null.
        /// </summary>
        public double? Score {
            get { return Model.Score; }
            set {
                Model.Score = value;
                RaisePropertyChanged(() => Score);
            }
        }

        /// <summary>
        /// The EvaluationCriteria setters do not recompute one another. For example, changing the
        /// target here leaves the limits as they were unless the entity changes them, and each
        /// bound field refreshes on its own notification.
        /// </summary>
        public long? EvaluationCriteriaStatisticalCount {
            get { return Model.EvaluationCriteriaStatisticalCount; }
            set {
                Model.EvaluationCriteriaStatisticalCount = value;
                RaisePropertyChanged(() => EvaluationCriteriaStatisticalCount);
            }
        }

        public double? EvaluationCriteriaPI {
            get { return Model.EvaluationCriteriaPI; }
            set {
                Model.EvaluationCriteriaPI = value;
                RaisePropertyChanged(() => EvaluationCriteriaPI);
            }
        }

        public double? EvaluationCriteriaTarget {
            get { return Model.EvaluationCriteriaTarget; }
            set {
                Model.EvaluationCriteriaTarget = value;
                RaisePropertyChanged(() => EvaluationCriteriaTarget);
            }
        }

        public double? EvaluationCriteriaLimit {
            get { return Model.EvaluationCriteriaLimit; }
            set {
                Model.EvaluationCriteriaLimit = value;
                RaisePropertyChanged(() => EvaluationCriteriaLimit);
            }
        }

        public double? EvaluationCriteriaSD {
            get { return Model.EvaluationCriteriaSD; }
            set {
                Model.EvaluationCriteriaSD = value;
                RaisePropertyChanged(() => EvaluationCriteriaSD);
            }
        }

        public double? EvaluationCriteriaCVPercent {
            get { return Model.EvaluationCriteriaCVPercent; }
            set {
                Model.EvaluationCriteriaCVPercent = value;
                RaisePropertyChanged(() => EvaluationCriteriaCVPercent);
            }
        }

        public double? EvaluationCriteriaSDI {
            get { return Model.EvaluationCriteriaSDI; }
            set {
                Model.EvaluationCriteriaSDI = value;
                RaisePropertyChanged(() => EvaluationCriteriaSDI);
            }
        }

        public double? EvaluationCriteriaLowerLimit {
            get { return Model.EvaluationCriteriaLowerLimit; }
            set {
                Model.EvaluationCriteriaLowerLimit = value;
                RaisePropertyChanged(() => EvaluationCriteriaLowerLimit);
            }
        }

        /// <summary>
        /// A new entity field needs a matching property here with this same setter pattern. Only
        /// then is it bindable and covered by BeginEdit's snapshot and CancelEdit's restore.
        /// </summary>
        public double? EvaluationCriteriaUpperLimit {
            get { return Model.EvaluationCriteriaUpperLimit; }
            set {
                Model.EvaluationCriteriaUpperLimit = value;
                RaisePropertyChanged(() => EvaluationCriteriaUpperLimit);
            }
        }
    }
}
