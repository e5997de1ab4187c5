/*
 * Plain data holder for a location's id, name and two-letter culture code.
 */
using LorroRio.ViewModels;

namespace LorroRio.DTOs
{
    public class LocationDTO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string CultureTwoLetterISOName { get; set; }
    }
}
