/*
 * Plain holder of an element's name, optional date, price and currency format, with no change
 * notification.
 */
using System;

namespace LorroRio.ViewModels
{
    public class PricesOfElementsViewModel
    {
        public string Name { get; set; }
        public DateTime? Date { get; set; }
        public decimal Price { get; set; }
        public string CurrencyFormat { get; set; }
    }
}
