/*
 * Holds a chosen pole name and whether it came from the user database. NameIsNotFound looks the
 * name up in that database or through DAL to match. Both setters re-raise NameIsNotFound because
 * it depends on both values.
 */
using System;
using System.Xml.Serialization;

namespace LorroRio.ViewModels
{
    /// <summary>
    /// Used for selecting pole in forms
    /// </summary>
    public class SelectedPole : BaseViewModel
    {
        private string name;
        private bool takenFromUserDB;

        /// <summary>
        /// Shared by all instances. NameIsNotFound reads it for user-database picks, so it must be
        /// assigned before then.
        /// </summary>
        [Obsolete("IoC")]
        public static Userdatabase Userdatabase { get; set; }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("NameIsNotFound");


            }
        }

        public bool TakenFromUserDB
        {
            get { return takenFromUserDB; }
            set
            {
                takenFromUserDB = value;
                OnPropertyChanged("TakenFromUserDB");
                OnPropertyChanged("NameIsNotFound");
            }
        }

        [XmlIgnore]
        [Obsolete("Review")]
        public bool NameIsNotFound
        {
            get
            {
                if (TakenFromUserDB)
                {
                    return !Userdatabase.ContainsStructure(Name);
                }
                else
                {
                    return !DAL.StructureIsContainedInDatabase(Name);
                }
            }
        }
    }
}
