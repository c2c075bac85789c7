/*
 * Settings scopes, numbered implicitly: Common is 0 and the default, Organization is 1.
 */
namespace VALVOLIX.Contracts.Enums
{
    public enum SettingsType
    {
        Common,
        Organization
    }
}
