/*
 * Holds a set of named pole placement variants and the name of the chosen one. On confirmation it
 * checks that variant before handing it to the ICadFacade. The selection is kept only as a name
 * string, so SelectedVariant is looked up in Variants on every read. It stays valid when the
 * collection is replaced with one holding the same names. OkCommand runs its checks in a fixed
 * order and stops at the first failure with a message; otherwise it sets DialogResult, starts
 * placement and then calls the Save delegate supplied by the owner. GetDefaultVariants builds a
 * fresh starter list of five variants.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using QuaraVel.Application.Resources;

namespace LorroRio.ViewModels
{
    public class AutomaticPlacementViewModel: BaseViewModel
    {
        /// <summary>
        /// Write-only from outside, since the getter is private; XmlIgnore keeps it out of the
        /// serialized settings, and OkCommand needs it assigned before the command runs.
        /// </summary>
        [Obsolete]
        [XmlIgnore]
        public ICadFacade CadFacade { private get; set; }

        /// <summary>
        /// Backing field for the variant list; SelectedVariant searches it directly, so it must be
        /// set before SelectedVariant or OkCommand is used.
        /// </summary>
        private ObservableCollection<PlacementVariant> variants;

        public ObservableCollection<PlacementVariant> Variants
        {
            get { return variants; }
            set
            {
                variants = value;
                OnPropertyChanged("Variants");
            }
        }

        /// <summary>
        /// The selection is stored by name rather than by reference, so it round-trips through XML
        /// serialization while SelectedVariant itself is ignored.
        /// </summary>
        private string selectedVariantName;

        public string SelectedVariantName
        {
            get { return selectedVariantName; }
            // Raises the notification for SelectedVariant, so bindings on the derived variant
            // re-read it after the name changes.
            set
            {
                selectedVariantName = value;
                OnPropertyChanged("SelectedVariant");
            }
        }

        /// <summary>
        /// Derived from selectedVariantName on every get; string.Equals makes the match exact and
        /// case-sensitive, and with duplicate names the first variant in list order wins.
        /// </summary>
        [XmlIgnore]
        public PlacementVariant SelectedVariant
        {
            get
            {
                // Returns null when no variant has the stored name; the OK command then reports the
                // name as unknown.
                return variants.FirstOrDefault(e => e.Name.Equals(selectedVariantName));
            }
            // Only the name of the given variant is kept; a different instance with the same name
            // is found again by the getter.
            set
            {
                selectedVariantName = value.Name;
                OnPropertyChanged("SelectedVariant");
            }
        }

        /// <summary>
        /// Created lazily on the first read of OkCommand and reused afterwards, so every binding
        /// shares one command instance.
        /// </summary>
        private RelayCommand okCommand;
        public RelayCommand OkCommand
        {
            get
            {
                return okCommand ??
                       (okCommand = new RelayCommand(
                                              obj =>
                                              {
                                                  // Each check below re-reads SelectedVariant,
                                                  // repeating the name search; the first failing check
                                                  // shows one message formatted with the offending
                                                  // name and leaves DialogResult unset.
                                                  if (SelectedVariant == null)
                                                  {
                                                      System.Windows.MessageBox.Show(string.Format(Res_Strings.err_UnknownDwgobject, SelectedVariantName));
                                                      return;
                                                  }

                                                  if (SelectedVariant.IntermediatePole.NameIsNotFound)
                                                  {
                                                      System.Windows.MessageBox.Show(string.Format(Res_Strings.err_UnknownDwgobject, SelectedVariant.IntermediatePole.Name));
                                                      return;
                                                  }

                                                  if (SelectedVariant.AngularIntermediatePole.NameIsNotFound)
                                                  {
                                                      System.Windows.MessageBox.Show(string.Format(Res_Strings.err_UnknownDwgobject, SelectedVariant.AngularIntermediatePole.Name));
                                                      return;
                                                  }
                                                  
                                                  if (SelectedVariant.AngularAnchorPole.NameIsNotFound)
                                                  {
                                                      System.Windows.MessageBox.Show(string.Format(Res_Strings.err_UnknownDwgobject, SelectedVariant.AngularAnchorPole.Name));
                                                      return;
                                                  }

                                                  if (SelectedVariant.AnchorPole.NameIsNotFound)
                                                  {
                                                      System.Windows.MessageBox.Show(string.Format(Res_Strings.err_UnknownDwgobject, SelectedVariant.AnchorPole.Name));
                                                      return;
                                                  }

                                                  // The dead-end pole is only required when the
                                                  // variant enables it; with DeadEndIsEnabled false
                                                  // its name is not checked at all.
                                                  if (SelectedVariant.DeadEndIsEnabled && SelectedVariant.DeadEndPole.NameIsNotFound)
                                                  {
                                                      System.Windows.MessageBox.Show(string.Format(Res_Strings.err_UnknownDwgobject, SelectedVariant.DeadEndPole.Name));
                                                      return;
                                                  } 

                                                  // Reached only when all required pole names
                                                  // resolved; DialogResult is set before placement
                                                  // runs, and Save is called only after placement
                                                  // returns, so a placement that throws skips the
                                                  // save.
                                                  DialogResult = true;
                                                  CadFacade.AutomaticPlacementOfPoles(SelectedVariant);
                                                  
                                                  Save();
                                              }));
            }
        }

        /// <summary>
        /// Callback assigned by the owner to persist the settings; excluded from XML and invoked
        /// only at the end of a successful OkCommand.
        /// </summary>
        [XmlIgnore]
        public Action Save { get; set; }

        /// <summary>
        /// Returns a new collection on each call, so callers can edit it without affecting later
        /// defaults. Variants "1" and "2" carry span limits of 50.0 and 35.0 for all three span
        /// kinds plus concrete pole names; "3" to "5" have zero spans and "-" as every pole name.
        /// All poles are marked as not taken from the user database.
        /// </summary>
        public static ObservableCollection<PlacementVariant> GetDefaultVariants()
        {
            return new ObservableCollection<PlacementVariant>
            {
                new PlacementVariant
                {
                    Name = "1",
                    MaxSpanInt = 50.0,
                    MaxSpanAngularInt = 50.0,
                    MaxSpanAnc = 50.0,
                    IntermediatePole = new SelectedPole{Name = "ПоБ10-2_(35-50 мм²)_SH", TakenFromUserDB = false},
                    AngularIntermediatePole = new SelectedPole{Name = "УПоБ10-21_(35-50 мм²)_SH", TakenFromUserDB = false},
                    AngularAnchorPole = new SelectedPole{Name = "УАтБ10-21_(35-50 мм²)_SH", TakenFromUserDB = false},
                    AnchorPole = new SelectedPole{Name = "АтБ10-21_(35-50 мм²)_SH", TakenFromUserDB = false},
                    DeadEndPole = new SelectedPole{Name = "КтБ10-21_(35-50 мм²)_SH", TakenFromUserDB = false}
                },
                new PlacementVariant
                {
                    Name = "2",
                    MaxSpanInt = 35.0,
                    MaxSpanAngularInt = 35.0,
                    MaxSpanAnc = 35.0,
                    IntermediatePole = new SelectedPole{Name = "П11_в1", TakenFromUserDB = false},
                    AngularIntermediatePole = new SelectedPole{Name = "УП11_в1", TakenFromUserDB = false},
                    AngularAnchorPole = new SelectedPole{Name = "УА11", TakenFromUserDB = false},
                    AnchorPole = new SelectedPole{Name = "А11", TakenFromUserDB = false},
                    DeadEndPole = new SelectedPole{Name = "А11-к", TakenFromUserDB = false}
                },
                new PlacementVariant
                {
                    Name = "3",
                    MaxSpanInt = 0.0,
                    MaxSpanAngularInt = 0.0,
                    MaxSpanAnc = 0.0,
                    IntermediatePole = new SelectedPole{Name = "-", TakenFromUserDB = false},
                    AngularIntermediatePole = new SelectedPole{Name = "-", TakenFromUserDB = false},
                    AngularAnchorPole = new SelectedPole{Name = "-", TakenFromUserDB = false},
                    AnchorPole = new SelectedPole{Name = "-", TakenFromUserDB = false},
                    DeadEndPole = new SelectedPole{Name = "-", TakenFromUserDB = false}
                },
                new PlacementVariant
                {
                    Name = "4",
                    MaxSpanInt = 0.0,
                    MaxSpanAngularInt = 0.0,
                    MaxSpanAnc = 0.0,
                    IntermediatePole = new SelectedPole{Name = "-", TakenFromUserDB = false},
                    AngularIntermediatePole = new SelectedPole{Name = "-", TakenFromUserDB = false},
                    AngularAnchorPole = new SelectedPole{Name = "-", TakenFromUserDB = false},
                    AnchorPole = new SelectedPole{Name = "-", TakenFromUserDB = false},
                    DeadEndPole = new SelectedPole{Name = "-", TakenFromUserDB = false}
                },
                new PlacementVariant
                {
                    Name = "5",
                    MaxSpanInt = 0.0,
                    MaxSpanAngularInt = 0.0,
                    MaxSpanAnc = 0.0,
                    IntermediatePole = new SelectedPole{Name = "-", TakenFromUserDB = false},
                    AngularIntermediatePole = new SelectedPole{Name = "-", TakenFromUserDB = false},
                    AngularAnchorPole = new SelectedPole{Name = "-", TakenFromUserDB = false},
                    AnchorPole = new SelectedPole{Name = "-", TakenFromUserDB = false},
                    DeadEndPole = new SelectedPole{Name = "-", TakenFromUserDB = false}
                }
            };
        }
    }
}
