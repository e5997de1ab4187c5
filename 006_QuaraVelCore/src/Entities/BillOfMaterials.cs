namespace QuaraVel.Core.Entities
{
    /// <summary>
    /// Спецификация ядра. Код использует LorroRio.BillOfMaterials; этот класс нужен только псевдониму в ExportToExcel.
    /// </summary>
    public class BillOfMaterials
    {
    }
}
