namespace QuaraVel.Core.Repositories
{
    /// <summary>
    /// Вид локализованного столбца: Display — по языку интерфейса, Location и Editable — по локации.
    /// </summary>
    public enum LocalizationType
    {
        Display,
        Location,
        Editable
    }
}
