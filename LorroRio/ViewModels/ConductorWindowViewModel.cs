/*
 * Turns one conductor's raw ratings into display values for a selection list: forces are divided
 * by 1000 and rounded to one decimal, diameter is multiplied by 1000, and each tension also shows
 * its share of MBL as a whole percent.
 */
using System;
using System.Windows;


using Mech;

namespace LorroRio.ViewModels
{
    public class ConductorWindowViewModel : BaseViewModel
    {
        public string Name { get; set; }
        public double MBL { get; set; }
        public string Tmax { get; set; }
        public string Tmax_annual { get; set; }

        public double Diameter { get; set; }

        public double Voltage { get; set; }

        public ConductorWindowViewModel(string name, double mbl, double tmax, double tmax_annual, double diameter, string idType)
        {
            Name = name;

            MBL = Math.Round(mbl / 1000, 1);
            Diameter = diameter * 1000;

            double tmaxKn = Math.Round(tmax / 1000, 1);
            // Example: tmax 7000 and mbl 20000 give "7\t(35%)"; an mbl of 0 gives an infinite or
            // NaN percent rather than an exception.
            double tmaxPercent = Math.Round((tmax / mbl) * 100, 0);

            Tmax = string.Format("{0}\t({1}%)", tmaxKn, tmaxPercent);

            double tmaxAnnualKn = Math.Round(tmax_annual / 1000, 1);
            double tmaxAnnualPercent = Math.Round((tmax_annual / mbl) * 100, 0);

            // Only these two type identifiers give 10000 V; any other value, null included, gives
            // 400 V.
            if (idType == "OHLwire10" || idType == "ucabel10")
            {
                Voltage = 10000;
            }
            else
            {
                Voltage = 400;
            }
            
            Tmax_annual = string.Format("{0}\t({1}%)", tmaxAnnualKn, tmaxAnnualPercent);
        }
    }
}
