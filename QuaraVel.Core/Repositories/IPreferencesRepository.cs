/*
 * Supplies the current Preferences, as LocalizedDataRowRepository reads them.
 */
namespace QuaraVel.Core.Repositories
{
    public interface IPreferencesRepository
    {
        Preferences GetPreferences();
    }
}
