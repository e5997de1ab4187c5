namespace QuaraVel.Application.Documentation.Constructor
{
    /// <summary>
    /// Stands in for the document-constructor section. Form2_Specification aliases this type,
    /// but its own LorroRio.Section shadows the alias, so no member is read.
    /// </summary>
    public class Section
    {
    }
}
