/*
 * Common contract for sections that can reset themselves to defaults.
 */
using System.Xml.Serialization;

namespace QUALARA.Configuration.App.Sections
{
    public interface IConfigurationSection
    {
        void SetDefault();
    }
}
