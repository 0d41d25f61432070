/*
 * Lets any settings section restore its own default values.
 */
namespace QUALARA.Configuration
{
    public interface IConfigurationSection
    {
        void SetDefault();
    }
}
