/*
 * Owns the calculation currently being edited and moves it to and from .slm files with
 * XmlSerializer. The fileName field is the shared state tying the commands together: New clears
 * it, and Open and both save commands set it only after success. Save writes straight to that path
 * when the file exists; otherwise it falls back to the same dialog flow as Save As. Errors during
 * reading and writing are caught and shown in message boxes.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using QuaraVel.Core.Repositories;
using QuaraVel.Core.Entities;
using Microsoft.Win32;
using QuaraVel.Application.Resources;

namespace LorroRio.ViewModels
{
    public class MechWindowViewModel : BaseViewModel
    {
        #region [ Fields ]

        /// <summary>
        /// Backing field; the commands read and serialize it directly, while assignments through
        /// CurrentModel notify the view.
        /// </summary>
        private CalculationViewModel currentModel;

        private RelayCommand newCalculation;
        private RelayCommand openCalculation;
        private RelayCommand saveCalculation;
        private RelayCommand saveCalculationAs;

        #endregion

        #region [ Properties ]

        public CalculationViewModel CurrentModel
        {
            get { return currentModel; }
            set
            {
                currentModel = value;
                OnPropertyChanged("CurrentModel");
            }
        }

        /// <summary>
        /// Path of the file the current calculation was opened from or last saved to; empty means
        /// none yet, which makes Save ask for a path.
        /// </summary>
        private string fileName = string.Empty;

        #endregion

        #region [ CTors ]

        public MechWindowViewModel()
        {
            // Set through the field without notification, since nothing can have subscribed to
            // this instance during construction.
            currentModel = new CalculationViewModel("Расчет N1");

        }

        #endregion

        #region [ Commands Areas ]

        #region [ New ]
        public RelayCommand NewCalculation
        {
            get
            {
                return newCalculation ?? (newCalculation = new RelayCommand
                (
                    obj =>
                    {
                        // Random.Next gives a non-negative int, so the new name is the prefix plus
                        // a number such as 1804289383; numbers can repeat between calculations.
                        var r = new Random();
                        CurrentModel = new CalculationViewModel("Расчет N" + r.Next());
                        // Clearing the path makes the next Save open a dialog instead of
                        // overwriting the previous calculation's file.
                        fileName = string.Empty;
                    }
                ));
            }
        }
        #endregion

        #region [ Open ]
        public RelayCommand OpenCalculation
        {
            get
            {
                return openCalculation ??
                       (openCalculation = new RelayCommand(
                                              obj =>
                                              {
                                                  var ofd = new OpenFileDialog
                                                  {
                                                      Filter = "QuaraVel (*.slm)|*.slm",
                                                      Multiselect = false
                                                  };

                                                  bool? result =
                                                      ofd.ShowDialog();

                                                  // A null result from ShowDialog counts as cancel,
                                                  // the same as false.
                                                  if (!result.GetValueOrDefault())
                                                      return;

                                                  try
                                                  {
                                                      // CurrentModel and fileName are only assigned after
                                                      // Deserialize succeeds, so a file that cannot be
                                                      // read or parsed leaves the current calculation and
                                                      // path unchanged.
                                                      using (var fs = File.OpenRead(ofd.FileName))
                                                      {
                                                          var serializer =
                                                              new XmlSerializer(typeof(CalculationViewModel));
                                                          var model =
                                                              serializer.Deserialize(fs) as CalculationViewModel;
                                                          CurrentModel = model;
                                                          fileName = ofd.FileName;
                                                      }
                                                  }
                                                  catch (Exception ex)
                                                  {
                                                      MessageBox.Show(ex.Message);
                                                  }
                                              }));
            }
        }
        #endregion

        #region [ Save ]
        public RelayCommand SaveCalculation
        {
            get
            {
                return saveCalculation ??
                       (saveCalculation = new RelayCommand(
                                              obj =>
                                              {
                                                  // File.Exists is false for the empty path, so a
                                                  // calculation never saved, or whose file has since
                                                  // been deleted, goes through the dialog instead.
                                                  if (File.Exists(fileName))
                                                  {
                                                      SaveCalculationToFile(fileName, currentModel);
                                                      return;
                                                  }
                                                  // Suggests the calculation's name with the .slm
                                                  // extension as the default file name.
                                                  var sfd = new SaveFileDialog
                                                  {
                                                      Filter = "QuaraVel (*.slm)|*.slm",
                                                      FileName = currentModel.Name + ".slm"
                                                  }; 
                                             
                                                  bool? result = sfd.ShowDialog();

                                                  if (!result.GetValueOrDefault())
                                                      return;

                                                  // The path is remembered only when writing
                                                  // succeeded, so a failed save keeps Save pointing at
                                                  // the earlier file.
                                                  if(SaveCalculationToFile(sfd.FileName, currentModel))
                                                      fileName = sfd.FileName;
                                              }));
            }
        }
        #endregion

        #region [ Save AS]
        public RelayCommand SaveCalculationAs
        {
            get
            {
                return saveCalculationAs ??
                       (saveCalculationAs = new RelayCommand(
                                              obj =>
                                              {
                                                  // Always asks for a path, even when one is known; on
                                                  // success the new path replaces fileName, so later
                                                  // Save calls write there.
                                                  var sfd = new SaveFileDialog
                                                  {
                                                      Filter = "QuaraVel (*.slm)|*.slm",
                                                      FileName = currentModel.Name + ".slm"
                                                  }; 
                                             
                                                  bool? result = sfd.ShowDialog();

                                                  if (!result.GetValueOrDefault())
                                                      return;

                                                  if(SaveCalculationToFile(sfd.FileName, currentModel))
                                                      fileName = sfd.FileName;
                                              }));
            }
        }
        #endregion

        #endregion

        #region [ Private Methods ]

        /// <summary>
        /// Writes the calculation as XML, returning true on success and false after showing a
        /// message. The fileName parameter hides the field of the same name and is never stored
        /// here; callers decide whether to remember it.
        /// </summary>
        private bool SaveCalculationToFile(string fileName, CalculationViewModel calculation)
        {
            // An existing file that IOHelper reports as not writable is refused before any stream
            // is opened; a missing file goes straight to the write.
            if (File.Exists(fileName) && !IOHelper.CanWrite(fileName))
            {
                MessageBox.Show(Res_Strings.fileAccessDenied, Res_Strings.Export, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            try
            {
                var serializer = new XmlSerializer(typeof(CalculationViewModel));
                // FileMode.Create replaces the contents of an existing file rather than appending
                // to it.
                using (
                    var fs = new FileStream(fileName,
                                            FileMode.Create,
                                            FileAccess.Write))
                {
                    serializer.Serialize(fs, calculation);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }

            return true;
        }

        #endregion

    }
}
