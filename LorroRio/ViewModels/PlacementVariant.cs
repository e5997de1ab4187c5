/*
 * Holds and validates the settings of one pole placement variant for a bound form. The settings
 * are a name built from prefix, number and postfix, an optional segment length limit, maximum
 * spans for three pole types, three ascending angle thresholds, five pole slots, and start, end
 * and dimension options. Validation runs through the IDataErrorInfo indexer, which checks one
 * property per call against its neighbours. Each setter therefore also raises notifications for
 * the properties whose checks read it, so the UI re-reads their errors. The pole slots are filled
 * in place by commands that show a selection dialog, and derived read-only values carry XmlIgnore.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using LorroRio.Views;
using QuaraVel.Application.Resources;

namespace LorroRio.ViewModels
{
    public class PlacementVariant : BaseViewModel, IDataErrorInfo
    {
        private string name;
        private string prefix;
        /// <summary>
        /// Starts at 1 in the constructor and has no validation rule.
        /// </summary>
        private int number;
        private string postfix;
        /// <summary>
        /// Only a switch. MaxSegmentLength is still checked as positive while this is false.
        /// </summary>
        private bool limitSegmentLength;
        private double maxSegmentLength;
        private double maxSpanInt;
        private double maxSpanAngularInt;
        private double maxSpanAnc;
        private SelectedPole intermediatePole;
        private SelectedPole angularIntermediatePole;
        private SelectedPole angularAnchorPole;
        private SelectedPole anchorPole;
        private SelectedPole deadEndPole;
        private double maxIntermediateAngle;
        private double maxAngularIntermediateAngle;
        private double maxAngularAnchorAngle;

        private bool placeStartPole;
        private bool placeEndPole;
        private bool drawDimensions;
        private double dimLineDistance;


        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Prefix
        {
            get { return prefix; }
            set
            {
                prefix = value;
                OnPropertyChanged("Prefix");
            }
        }

        
        
        public int Number
        {
            get { return number; }
            set
            {
                number = value;
                OnPropertyChanged("Number");
            }
        }

        public string Postfix
        {
            get { return postfix; }
            set
            {
                postfix = value;
                OnPropertyChanged("Postfix");
            }
        }

        public bool LimitSegmentLength
        {
            get { return limitSegmentLength; }
            set
            {
                limitSegmentLength = value; 
                OnPropertyChanged("LimitSegmentLength");
            }
        }

        public double MaxSegmentLength
        {
            get { return maxSegmentLength; }
            set
            {
                maxSegmentLength = value;
                OnPropertyChanged("MaxSegmentLength"); 
            }
        }

        public double MaxSpanInt
        {
            get { return maxSpanInt; }
            set
            {
                maxSpanInt = value;
                OnPropertyChanged("MaxSpanInt");
                // Both other spans are checked as not exceeding this one, so their error messages
                // are re-read when it changes.
                OnPropertyChanged("MaxSpanAngularInt");
                OnPropertyChanged("MaxSpanAnc");
            }
        }

        public double MaxSpanAngularInt
        {
            get { return maxSpanAngularInt; }
            set
            {
                maxSpanAngularInt = value; 
                OnPropertyChanged("MaxSpanAngularInt");
                // MaxSpanInt's validation compares against this span.
                OnPropertyChanged("MaxSpanInt");
            }
        }


        public double MaxSpanAnc
        {
            get { return maxSpanAnc; }
            set
            {
                maxSpanAnc = value;
                OnPropertyChanged("MaxSpanAnc");
                // MaxSpanInt's validation compares against this span.
                OnPropertyChanged("MaxSpanInt");
            }

        }

        public SelectedPole IntermediatePole
        {
            get { return intermediatePole; }
            set
            {
                intermediatePole = value;
                OnPropertyChanged("IntermediatePole");
            }
        }

        public SelectedPole AngularIntermediatePole
        {
            get { return angularIntermediatePole; }
            set
            {
                angularIntermediatePole = value; 
                OnPropertyChanged("AngularIntermediatePole");
            }
        }

        public SelectedPole AngularAnchorPole
        {
            get { return angularAnchorPole; }
            set
            {
                angularAnchorPole = value; 
                OnPropertyChanged("AngularAnchorPole");
            }
        }

        public SelectedPole AnchorPole
        {
            get { return anchorPole; }
            set
            {
                anchorPole = value;
                OnPropertyChanged("AnchorPole");
            }
        }

        public SelectedPole DeadEndPole
        {
            get { return deadEndPole; }
            set
            {
                deadEndPole = value; 
                OnPropertyChanged("DeadEndPole");
            }
        }

        /// <summary>
        /// Also notifies MinAngularIntermediateAngle, which is derived from this value, and the
        /// neighbouring band, whose validation compares against it.
        /// </summary>
        public double MaxIntermediateAngle
        {
            get { return maxIntermediateAngle; }
            set
            {
                maxIntermediateAngle = value;
                OnPropertyChanged("MaxIntermediateAngle");

                OnPropertyChanged("MinAngularIntermediateAngle");
                OnPropertyChanged("MaxAngularIntermediateAngle");
            }
        }

        /// <summary>
        /// Also notifies MinAngularAnchorAngle, which is derived from this value, and the
        /// neighbouring bands, whose validation compares against it.
        /// </summary>
        public double MaxAngularIntermediateAngle
        {
            get { return maxAngularIntermediateAngle; }
            set
            {
                maxAngularIntermediateAngle = value; 
                OnPropertyChanged("MaxAngularIntermediateAngle");

                OnPropertyChanged("MinAngularAnchorAngle");
                OnPropertyChanged("MaxIntermediateAngle");
                OnPropertyChanged("MaxAngularAnchorAngle");
            }
        }

        public double MaxAngularAnchorAngle
        {
            get { return maxAngularAnchorAngle; }
            set
            {
                maxAngularAnchorAngle = value; 
                OnPropertyChanged("MaxAngularAnchorAngle");
                // The angular intermediate band's validation compares against this angle.
                OnPropertyChanged("MaxAngularIntermediateAngle");
            }
        }

        /// <summary>
        /// Fixed lower bound of 0, read by the MaxIntermediateAngle check.
        /// </summary>
        [XmlIgnore]
        public double MinIntermediateAngle
        {
            get { return 0; }
        }

        [XmlIgnore]
        public double MinAngularIntermediateAngle
        {
            // Smallest whole degree above the intermediate threshold: 0 gives 1, 12.5 gives 13, 30
            // gives 31.
            get { return  Math.Floor(MaxIntermediateAngle) + 1; }
            
        }

        [XmlIgnore]
        public double MinAngularAnchorAngle
        {
            // Same rule one band up: the default threshold of 30 gives 31.
            get { return Math.Floor(MaxAngularIntermediateAngle) + 1; }
        }


        public bool PlaceStartPole
        {
            get { return placeStartPole; }
            set
            {
                placeStartPole = value;
                OnPropertyChanged("PlaceStartPole");
                // DeadEndIsEnabled is computed from both flags, so it is re-read whenever either
                // one changes.
                OnPropertyChanged("DeadEndIsEnabled");
            }
        }

        public bool PlaceEndPole
        {
            get { return placeEndPole; }
            set
            {
                placeEndPole = value;
                OnPropertyChanged("PlaceEndPole");
                OnPropertyChanged("DeadEndIsEnabled");
            }
        }

        public bool DrawDimensions
        {
            get { return drawDimensions; }
            set
            {
                drawDimensions = value; 
                OnPropertyChanged("DrawDimensions");
            }
        }

        public double DimLineDistance
        {
            get { return dimLineDistance; }
            set
            {
                dimLineDistance = value; 
                OnPropertyChanged("DimLineDistance");
            }
        }

        [XmlIgnore]
        public bool DeadEndIsEnabled
        {
            // False only when neither the start pole nor the end pole is placed.
            get { return PlaceStartPole || PlaceEndPole; }
        }


        /// <summary>
        /// Defaults form a valid ordered band set 0 &lt; 30 &lt; 90. The five pole slots start
        /// empty, ready for a pick, and the three span fields at 0. MaxSpanInt at 0 fails its
        /// positive check until set.
        /// </summary>
        public PlacementVariant()
        {

            // Name is not set here and stays null, while Prefix and Postfix start as empty
            // strings.
            Prefix = String.Empty;
            Number = 1;
            Postfix = String.Empty;

            LimitSegmentLength = false;
            // 500 passes the positive check even while the limit is switched off.
            MaxSegmentLength = 500;

            // Each assignment goes through its setter and notifies the neighbouring bands. Traced
            // through the checks: 0 lies in [0, 30), and 30 lies strictly between 0 and 90. 90 is
            // accepted because the anchor check rejects only values above 90.
            MaxIntermediateAngle = 0;
            MaxAngularIntermediateAngle = 30;
            MaxAngularAnchorAngle = 90;

            PlaceStartPole = true;
            PlaceEndPole = true;
            DrawDimensions = true;
            // No validation rule covers this distance, so 0 and negative values are accepted.
            DimLineDistance = 0;

            // Separate instances matter: the select commands write into these in place, so a
            // shared instance would show one pick in every slot.
            IntermediatePole = new SelectedPole();
            AngularIntermediatePole = new SelectedPole();
            AngularAnchorPole = new SelectedPole();
            AnchorPole = new SelectedPole();
            DeadEndPole = new SelectedPole();

        }


        private RelayCommand selectIntermediatePole;

        /// <summary>
        /// The pick is written into the existing IntermediatePole, not a new instance; the
        /// constructor gives each slot one. The dialog is disposed once closed. The other four
        /// select commands follow the same pattern.
        /// </summary>
        public RelayCommand SelectIntermediatePole
        { 
            get
            {
                // The command is created on its first read and reused afterwards.
                return selectIntermediatePole ??
                       (selectIntermediatePole = new RelayCommand(obj =>
                       {

                           using (var form = new Form9_SelectPole())
                               if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                               {
                                   // Each of these two assignments raises NameIsNotFound on the
                                   // slot, so bound indicators run the lookup again.
                                   IntermediatePole.Name = form.SelectedPole;
                                   IntermediatePole.TakenFromUserDB = form.TakenFromUserDB;
                               }
                       })); 
            }
        }

        private RelayCommand selectAngularIntermediatePole;

        public RelayCommand SelectAngularIntermediatePole
        {
            get
            {
                return selectAngularIntermediatePole ??
                       (selectAngularIntermediatePole = new RelayCommand(obj =>
                       {

                           using (var form = new Form9_SelectPole())
                               if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                               {
                                   AngularIntermediatePole.Name = form.SelectedPole;
                                   AngularIntermediatePole.TakenFromUserDB = form.TakenFromUserDB;
                               }
                       }));
            }
        }

        private RelayCommand selectAngularAnchorPole;

        public RelayCommand SelectAngularAnchorPole
        {
            get
            {
                return selectAngularAnchorPole ??
                       (selectAngularAnchorPole = new RelayCommand(obj =>
                       {

                           using (var form = new Form9_SelectPole())
                               if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                               {
                                   AngularAnchorPole.Name = form.SelectedPole;
                                   AngularAnchorPole.TakenFromUserDB = form.TakenFromUserDB;
                               }
                       }));
            }
        }

        private RelayCommand selectAnchorPole;

        public RelayCommand SelectAnchorPole
        {
            get
            {
                return selectAnchorPole ??
                       (selectAnchorPole = new RelayCommand(obj =>
                       {

                           using (var form = new Form9_SelectPole())
                               if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                               {
                                   AnchorPole.Name = form.SelectedPole;
                                   AnchorPole.TakenFromUserDB = form.TakenFromUserDB;
                               }
                       }));
            }
        }

        private RelayCommand selectDeadEndPole;

        public RelayCommand SelectDeadEndPole
        {
            get
            {
                return selectDeadEndPole ??
                       (selectDeadEndPole = new RelayCommand(obj =>
                       {

                           using (var form = new Form9_SelectPole())
                               if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                               {
                                   DeadEndPole.Name = form.SelectedPole;
                                   DeadEndPole.TakenFromUserDB = form.TakenFromUserDB;
                               }
                       }));
            }
        }


        #region Validation

        /// <summary>
        /// Checks one property per call. It returns a localized message for the first rule broken.
        /// It returns an empty string when the property is valid, has no rules, or the name is
        /// null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                
                if(columnName == null)
                    return String.Empty;

                switch (columnName)
                {
                    case "MaxSegmentLength":
                        if (MaxSegmentLength <= 0)
                            return Res_Strings.ap_SpanMustBePositive;

                        break;

                    // Must be positive and at least as large as both other spans; equal spans pass
                    // because the comparison is strict. Example: 100 against an anchor span of 120
                    // returns ap_IntSpanIsNotTheBiggest.
                    case "MaxSpanInt":
                        if (MaxSpanInt <= 0)
                            return Res_Strings.ap_SpanMustBePositive;

                        if(MaxSpanInt < MaxSpanAnc || MaxSpanInt < MaxSpanAngularInt)
                            return Res_Strings.ap_IntSpanIsNotTheBiggest;

                        break;

                    case "MaxSpanAngularInt":
                        if (MaxSpanAngularInt <= 0)
                            return Res_Strings.ap_SpanMustBePositive;

                        // With MaxSpanInt at 100, a value of 110 fails here, and MaxSpanInt also
                        // shows its own message, so both fields are flagged.
                        if (MaxSpanAngularInt > MaxSpanInt) 
                            return Res_Strings.ap_SpanCanNotExceed;

                        break;

                    // Same two rules as the angular intermediate span.
                    case "MaxSpanAnc":
                        if (MaxSpanAnc <= 0)
                            return Res_Strings.ap_SpanMustBePositive;

                        if (MaxSpanAnc > MaxSpanInt) 
                            return Res_Strings.ap_SpanCanNotExceed;

                        break;

                    case "MaxIntermediateAngle":
                        // Valid range is [0, MaxAngularIntermediateAngle). With the neighbour at
                        // 30, 29.9 passes and 30 fails.
                        if(MaxIntermediateAngle < MinIntermediateAngle || MaxIntermediateAngle >= MaxAngularIntermediateAngle)
                            return Res_Strings.ap_IntAngleError;
                        
                        break;

                    case "MaxAngularIntermediateAngle":
                        // Must lie strictly between the intermediate and angular anchor
                        // thresholds. With those at 0 and 90, both 0 and 90 fail.
                        if (MaxAngularIntermediateAngle <= MaxIntermediateAngle || MaxAngularIntermediateAngle >= MaxAngularAnchorAngle)
                            return Res_Strings.ap_AngIntAngleError;

                        break;

                    case "MaxAngularAnchorAngle":
                        // Must be above the angular intermediate threshold and at most 90: 90
                        // passes, 90.5 fails.
                        if (MaxAngularAnchorAngle <= MaxAngularIntermediateAngle || MaxAngularAnchorAngle > 90)
                            return Res_Strings.ap_AngAncAngleError;

                        break;
                }

                return string.Empty;
            }
        }

        public string Error
        {
            // Null means no object-level error; every message comes from the per-property indexer.
            get { return null; }
        }

        #endregion

    }
}
